/*
 * A single-instance screen that lists the device's email accounts as toggles in one toggle group
 * and reports the chosen address through a callback. OpenScreen(callback) adds the callback and
 * opens the screen. On open it finds the toggle group, binds OK and rebuilds one toggle per email
 * from AndroidEmailAuthPlugin. On OK, the first toggle that is on picks the email at the same
 * index in a fresh list. That address goes to the callback and is stored as the last used email,
 * then the callbacks clear and the screen closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class AndroidEmailSelectionScreen : BaseUnityUIScreen
	{
		private const string TAG = "AndroidEmailSelectionScreen: ";

		#region Exposed properties
		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		protected string _OKButtonButtonID = "OKButton";

		[RequiredComponentIDAttribute(typeof(ToggleGroup))]
		[SerializeField]
		protected string _EmailsToggleGroupID = "EmailsToggleGroup";

		[SerializeField]
		protected GameObject _EmailTogglePrefab;
		protected string _TogglePrefabToggleID = "EmailToggle";
		protected string _TogglePrefabTextID = "EmailToggleLabel";

		/// <summary>
		/// Set after the first spawn, so later openings destroy the old toggles before building new
		/// ones.
		/// </summary>
		private bool _TogglePrefabsSPawned;
		#endregion

		private static AndroidEmailSelectionScreen _Instance;

		public delegate void OnEmailAccountSelectedDelegate(string email);
		protected OnEmailAccountSelectedDelegate _OnEmailAccountSelected;
		
		protected ToggleGroup _EmailsToggleGroup;
		protected List<Toggle> _EmailToggles = new List<Toggle>();

		public static AndroidEmailSelectionScreen Get()
		{
			return _Instance;
		}

		#region MonoBehaviours
		/// <summary>
		/// A second instance logs an error and returns before base.Awake, so its base set-up is
		/// skipped but its GameObject is kept.
		/// </summary>
		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + name);
				return;
			}
			
			base.Awake();
		}
		#endregion
		
		protected override void OpenScreenInternal()
		{
			base.OpenScreenInternal();
			
			_EmailsToggleGroup = NewRequiredComponentsWithID.GetRegisteredComponent<ToggleGroup>(this, _EmailsToggleGroupID);

			UnityGuiUtils.BindButton(this, _OKButtonButtonID, OnOKButtonClicked);

			// Toggles are rebuilt on every open, so the list matches the device's accounts at that
			// moment.
			SpawnTogglePrefabs(AndroidEmailAuthPlugin.Get().GetAllEmails());
		}

		protected override void CloseScreenInternal()
		{
			UnityGuiUtils.UnBindButton(this, _OKButtonButtonID);

			base.CloseScreenInternal();
		}

		public void OpenScreen(OnEmailAccountSelectedDelegate callback)
		{
			// Callbacks combine with +=, and only OnOKButtonClicked clears them, so each OK
			// delivers to every callback added since the last OK.
			_OnEmailAccountSelected += callback;
			
			OpenScreen();
		}

		private void SpawnTogglePrefabs(List<string> emails)
		{
			// Destroy all.
			if (_TogglePrefabsSPawned)
			{
				foreach (Toggle t in _EmailToggles)
				{
					Destroy(t.gameObject);
				}
				_EmailToggles.Clear();
			}

			// If there's no emails, onlt go quick-log way.
			if (emails == null)
			{
				// A null list leaves no toggles, which OK then reports as a null selection.
				return;
			}

			// Spawn a toggle for each email on device.
			foreach (string email in emails)
			{
				GameObject toggleObject = Instantiate(_EmailTogglePrefab);
				if (toggleObject == null)
				{
					return;
				}

				toggleObject.transform.SetParent(_EmailsToggleGroup.transform, false);
				
				Toggle toggle = UnityGuiUtils.GetComponentWithID<Toggle>(toggleObject, _TogglePrefabToggleID);
				if (toggle != null)
				{
					toggle.group = _EmailsToggleGroup;
				}
				
				Text labelText = UnityGuiUtils.GetComponentWithID<Text>(toggleObject, _TogglePrefabTextID);
				if (labelText != null)
				{
					labelText.text = email;
				}
				
				// Toggle order matches the email list order, which OnOKButtonClicked relies on:
				// the third toggle being on maps to allEmails[2].
				_EmailToggles.Add(toggle);
			}
			
			_TogglePrefabsSPawned = true;
		}

		private void OnOKButtonClicked()
		{
			// Quick-login was clicked if no toggles are spawned
			if (_EmailToggles.Count == 0)
			{
				if (_OnEmailAccountSelected != null)
				{
					// Null tells the listener that no account was chosen;
					// AndroidEmailAuthController treats it as a failed login.
					_OnEmailAccountSelected.Invoke(null);
				}
			}

			// If at least a toggle is spawned
			for (int i = 0; i < _EmailToggles.Count; i++)
			{
				if (_EmailToggles[i].isOn)
				{
					// OK button was clicked so send selection event:
					List<string> allEmails = AndroidEmailAuthPlugin.Get().GetAllEmails();
					// Skips an index that the freshly read list no longer has.
					if (allEmails.Count > i)
					{
						if (_OnEmailAccountSelected != null)
						{
							_OnEmailAccountSelected.Invoke(allEmails[i]);
							AndroidEmailAuthPlugin.Get().SetLastUsedAuthEmail(allEmails[i]);
							break;
						}
					}
				}
			}
			
			// Clear delegates
			_OnEmailAccountSelected = null;
			
			// Close screen
			CloseScreen();
		}
	}
}
