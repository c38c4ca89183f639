/*
 * Shows a button that opens the daily quests screen, plus a counter of rewards ready to claim,
 * kept in step with the DailyQuests singleton. Awake resolves the button, the text and the
 * transform from the NewRequiredComponentsWithID registry by their serialized IDs, and wires the
 * click. Start subscribes to the quests update event and draws once, and OnDestroy unsubscribes.
 * Each update runs RebuildGUI, which shows or hides the button depending on whether quest data is
 * available, and rewrites the counter only when the count changed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {
	/// <summary>
	/// Daily quests screen button.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class OpenDailyQuestsScreenButton : MonoBehaviour {
		private const string TAG = "OpenDailyQuestsScreenButton: ";
		private Button _OpenDailyQuestsScreenButton;
		private Text _AvailableRewardsCountText;
		private Transform _EnableOnAvailableRewards;
		private NewRequiredComponentsWithID _NewComponentsWithID;
		[SerializeField]
		[RequiredComponentID(  typeof(Button), true )]
		private string _OpenDailyQuestsScreenButtonComponentID = "open_daily_quests_screen_button";
		[SerializeField]
		[RequiredComponentID(  typeof(Text), true )]
		private string _AvailableRewardsCountTextComponentID = "available_rewards_count_text";
		[SerializeField]
		[RequiredComponentID(  typeof(Transform), true )]
		private string _EnableOnAvailableRewardsComponentID = "enable_on_available_rewards";

		/// <summary>
		/// Starts at int.MinValue so the first RebuildGUI call writes the text and badge even when
		/// the count is 0.
		/// </summary>
		private int _LastAvailableRewardsCount = int.MinValue;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID() {
			_OpenDailyQuestsScreenButton = this.NewComponentsWithID.GetRegisteredComponent<Button>( this._OpenDailyQuestsScreenButtonComponentID );
			_AvailableRewardsCountText = this.NewComponentsWithID.GetRegisteredComponent<Text>( this._AvailableRewardsCountTextComponentID );
			_EnableOnAvailableRewards = this.NewComponentsWithID.GetRegisteredComponent<Transform>( this._EnableOnAvailableRewardsComponentID );
		}

		protected void Awake() {
			this.UpdateComponentsWithID();

			this._OpenDailyQuestsScreenButton.onClick.AddListener( this.OnOpenDailyQuestsScreenButtonClicked );
		}

		protected void Start() {
			// RebuildGUI runs right after subscribing, so the button reflects the current state
			// without waiting for the first event.
			DailyQuests.Get()._OnDailyQuestsUpdate += this.OnDailyQuestsUpdate;

			this.RebuildGUI();
		}

		protected void OnDestroy() {
			DailyQuests.Get()._OnDailyQuestsUpdate -= this.OnDailyQuestsUpdate;
		}

		private void RebuildGUI() {
			this._OpenDailyQuestsScreenButton.gameObject.SetActive( DailyQuests.Get().IsDailyQuestDataAvailable() );

			var availableRewardsCount = DailyQuests.Get().AvailableRewardsCount;

			// Only a changed count touches the text and the badge; the button's visibility above
			// is set on every call.
			if (this._LastAvailableRewardsCount != availableRewardsCount) {
				this._AvailableRewardsCountText.text = availableRewardsCount.ToString();
				this._EnableOnAvailableRewards.gameObject.SetActive( availableRewardsCount != 0 );

				this._LastAvailableRewardsCount = availableRewardsCount;
			}
		}

		private void OnOpenDailyQuestsScreenButtonClicked() {
			var dailyQuestsScreen = DailyQuestsScreen.Get();
			// Ignores the click while the screen is already loaded and open or opening, so
			// repeated taps start no second open.
			if ( !dailyQuestsScreen.IsLoadedAndOpenedOrOpening() ) {
				DailyQuestsScreen.Get().OpenScreenAsync();
			}
		}

		private void OnDailyQuestsUpdate() {
			this.RebuildGUI();
		}

	}
}
