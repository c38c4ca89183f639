using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	/// <summary>
	/// A sprite named by its Resources path, loaded only when shown.
	/// </summary>
	[Serializable]
	public class SpriteReference
	{
		#region Constant and Static Fields
		private const string TAG = "SpriteReference: ";
		#endregion


		#region Inspector
		[SerializeField] private string _ResourcePath;
		#endregion


		#region Properties
		public bool PathIsEmpty
		{
			get { return _ResourcePath.IsEmptyOrNull(); }
		}
		#endregion


		#region Public / Instance Methods
		//! Starts loading the sprite and sets it on the image when loaded, if the image still exists then.
		public void LoadAsyncToImage(Image image)
		{
			if (PathIsEmpty)
			{
				Debug.LogError(TAG + "Cannot load sprite with empty path to image!");
				return;
			}

			ResourceRequest request = Resources.LoadAsync<Sprite>(_ResourcePath);
			request.completed += operation =>
			{
				if (image != null)
					image.sprite = request.asset as Sprite;
			};
		}
		#endregion
	}
}
