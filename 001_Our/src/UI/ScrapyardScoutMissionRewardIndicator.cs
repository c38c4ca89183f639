using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	// This custom script serves to be interfaced from ScrapyardScoutMissionRewardIndicators, and therefore controls only the GUI 
	// display of each individual Reward type.
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ScrapyardScoutMissionRewardIndicator : MonoBehaviour
	{
		#region -------------------Public interface--------------------
		
		// The ID of the Text component that will be used for presenting the value that the Reward type will receive.
		[RequiredComponentID(typeof(Text), isRequired = true)]
		[SerializeField]
		protected string _RewardValueTextComponentID = "reward_value_text";

		// The ID of the Image component that will be used for presenting the icon of the respective reward type.
		[SerializeField]
		[RequiredComponentID(typeof(Image), isRequired = true)]
		protected string _RewardIconImageComponentID = "reward_icon_image";
		
		#endregion


		////// PRIVATE ///////

		const string TAG = "ScrapyardScoutMissionRewardIndicator: ";

		
		#region --------------------------Public Functions----------------------------

		/// <summary>
		/// Uses activeSelf, so an indicator counts as free for reuse when its own object is
		/// inactive, whatever its parents are.
		/// </summary>
		public bool IsEnabled
		{
			get { return gameObject.activeSelf; }
		}
		
		public RectTransform ImageTransform
		{
			get { return _RewardIconImage.rectTransform; }
		}
		
		public void SetData(string value, Sprite icon)
		{
			SetIcon(icon);
			SetValue(value);
		}
		
		/// <summary>
		/// The icon is skipped when the image was not resolved, but the object is still activated
		/// as long as this component is enabled.
		/// </summary>
		public void SetIcon(Sprite icon)
		{
			// Set icon.
			if(_RewardIconImage)
			{
				_RewardIconImage.sprite = icon;
			}
			
			// Display icon in case the component is enabled.
			gameObject.SetActive(enabled);
		}
		
		// Sets the value text of the respective reward type.
		public void SetValue(string value) 
		{ 
			// The text is only written when the component was resolved; the object is still
			// activated as long as this component is enabled.
			if(_RewardValueText != null) 
			{ 
				_RewardValueText.text = value; 
			}
			
			// Display value in case the component is enabled.
			gameObject.SetActive(enabled);
		}


		public void Disable()
		{
			gameObject.SetActive(false);
		}
		#endregion
		
		
		////// PRIVATE ///////

		#region -------------------Private Fields----------------------

		// A reference to the Text component that will be used for presenting the value that the Reward type will receive.
		Text _RewardValueText;

		// A reference to the Image component that will be used for presenting the icon of the respective reward type.
		Image _RewardIconImage;
		
		NewRequiredComponentsWithID _NewComponentsWithID;
		/// <summary>
		/// Lazily fetched and added if absent, so subclasses can use it in Awake before anything
		/// else has set it.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get 
			{
				if( _NewComponentsWithID == null )
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}
		#endregion


		#region -------------------Private Functions---------------------

		protected void Awake()
		{
			UpdateComponentsWithID();
		}

		/// <summary>
		/// An empty ID leaves the matching reference null, and the setters then skip it.
		/// </summary>
		void UpdateComponentsWithID()
		{
			if(!_RewardValueTextComponentID.IsEmptyOrNull())
			{
				_RewardValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_RewardValueTextComponentID);
			}

			if(!_RewardIconImageComponentID.IsEmptyOrNull())
			{
				_RewardIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_RewardIconImageComponentID);
			}
		}

		#endregion
    }
}
