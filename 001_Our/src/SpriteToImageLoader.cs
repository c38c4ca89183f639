/*
 * Sets an already loaded sprite on a UI image through one shared instance; a null image is logged
 * and skipped, while a null sprite is still assigned and clears the image's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	/// <summary>
	/// Sets sprites (already loaded, e.g. referenced by game data) on images.
	/// </summary>
	public class SpriteToImageLoader
	{
		#region Constant and Static Fields
		private const string TAG = "SpriteToImageLoader: ";

		private static SpriteToImageLoader _Instance;
		#endregion


		#region Getters
		public static SpriteToImageLoader Get()
		{
			// Created lazily on first use.
			if (_Instance == null)
				_Instance = new SpriteToImageLoader();

			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		public void Load(Image image, Sprite sprite)
		{
			if (image == null)
			{
				Debug.LogError(TAG + "Cannot load sprite to null image!");
				return;
			}

			image.sprite = sprite;
		}
		#endregion
	}
}
