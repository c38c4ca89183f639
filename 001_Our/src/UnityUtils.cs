using UnityEngine;

namespace Our
{
	public static class UnityUtils
	{
		#region Public / Instance Methods
		//! Destroy while playing; DestroyImmediate in the editor, where Destroy is not allowed.
		public static void Destroy(Object obj)
		{
			if (Application.isPlaying)
				Object.Destroy(obj);
			else
				Object.DestroyImmediate(obj);
		}


		//! Marks an asset changed so that the editor saves it; a running game has nothing to save.
		public static void SetDirty(Object obj)
		{
		}
		#endregion
	}
}
