using DalviVex;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Settings page on the new device: takes the link code shown on the other device, signs in to
	/// that account with it and loads the account's save. A code that no account has is refused: the
	/// account signed out for it is signed in again, and the game goes on with its own save.
	/// </summary>
	public class SettingsScreenPageEnterLinkCode : SettingsScreenPageBase
	{
		#region Constants -> Private

		private const string TAG = "SettingsScreenPageEnterLinkCode: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(InputField), true)]
		private string _LinkCodeInputComponentID = "link_code_input";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private InputField _LinkCodeInput;

		#endregion // Fields -> Private

		#region Methods -> Public

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
		}

		public override void OnOkayButtonClicked()
		{
			base.OnOkayButtonClicked();

			SettingsScreen.SetInputEnabled(false);
			// The cloud refuses a sign-in while a user is signed in, so the current one is signed out
			// first, as the start's authentication stage does.
			if (Cloud.Get().IsAuthenticated()) {
				CloudUserRequest.LogOut(OnSignedOut);
			} else {
				SignInWithLinkCode();
			}
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			_LinkCodeInput.text = string.Empty;
			SetBackButtonVisible(true);
			SetOkayButtonVisible(true);
			SetOkayButtonEnabled(false);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			_LinkCodeInput = NewComponentsWithID.GetRegisteredComponent<InputField>(_LinkCodeInputComponentID);
			base.Awake();

			_LinkCodeInput.onValueChanged.AddListener(OnLinkCodeChanged);
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void OnLinkCodeChanged(string linkCode)
		{
			SetOkayButtonEnabled(!linkCode.Trim().IsEmptyOrNull());
		}

		private void OnSignedOut(GCRetCode code)
		{
			if (code != GCRetCode.OK) {
				OnLinkFinished(false);
				return;
			}

			SignInWithLinkCode();
		}

		private void SignInWithLinkCode()
		{
			CloudUserRequest.Authenticate(GCLogInType.OTHER_ACCOUNT_USER, _LinkCodeInput.text.Trim().ToUpperInvariant(), string.Empty, OnSignedIn);
		}

		private void OnSignedIn(GCRetCode code)
		{
			if (code != GCRetCode.OK) {
				CloudUserRequest.SignInAgain(delegate { OnLinkFinished(false); });
				return;
			}

			GameSaveController.Get().ReadFromCloudStorage(delegate (GCRetCode readCode, JsonSaveData data)
			{
				if (readCode != GCRetCode.OK) {
					OnLinkFinished(false);
					return;
				}

				GameSaveController.Get().Deserialize(data, delegate (GCRetCode deserializeCode)
				{
					if (deserializeCode == GCRetCode.OK) {
						// The linked user's unlocks, before the data raises the events that unlock them.
						AchievementManager.Get().LoadAllAchievements();
						GameData.Get().ReinitializeGameData();
						// The data still held this device's values while it was initialised again, and
						// the handlers that answer the others' events wrote them into the save (the
						// currencies, where the headquarters' level differs): a second pass on the
						// linked save, with none of this device's changes still to be sent, finds them
						// matching it and writes nothing.
						GameSaveController.Get().ResetSavedValuesToDefault();
						GameSaveController.Get().Deserialize(data, delegate { GameData.Get().ReinitializeGameData(); });
						// The base is loaded again, so that all it shows is the linked user's.
						App.Get().ReloadCurrentMap();
					}
					OnLinkFinished(deserializeCode == GCRetCode.OK);
				});
			});
		}

		private void OnLinkFinished(bool success)
		{
			SettingsScreen.SetInputEnabled(true);

			SettingsScreenPageMessage.ShowMessage<SettingsScreenPageAccount>(Title,
				Localisation.Get().GetString(success ? "DEVICE_LINK_SUCCESS_TITLE" : "DEVICE_LINK_FAILED_TITLE"),
				Localisation.Get().GetString(success ? "DEVICE_LINK_SUCCESS" : "DEVICE_LINK_WRONG_CODE"));
		}

		#endregion // Methods -> Private
	}
}
