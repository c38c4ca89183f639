/*
 * Fills a shop entry for a resource reward with the item icon, a reward currency icon and the
 * reward amount. The views are found by string IDs through NewComponentsWithID during Awake and
 * are all optional, so each is checked before use. RebuildGUI runs after the base rebuild. It
 * replaces the currency icon with a fresh instance of the prefab chosen from the reward type.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.UI;
using Our;

namespace Our.UI {
	public class ShopScreenItemImmediateResourceDataGui : ShopScreenItemDataGuiBase {
		private const string TAG = "ShopScreenItemImmediateResourceDataGui: ";

	//
	// Serializable data.

		[SerializeField]
		[RequiredComponentID( typeof( UnityEngine.UI.Image ), isOptional : true )]
		protected string _ItemImageComponentID = "item_image";

		[SerializeField]
		[RequiredComponentID( typeof( Transform ), isOptional : true )]
		protected string _RewardIconParentComponentID = "reward_icon_parent";

		[SerializeField]
		[RequiredComponentID( typeof( UnityEngine.UI.Text ), isOptional : true )]
		protected string _RewardValueTextComponentID = "reward_value_text";

		/// <summary>
		/// Serialised but hidden, so the spawned icon reference is saved with the object and can be
		/// removed before a new icon is made.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		RectTransform _RewardIcon;

	//
	// Private data.

		private UnityEngine.UI.Image _ItemImage;
		private Transform _RewardIconParent;
		private UnityEngine.UI.Text _RewardValueText;

		private void UpdateComponentsWithID() {
			_ItemImage        = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Image>( _ItemImageComponentID );
			_RewardIconParent = NewComponentsWithID.GetRegisteredComponent<Transform>             ( _RewardIconParentComponentID );
			_RewardValueText  = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>   ( _RewardValueTextComponentID );
		}

		/// <summary>
		/// Null when Data is absent or of another type.
		/// </summary>
		public ShopItemImmediateResourceBase ShopItemData { get { return Data as ShopItemImmediateResourceBase; } }

	#region ShopScreenItemDataGuiBase overrides

		public override bool CheckDataValidity( object data ) {
			// Only ShopItemImmediateResourceBase or derived types pass; null fails.
			return ( data as ShopItemImmediateResourceBase != null );
		}

		protected override void RebuildGUI() {
			base.RebuildGUI();

			if ( ShopItemData != null ) {
				if ( ShopItemData.ItemIcon != null && _ItemImage != null ) {
					_ItemImage.sprite = ShopItemData.ItemIcon;
				}
			
				UpdateRewardIcon();
				if ( _RewardValueText != null ) {
					_RewardValueText.text = ShopItemData.Reward.ToString();
				}
			}
		}
	#endregion

		private void UpdateRewardIcon() {
			RectTransform rewardIconPrefab = null;

			// Scrap maps to the Resources soft currency; any other reward type leaves the prefab
			// null and the existing icon untouched.
			switch ( ShopItemData.RewardType ) {
				case ShopItemImmediateResourceBase.ResourceRewardType.HardCurrency: {
					rewardIconPrefab = CurrencyIconsUIConfiguration.GetHardCurrencyIconPrefab();
					break;
				}
				case ShopItemImmediateResourceBase.ResourceRewardType.Coins: {
					rewardIconPrefab = CurrencyIconsUIConfiguration.GetSoftCurrencyIconPrefab( SoftCurrencyType.Coins );
					break;
				}
				case ShopItemImmediateResourceBase.ResourceRewardType.Scrap: {
					rewardIconPrefab = CurrencyIconsUIConfiguration.GetSoftCurrencyIconPrefab( SoftCurrencyType.Resources );
					break;
				}	
			}

			 if ( rewardIconPrefab != null ) {

			 	if ( _RewardIcon != null ) {
					// Destroy is deferred and not allowed outside play mode, so edit-mode rebuilds
					// use DestroyImmediate.
					if ( Application.isPlaying ) {
			 			GameObject.Destroy( _RewardIcon.gameObject );
				 	} else {
			 			GameObject.DestroyImmediate( _RewardIcon.gameObject );
				 	}
				 	_RewardIcon = null;
			 	}

			 	GameObject rewardIconGo = OurPrefabUtils.Instatiate( rewardIconPrefab.gameObject ) as GameObject;
			 	_RewardIcon = rewardIconGo.GetComponent<RectTransform>();
			 	// Passing false keeps local layout values instead of preserving world position;
			 	// first sibling draws the icon behind the parent's other children.
			 	_RewardIcon.SetParent( _RewardIconParent, false );
			 	_RewardIcon.SetAsFirstSibling();
			 	_RewardIcon.SetAnchorsToFillParent();
		 	}
		}
	#region Monobehaviour

		protected void Awake() {
			// IDs are resolved before base.Awake runs, so anything the base does in Awake already
			// sees the views.
			UpdateComponentsWithID();

			base.Awake();
		}
	#endregion

	}
}
