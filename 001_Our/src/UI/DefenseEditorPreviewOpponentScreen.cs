using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Shows the defense of an opponent that matchmaking found, laid out on the base's defense
	/// grid, with the choice to attack it, to look at the next opponent or to go back to editing.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorPreviewOpponentScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "DefenseEditorPreviewOpponentScreen: ";

		private const string _MultiplayerSceneName = "combat_multiplayer";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(Button))]
		protected string _AttackButtonID = "AttackButton";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]
		protected string _NextOpponentButtonID = "NextOpponentButton";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]
		protected string _BackButtonID = "BackButton";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _GateLevelTextID = "GateLevelText";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static DefenseEditorPreviewOpponentScreen _Instance;

		private CloudMatchmakingPlayer _Opponent;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static DefenseEditorPreviewOpponentScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		/// <summary>
		/// Lays the opponent's defense out on the (cleared) grid and opens.
		/// </summary>
		public void OpenScreen(CloudMatchmakingPlayer opponent)
		{
			_Opponent = opponent;
			DefenseGrid.LoadDefenses(opponent.DefenseGrid, opponent.EmplacementLevels);
			UnityGuiUtils.SetText(this, _GateLevelTextID, opponent.GateBuildingLevel.ToString());
			OpenScreen();
		}

		#endregion // Methods -> Public

		#region Methods -> Private

		/// <summary>
		/// The combat scene reads the opponent from the game controller.
		/// </summary>
		private void OnAttackButtonClicked()
		{
			GameController.Get().CurrentMatchmakingPlayer = _Opponent;
			App.Get().LoadLevel(_MultiplayerSceneName);
		}

		private void OnNextOpponentButtonClicked()
		{
			MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
		}

		private void OnBackButtonClicked()
		{
			MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.BaseDefense;
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		private void Start()
		{
			UnityGuiUtils.BindButton(this, _AttackButtonID, OnAttackButtonClicked);
			UnityGuiUtils.BindButton(this, _NextOpponentButtonID, OnNextOpponentButtonClicked);
			UnityGuiUtils.BindButton(this, _BackButtonID, OnBackButtonClicked);
		}

		#endregion // Unity Methods
	}
}
