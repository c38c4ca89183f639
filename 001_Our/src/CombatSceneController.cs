using System.Collections;
using Our.UI;
using UnityEngine;
using GameAction = AnimBehaviourBase.Action;

namespace Our
{
	/// <summary>
	/// Runs a combat scene: the command points the player spends on units (full at the start, then
	/// regenerating up to the headquarters' maximum), the mission clock, and the mission's end when
	/// the objective manager's ActionCentral on this object receives a MissionEndAction (the result
	/// screen follows). The HUD screen with the units' markers is open from the start.
	/// </summary>
	[RequireComponent(typeof(ActionCentral))]
	public class CombatSceneController : MonoBehaviour
	{
		private const string TAG = "CombatSceneController: ";

		public enum MissionMode
		{
			None,
			SinglePlayer,
			Multiplayer,
			DefenseEvaluation
		}

		public delegate void OnCommandPointsChangedDelegate(CombatSceneController controller);
		public event OnCommandPointsChangedDelegate OnCommandPointsChanged;

		protected static CombatSceneController _Instance;

		[SerializeField]
		[Tooltip("Command points regained per second, up to the maximum. [1/s]")]
		private float _CommandPointsPerSecond = 0.5f;

		[SerializeField]
		[Tooltip("Time between the mission's end and the result screen. [s]")]
		private float _ResultScreenDelay = 2.0f;

		public int _SoldiersDeployed;
		public int _SoldiersKilled;

		private float _CurrentCommandPoints;
		private float _MissionStartTime;
		private float _MissionEndTime = -1.0f;

		#region Properties
		public float CurrentCommandPoints { get { return _CurrentCommandPoints; } }

		public int MaximumCommandPoints { get; private set; }

		public Grid ActiveGrid { get { return Grid.GetActiveGrid(); } }

		/// <summary>
		/// The soldier's special ability the player is aiming, or null.
		/// </summary>
		public SoldierSpecialAbilityHandler ActiveSpecialAbility { get; set; }

		/// <summary>
		/// The units the player has deployed in this battle.
		/// </summary>
		public BattleStats BattleStats { get; private set; }

		/// <summary>
		/// Null until the mission ends.
		/// </summary>
		public EndGameResult CurrentEndGameResult { get; private set; }

		/// <summary>
		/// Whether the player is placing a unit or aiming an ability.
		/// </summary>
		public bool IsGUIPlacing { get; private set; }
		#endregion

		#region Static Methods
		public static CombatSceneController Get()
		{
			return _Instance;
		}

		public static MissionMode GetCurrentMissionMode()
		{
			if (_Instance == null)
			{
				return MissionMode.None;
			}

			MultiplayerCombatSceneController multiplayer = _Instance as MultiplayerCombatSceneController;
			if (multiplayer == null)
			{
				return MissionMode.SinglePlayer;
			}

			return multiplayer.IsEvaluationOnly ? MissionMode.DefenseEvaluation : MissionMode.Multiplayer;
		}
		#endregion

		#region Init/Destroy
		protected virtual void Awake()
		{
			_Instance = this;
			GetComponent<ActionCentral>()._OnActionReceived += OnActionReceived;
			BattleStats = new BattleStats();

			MaximumCommandPoints = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
			_CurrentCommandPoints = MaximumCommandPoints;
		}

		protected virtual void Start()
		{
			_MissionStartTime = Time.time;

			if (GameplayScreen.Get() != null)
			{
				GameplayScreen.Get().OpenScreen();
			}

			// The units' markers (buttons, health bars, ability targets) show over the combat.
			if (HUDScreen.Get() != null)
			{
				HUDScreen.Get().OpenScreen();
			}

			if (GetCurrentMissionMode() == MissionMode.SinglePlayer && AnalyticsEventSender.Get() != null)
			{
				AnalyticsEventSender.Get().SendMissionStarted();
			}
		}
		#endregion

