using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	/// <summary>
	/// The covers placed in the combat scene.
	/// </summary>
	public class CoverManager : GameObjectManager<Cover, CoverManager>
	{
		public List<Cover> AllCovers
		{
			get { return ObjectList; }
		}

		/// <summary>
		/// Takes a destroyed cover out of the scene; leaving the grid follows from its OnDestroy.
		/// </summary>
		public void DestroyCover(Cover cover)
		{
			Unregister(cover);
			cover.SetState(Cover.CoverState.Destroyed);
			Destroy(cover.gameObject);
		}
	}
}
