using UnityEngine;
using UnityEngine.UI;


using Our.UI;

namespace Our.UI
{
	/// <summary>
	/// This script is atatched to special ability button
	/// </summary>
	public class SpecialAbilityHUDComponent : MonoBehaviour
	{
		private const string TAG = "SpecialAbilityHUDComponent: ";

		#region UI vars

		/// <summary>
		/// The special ability image object.
		/// </summary>
		[SerializeField]
		protected Image _SpecialAbilityImageObject;

		[SerializeField]
		protected Image _SpecialAbilityBackgroundImageObject;

		#endregion // UI vars

		#region Component vars

		#endregion // Component vars

		#region Init
		private void Start()
		{
		}
		#endregion // Init

		/// <summary>
		/// Sets the state of the relative cooldown.
		/// </summary>
		/// <param name='relCooldown'>
		/// Rel cooldown.
		/// </param>
		public void SetRelativeCooldownState(float relCooldown)
		{
			// Fill amount only takes 0..1, so out-of-range input is clamped: 1.4 shows a full fill
			// and -0.2 shows an empty one.
			_SpecialAbilityImageObject.fillAmount = Mathf.Clamp01(relCooldown);
		}
			
		/// <summary>
		/// Sets the class icon.
		/// </summary>
		/// <param name='sprite'>
		/// Sprite.
		/// </param>
		public void SetAbilityClassIcon(Sprite sprite) 
		{
			// Both images get the same sprite so the fill image draws its clipped part over a full
			// copy of the icon behind it.
			_SpecialAbilityImageObject.sprite = sprite;
			_SpecialAbilityBackgroundImageObject.sprite = sprite;
		}

		/// <summary>
		/// Sets the disabled.
		/// </summary>
		/// <param name='disabled'>
		/// If set to <c>true</c> disabled.
		/// </param>
		public void SetDisabled(bool disabled) 
		{
			if (disabled) 
			{
				// Disabled hides the fill completely with zero alpha, leaving only the background
				// icon as a dim quarter-alpha grey.
				_SpecialAbilityImageObject.color = new Color(0f,0f,0f,0f);
				_SpecialAbilityBackgroundImageObject.color = new Color(0.25f, 0.25f, 0.25f, 0.25f);
			} 
			else
			{
				// Enabled colours are fixed here, so any tint set on the images in the editor is
				// overwritten on each call.
				_SpecialAbilityImageObject.color = new Color(0f,1f,0f,1f);
				_SpecialAbilityBackgroundImageObject.color = new Color(1f, 0f, 0f, 0.9f);
			}
		}

		#region Events

		public void OnClick()
		{
		}
		#endregion // Events
	}
}