		void Update()
		{
			if (CurrentEndGameResult == null && _CurrentCommandPoints < MaximumCommandPoints)
			{
				_CurrentCommandPoints = Mathf.Min(MaximumCommandPoints, _CurrentCommandPoints + _CommandPointsPerSecond * Time.deltaTime);
				RaiseCommandPointsChanged();
			}
		}

		#region Functions
		public void IncreaseCommandPoints(int commandPoints)
		{
			_CurrentCommandPoints = Mathf.Min(MaximumCommandPoints, _CurrentCommandPoints + commandPoints);
			RaiseCommandPointsChanged();
		}

		public void DecreaseCommandPoints(int commandPoints)
		{
			_CurrentCommandPoints = Mathf.Max(0.0f, _CurrentCommandPoints - commandPoints);
			RaiseCommandPointsChanged();
		}

		private void RaiseCommandPointsChanged()
		{
			if (OnCommandPointsChanged != null)
			{
				OnCommandPointsChanged(this);
			}
		}

		public void SetGUIPlacing(bool placing)
		{
			IsGUIPlacing = placing;
		}

		/// <summary>
		/// Seconds since the mission began, stopped at its end.
		/// </summary>
		public float GetCurrentMissionTimeSeconds()
		{
			return (_MissionEndTime >= 0.0f ? _MissionEndTime : Time.time) - _MissionStartTime;
		}

		/// <summary>
		/// False once the player has no soldier left standing and none left to deploy.
		/// </summary>
		public bool CanWinMission()
		{
			SoldierManager soldierManager = SoldierManager.Get();
			if (soldierManager != null && soldierManager.AllSoldiers.Exists(s => s != null && s.Team == Team.Friendly && s.IsAlive()))
			{
				return true;
			}

			foreach (SoldierDataHandlerBase soldierData in GameData.Get().GetAllDataHandlersOfType<SoldierDataHandlerBase>().Values)
			{
				if (soldierData.IsSpawnableUnitAvailable && soldierData.RemainingUnits > 0)
				{
					return true;
				}
			}

			return false;
		}

		private void OnActionReceived(GameAction action)
		{
			MissionEndAction missionEnd = action as MissionEndAction;

			if (missionEnd != null && CurrentEndGameResult == null)
			{
				OnMissionEnd(missionEnd);
			}
		}

		/// <summary>
		/// Stops the clock and the command points, hands the battle's stats to the result screen and
		/// brings it up in place of the gameplay and HUD screens.
		/// </summary>
		protected virtual void OnMissionEnd(MissionEndAction action)
		{
			CurrentEndGameResult = action.Result;
			_MissionEndTime = Time.time;
			SetGUIPlacing(false);

			BattleStatsIndicator battleStatsIndicator = ResultScreen.Get() != null ? ResultScreen.Get().GetComponentInChildren<BattleStatsIndicator>(true) : null;
			if (battleStatsIndicator != null)
			{
				battleStatsIndicator.SetBattleStats(BattleStats);
			}

			if (GetCurrentMissionMode() == MissionMode.SinglePlayer && AnalyticsEventSender.Get() != null)
			{
				if (action.Result.EndState == EndGameResult.EndGameState.PlayerWon)
				{
					AnalyticsEventSender.Get().SendMissionSuccess();
				}
				else
				{
					AnalyticsEventSender.Get().SendMissionFailed();
				}
			}

			StartCoroutine(TriggerGameEnd());
		}

		protected virtual IEnumerator TriggerGameEnd()
		{
			yield return new WaitForSeconds(_ResultScreenDelay);

			if (GameplayScreen.Get() != null)
			{
				GameplayScreen.Get().CloseScreen();
			}

			// The units' markers go with the combat they were opened for.
			if (HUDScreen.Get() != null)
			{
				HUDScreen.Get().CloseScreen();
			}

			ResultScreen.Get().OpenScreen();
		}
		#endregion
	}
}
