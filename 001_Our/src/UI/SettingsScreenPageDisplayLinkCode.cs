using System;
using DalviVex;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Concurrency;

namespace Our.UI
{
	/// <summary>
	/// Settings page on the device that holds the game: links a new code to the signed-in cloud
	/// account and shows it, so another device can sign in to the same account with it (see
	/// SettingsScreenPageEnterLinkCode). The save is written to the cloud as well.
	/// </summary>
	public class SettingsScreenPageDisplayLinkCode : SettingsScreenPageBase
	{
		#region Constants -> Private

		private const string TAG = "SettingsScreenPageDisplayLinkCode: ";

		private const string _LinkCodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		private const int _LinkCodeLength = 8;

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _LinkCodeTextComponentID = "link_code_text";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private Text _LinkCodeText;

		#endregion // Fields -> Private

		#region Methods -> Public

		/// <summary>
		/// Opens the page and links a new code to the account; without a signed-in account a
		/// message page says so instead.
		/// </summary>
		public void StartLinkingToDeviceWithCode()
		{
			if (!Cloud.Get().IsAuthenticated()) {
				SettingsScreenPageMessage.ShowMessage<SettingsScreenPageLinkDeviceSelectType>(Title,
					Localisation.Get().GetString("DEVICE_LINK_FAILED_TITLE"),
					Localisation.Get().GetString("DEVICE_LINK_NOT_SIGNED_IN"));
				return;
			}

			OpenPage<SettingsScreenPageDisplayLinkCode>();

			_LinkCodeText.text = string.Empty;
			SettingsScreen.SetInputEnabled(false);

			string linkCode = CreateLinkCode();
			GameSaveController.Get().SerializeToCloudStorage(delegate (GCRetCode saveCode) { });
			QuanolixCloud.GetUserModule().LinkAccount(GCLogInType.OTHER_ACCOUNT_USER, linkCode, linkCode,
				delegate (GCRetCode code, string message)
				{
					ThreadingHelper.Get().QueueOnMainThread(() => OnLinkFinished(code, linkCode));
				});
		}

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			OpenPage<SettingsScreenPageLinkDeviceSelectType>();
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			SetBackButtonVisible(true);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			_LinkCodeText = NewComponentsWithID.GetRegisteredComponent<Text>(_LinkCodeTextComponentID);
			base.Awake();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private static string CreateLinkCode()
		{
			char[] code = new char[_LinkCodeLength];
			System.Random random = new System.Random();

			for (int i = 0; i < code.Length; ++i) {
				code[i] = _LinkCodeCharacters[random.Next(_LinkCodeCharacters.Length)];
			}
			return new string(code);
		}

		private void OnLinkFinished(GCRetCode code, string linkCode)
		{
			SettingsScreen.SetInputEnabled(true);

			_LinkCodeText.text = code == GCRetCode.OK ? linkCode : Localisation.Get().GetString("DEVICE_LINK_FAILED_TITLE");
		}

		#endregion // Methods -> Private
	}
}
