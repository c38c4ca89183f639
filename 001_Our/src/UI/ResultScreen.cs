/*
 * Shows the end-of-mission results screen. When the screen opens, it builds a ResultData from the
 * combat scene, adds the rewards to player data and saves to the cloud. It then sets parameters on
 * a main Animator and on separate objective and star Animators. The public Animator_ methods,
 * which the tooltips tie to requests from the main Animator, count each label up from zero with a
 * LinearAnimation. Each count's progress callback rewrites its label, and its stop callback sets a
 * "displayed" bool back on the main Animator. Awake must run first, because it resolves
 * components, hashes parameter names and wires callbacks; fast-forward scales every speed by one
 * shared factor.
 */
using Gamajun.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  /// <summary>
  /// Only one instance is registered in _Instance. The screen keeps one ResultData per opening in
  /// _ResultData, and the Animator_ callbacks and label updaters read from it.
  /// </summary>
  public class ResultScreen : BaseUnityUIScreen
  {
    private const string TAG = "ResultScreen: ";

    /// <summary>
    /// A snapshot of the mission outcome, built freshly on every opening. The objective flags come
    /// only from the star count: 2 stars gives PrimaryObjectiveGained true and
    /// SecondaryObjectiveGained false, and 3 stars gives both true.
    /// </summary>
    [Serializable]
    public class ResultData
    {
      public bool _IsMultiplayer;
      public int _StarCount;
      public float _MissionDurationSeconds;
      public int _DeployedAllySoldiersCount;
      public int _InjuredAllySoldiersCount;
      public MissionConfiguration.RewardData _Reward;
      public int _VictoryPointsReward;
      /// <summary>
      /// A fraction shown as a rounded percentage in the multiplayer objective texts. For example,
      /// limit2 30 and max 120 give 0.25, which displays as 25. It is set to 0 for single-player
      /// results.
      /// </summary>
      public float _RequiredLootForFirstMPObjective;
      public float _RequiredLootForSecondMPObjective;

      public bool PrimaryObjectiveGained    { get { return _StarCount >= 2; } }
      public bool SecondaryObjectiveGained  { get { return _StarCount >= 3; } }
    }

    /// <summary>
    /// The name strings can be edited in the Inspector, but the matching hash fields are not
    /// serialized. They stay 0 until Awake fills them with Animator.StringToHash, so nothing may
    /// set Animator parameters before Awake has run.
    /// </summary>
    [Serializable]
    class AnimatorConfig
    {
      [SerializeField()]
      public Animator   _Animator;

      [TooltipAttribute("Set to true when mission duration final value is displayed (i.e. associated animation finished).")]
      [SerializeField()]
      public string _MissionDurationDisplayedBoolName = "mission_duration_displayed";
      [NonSerialized()]
      public int    _MissionDurationDisplayedBoolNameHash;
      
      [TooltipAttribute("Set to true when deployed/injured soldiers final value is displayed (i.e. associated animation finished).")]
      [SerializeField()]      
      public string _DeployedInjuredSoldiersDisplayedBoolName = "deployed_injured_soldiers_displayed";
      [NonSerialized()]
      public int _DeployedInjuredSoldiersDisplayedBoolNameHash;

      [TooltipAttribute("Set to true when soft currency gain final value is displayed (i.e. associated animation finished).")]
      [SerializeField()]      
      public string _SoftCurrencyGainDisplayedBoolName = "soft_currency_gain_displayed";
      [NonSerialized()]
      public int _SoftCurrencyGainDisplayedBoolNameHash;

      [TooltipAttribute("Integer with number of stars user received.")]
      [SerializeField()]      
      public string _StarCountIntName = "star_count";
      [NonSerialized()]
      public int _StarCountIntNameHash;

      [TooltipAttribute("Set to true, if player gained some resources in this battle, false otherwise.")]
      [SerializeField()]      
      public string _ResourcesGainedBoolName = "resources_gained";
      [NonSerialized()]
      public int _ResourcesGainedBoolNameHash;

      [TooltipAttribute("Set to true when resources gain final value is displayed (i.e. associated animation finished).")]
      [SerializeField()]
      public string _ResourcesGainDisplayedBoolName = "resources_gain_displayed";
      [NonSerialized()]
      public int _ResourcesGainDisplayedBoolNameHash;

      [TooltipAttribute("Triggered when all stars are displayed.")]
      [SerializeField()]      
      public string _StarsDisplayedTriggerName = "stars_displayed";
      [NonSerialized()]
      public int _StarsDisplayedTriggerNameHash;

      [TooltipAttribute("Triggered when user wants to fast-forward the result screen animation.")]
      [SerializeField()]
      public string _FastForwardTriggerName = "fast_forward";
      [NonSerialized()]
      public int _FastForwardTriggerNameHash;

      [TooltipAttribute("Set to true if displaying multiplayer result.")]
      [SerializeField()]
      public string _IsMultiplayerBoolName = "is_multiplayer";
      [NonSerialized()]
      public int _IsMultiplayerBoolNameHash;
      
      [TooltipAttribute("Applied on objective animator: set to true if given objective was fulfilled.")]
      [SerializeField()]
      public string _ObjectiveResultBoolName = "objective_result";
      [NonSerialized()]
      public int _ObjectiveResultBoolNameHash;

      [TooltipAttribute("Applied on objective animator: triggered when main result screen animator requests to display given objective result.")]
      [SerializeField()]
      public string _DisplayObjectiveTriggerName = "display_result";
      [NonSerialized()]
      public int _DisplayObjectiveTriggerNameHash;

      [TooltipAttribute("Applied on star animator: set to true if given star was gained.")]
      [SerializeField()]
      public string _StarGainedBoolName = "star_gained";
      [NonSerialized()]
      public int _StarGainedBoolNameHash;

      [TooltipAttribute("Applied on star animator: triggered when main result screen animator request to display given star.")]
      [SerializeField()]
      public string _DisplayStarTriggerName = "display_star";
      [NonSerialized()]
      public int _DisplayStarTriggerNameHash;
    }

    /// <summary>
    /// Five value counters, one per label. Each Speed is assigned just before Start in its
    /// Animator_Display method, and SetFastForward scales all five at once.
    /// </summary>
    [Serializable]
    class Animations
    {
      public LinearAnimation  _MissionDurationValueAnimation          = new LinearAnimation(true);
      public LinearAnimation  _DeployedInjuredSoldiersValueAnimation  = new LinearAnimation(true);
      public LinearAnimation  _SoftCurrencyGainValueAnimation         = new LinearAnimation(true);
      public LinearAnimation  _ResourcesGainValueAnimation            = new LinearAnimation(true);
      public LinearAnimation  _VictoryPointsGainValueAnimation        = new LinearAnimation(true);
    }

    /// <summary>
    /// _DeployedInjuredSoliders takes two arguments through Format_: {0} is the deployed count and
    /// {1} is the injured count. The multiplayer objective string is formatted with one integer
    /// percentage per objective.
    /// </summary>
    [Serializable]
    class Strings
    {  
      [SerializeField()]
      public string _DeployedInjuredSoliders = "{0}/{1}";      
      [SerializeField()]
      public LocalisedString _MultiplayerObjectiveString = new LocalisedString();
      [SerializeField()]
      public LocalisedString _SingleplayerFirstObjectiveString = new LocalisedString();
      [SerializeField()]
      public LocalisedString _SingleplayerSecondObjectiveString = new LocalisedString();      
    }

    /// <summary>
    /// Set by the first instance to run Awake. Any later instance logs an error and returns early
    /// from Awake, so its components, hashes and callbacks are never set up.
    /// </summary>
    static private ResultScreen   _Instance;

    [SerializeField()]
    private AnimatorConfig        _AnimatorConfig = new AnimatorConfig();
    [SerializeField()]
    private Animations            _Animations     = new Animations();
    [SerializeField()]
    private Strings               _Strings        = new Strings();    

    /// <summary>
    /// Each ComponentID string is looked up through NewComponentsWithID in UpdateComponentsWithID.
    /// The matching Button, Text or Animator field is only filled after that call.
    /// </summary>
    [RequiredComponentID(typeof(Button), true)]
    [SerializeField()]
    private string _RestartButtonComponentID = "restart_button";
    private Button _RestartButton;

    [RequiredComponentID(typeof(Button), true)]
    [SerializeField()]
    private string _NextButtonComponentID = "next_button";
    private Button _NextButton;

    [RequiredComponentID(typeof(Button), true)]
    [SerializeField()]
    private string _DoubleRewardButtonComponentID = "double_reward_button";
    private Button  _DoubleRewardButton;

    [RequiredComponentID(typeof(Button), true)]
    [SerializeField()]
    private string _FastForwardButtonComponentID = "fast_forward_button";
    private Button  _FastForwardButton;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _MissionDurationLabelComponentID = "mission_duration_label";
    private Text    _MissionDurationLabel;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _DeployedInjuredSoldiersLabelComponentID = "deployed_injured_soldiers_label";
    private Text    _DeployedInjuredSoldiersLabel; //!< Expected format is "<Number of active soldires used>/<Number of injured soldiers>".

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _SoftCurrencyGainLabelComponentID = "soft_currency_gain_label";
    private Text    _SoftCurrencyGainLabel;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _ResourcesGainLabelComponentID = "resources_gain_label";
    private Text    _ResourcesGainLabel;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _VictoryPointsGainLabelComponentID = "victory_points_gain_label";
    private Text    _VictoryPointsGainLabel;

    [RequiredComponentID(typeof(Animator), true)]
    [SerializeField()]
    private string _PrimaryObjectiveAnimatorComponentID = "primary_objective_animator";
    private Animator    _PrimaryObjectiveAnimator;

    [RequiredComponentID(typeof(Animator), true)]
    [SerializeField()]
    private string _SecondaryObjectiveAnimatorComponentID = "secondary_objective_animator";
    private Animator    _SecondaryObjectiveAnimator;

    [RequiredComponentID(typeof(Animator), true)]
    [SerializeField()]
    private string _FirstStarAnimatorComponentID = "first_star_animator";
    private Animator _FirstStarAnimator;

    [RequiredComponentID(typeof(Animator), true)]
    [SerializeField()]
    private string _SecondStarAnimatorComponentID = "second_star_animator";
    private Animator _SecondStarAnimator;

    [RequiredComponentID(typeof(Animator), true)]
    [SerializeField()]
    private string _ThirdStarAnimatorComponentID = "third_star_animator";
    private Animator _ThirdStarAnimator;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _FirstObjectiveTextComponentID = "first_objective_text";
    private Text    _FirstObjectiveText;

    [RequiredComponentID(typeof(Text), true)]
    [SerializeField()]
    private string _SecondObjectiveTextComponentID = "second_objective_text";
    private Text    _SecondObjectiveText;

    private NewRequiredComponentsWithID _NewComponentsWithID;
    /// <summary>
    /// Created lazily: the first access gets the NewRequiredComponentsWithID on this GameObject, or
    /// adds one if none exists, and later accesses reuse the cached reference.
    /// </summary>
    protected NewRequiredComponentsWithID NewComponentsWithID
    {
      get
      {
        if (_NewComponentsWithID == null)
        {
          _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
        }

        return _NewComponentsWithID;
      }
    }

    /// <summary>
    /// Fills every UI field from its registered ID. The other methods use these fields directly, so
    /// this has to run in Awake before Start adds button listeners or any Animator callback fires.
    /// </summary>
    private void UpdateComponentsWithID()
    {
      _RestartButton                = NewComponentsWithID.GetRegisteredComponent<Button>(_RestartButtonComponentID);
      _NextButton                   = NewComponentsWithID.GetRegisteredComponent<Button>(_NextButtonComponentID);
      _DoubleRewardButton           = NewComponentsWithID.GetRegisteredComponent<Button>(_DoubleRewardButtonComponentID);
      _FastForwardButton            = NewComponentsWithID.GetRegisteredComponent<Button>(_FastForwardButtonComponentID);

      _MissionDurationLabel         = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionDurationLabelComponentID);
      _DeployedInjuredSoldiersLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DeployedInjuredSoldiersLabelComponentID);
      _SoftCurrencyGainLabel        = NewComponentsWithID.GetRegisteredComponent<Text>(_SoftCurrencyGainLabelComponentID);
      _ResourcesGainLabel           = NewComponentsWithID.GetRegisteredComponent<Text>(_ResourcesGainLabelComponentID);
      _VictoryPointsGainLabel       = NewComponentsWithID.GetRegisteredComponent<Text>(_VictoryPointsGainLabelComponentID);

      _PrimaryObjectiveAnimator     = NewComponentsWithID.GetRegisteredComponent<Animator>(_PrimaryObjectiveAnimatorComponentID);
      _SecondaryObjectiveAnimator   = NewComponentsWithID.GetRegisteredComponent<Animator>(_SecondaryObjectiveAnimatorComponentID);

      _FirstStarAnimator            = NewComponentsWithID.GetRegisteredComponent<Animator>(_FirstStarAnimatorComponentID);
      _SecondStarAnimator           = NewComponentsWithID.GetRegisteredComponent<Animator>(_SecondStarAnimatorComponentID);
      _ThirdStarAnimator            = NewComponentsWithID.GetRegisteredComponent<Animator>(_ThirdStarAnimatorComponentID);

      _FirstObjectiveText           = NewComponentsWithID.GetRegisteredComponent<Text>(_FirstObjectiveTextComponentID);
      _SecondObjectiveText          = NewComponentsWithID.GetRegisteredComponent<Text>(_SecondObjectiveTextComponentID);
    }

    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static ResultScreen Get()
    {
      return _Instance;
    }

    // Returns result data filled with information from combat scene.
    // Some data might be missing if combat scene is different than generic (e.g. some fields are overriden in multiplayer combat).
    static public ResultData GetResultDataFromCombatSceneController()
    {
      // Fields that a branch below leaves unset keep their defaults: false, 0 or null.
      ResultData resultData = new ResultData();

      CombatSceneController controller = CombatSceneController.Get();
      MultiplayerCombatSceneController mpController = controller as MultiplayerCombatSceneController;

      // Only PlayerWon sets this to true. PlayerLost and any other end state leave it false, which
      // makes the single-player star count 0.
      bool isResultPositive = false;
      switch (controller.CurrentEndGameResult.EndState)
      {
        case EndGameResult.EndGameState.PlayerWon:
          {
            isResultPositive = true;
            break;
          }
        case EndGameResult.EndGameState.PlayerLost:
          {
            isResultPositive = false;
            break;
          }
        default:
          {
            break;
          }
      }

      // Read before the branch, because the single-player star count is calculated from this
      // duration.
      resultData._MissionDurationSeconds = controller.GetCurrentMissionTimeSeconds();

      // Multiplayer results.
      if (mpController != null)
      {
        resultData._IsMultiplayer = true;

        // With a server result, the star count, coins, scrap and victory points all come from the
        // server. The max > 0 check avoids dividing by zero; when max is 0, both thresholds become
        // 1.0, which displays as 100.
        if (mpController.ServerBattleResult != null)
        {
          resultData._VictoryPointsReward = mpController.ServerBattleResult.vpoints;
          if (mpController.ServerBattleResult.max > 0)
          {
            resultData._RequiredLootForFirstMPObjective  = mpController.ServerBattleResult.limit2 / (float)mpController.ServerBattleResult.max;
            resultData._RequiredLootForSecondMPObjective = mpController.ServerBattleResult.limit3 / (float)mpController.ServerBattleResult.max;
          }
          else
          {
            resultData._RequiredLootForFirstMPObjective  = 1.0f;
            resultData._RequiredLootForSecondMPObjective = 1.0f;
          }

          resultData._StarCount = mpController.ServerBattleResult.stars;
          resultData._Reward    = new MissionConfiguration.RewardData()  
          {
              _Coins     = mpController.ServerBattleResult.coins,
              _Resources = mpController.ServerBattleResult.scrap
          };
        }
        else
        {
          // Without a server result, fixed defaults are used: thresholds of 25 and 75 percent, one
          // star and an empty reward.
          resultData._VictoryPointsReward             = 0;
          resultData._RequiredLootForFirstMPObjective = 0.25f;
          resultData._RequiredLootForSecondMPObjective = 0.75f;
          resultData._StarCount = 1;
          resultData._Reward    = new MissionConfiguration.RewardData();  
        }
      }
      // Generic result.
      else
      {
        resultData._IsMultiplayer = false;
        resultData._VictoryPointsReward = 0;
        resultData._RequiredLootForFirstMPObjective = 0.0f;
        resultData._RequiredLootForSecondMPObjective = 0.0f;
        // Single-player: stars are calculated from the mission time only when the player won and a
        // mission configuration exists. The reward is then calculated for that star count. For a
        // lost mission with a configuration, this gives CalculateRewardForNewStarsCount(0).
        // Without a configuration, the reward is an empty RewardData.
        MissionConfiguration missionConfiguration = MissionController.Get().CurrentMissionData;
        resultData._StarCount = (missionConfiguration != null && isResultPositive) ?
          missionConfiguration.CalcStarCountForTime(resultData._MissionDurationSeconds) : 0;
        resultData._Reward = (missionConfiguration != null) ?
          missionConfiguration.CalculateRewardForNewStarsCount(resultData._StarCount) : new MissionConfiguration.RewardData();
      }

      // Filled in both modes. The injured count shown on screen is taken from _SoldiersKilled.
      resultData._DeployedAllySoldiersCount = controller._SoldiersDeployed;
      resultData._InjuredAllySoldiersCount  = controller._SoldiersKilled;

      return resultData;
    }

    /// <summary>
    /// Stores the outcome. The star result and the rating notification happen only when a mission
    /// configuration exists. Coins, resources and victory points are added unconditionally. A cloud
    /// save starts only if Cloud is initialised, and its result callback does nothing. Each call
    /// adds the reward again, so it must run once per result; OnBeginOpening calls it once on every
    /// opening.
    /// </summary>
    static private void ApplyResultData(ResultData resultData)
    {
      MissionConfiguration missionConfiguration = MissionController.Get().CurrentMissionData;
      if (missionConfiguration != null) 
      {
        missionConfiguration.SetPlayerStarResult(resultData._StarCount);
        RateApplicationController.Get().OnMissionCompleted(missionConfiguration);
      }

      PlayerDataHandler playerData = GameData.Get().PlayerDataHandler;
      playerData.AddCoins(resultData._Reward._Coins);
      playerData.AddResources(resultData._Reward._Resources);

      playerData.UpdateVictoryPoints(resultData._VictoryPointsReward);

      if (Cloud.Get().IsInitalised())
      {
        GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
        GameSaveController.Get().SerializeToCloudStorage((DalviVex.GCRetCode result) => { });
      }
    }

    public void Animator_EnableButtons()
    {
      Animator_SetButtonsEnabled(true);
    }

    public void Animator_DisableButtons()
    {
      Animator_SetButtonsEnabled(false);
    }

    public void Animator_DisableFastForward()
    {
      SetFastForward(false);
    }

    /// <summary>
    /// The restart, next and double-reward buttons follow enabled. The fast-forward button stays
    /// interactable but is visible only while the other buttons are disabled: passing true hides
    /// it, and passing false shows it.
    /// </summary>
    public void Animator_SetButtonsEnabled(bool enabled)
    {
      _RestartButton.interactable = enabled;
      _NextButton.interactable = enabled;
      _DoubleRewardButton.interactable = enabled;

      _FastForwardButton.interactable = true;
      _FastForwardButton.gameObject.SetActive(!enabled);
    }

    /// <summary>
    /// The count speed comes from the shared currency animation config for the target value, and
    /// the count then runs from 0 to that target. Speed is assigned outright here, so it does not
    /// keep a fast-forward factor applied before this call. When the count stops,
    /// OnMissionDurationValueDisplayed sets the displayed bool.
    /// </summary>
    public void Animator_DisplayMissionDurationValue()
    {
      _Animations._MissionDurationValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._MissionDurationSeconds);
      _Animations._MissionDurationValueAnimation.Start(0, _ResultData._MissionDurationSeconds);
    }

    /// <summary>
    /// Counts the deployed soldiers from 0. UpdateDeployedInjuredSoldiersValue derives the injured
    /// number from each progress value.
    /// </summary>
    public void Animator_DisplayDeployedInjuredSoldiersValue()
    {
      _Animations._DeployedInjuredSoldiersValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._DeployedAllySoldiersCount);
      _Animations._DeployedInjuredSoldiersValueAnimation.Start(0, _ResultData._DeployedAllySoldiersCount);
    }

    /// <summary>
    /// Same pattern for coins. When the count stops, the soft-currency displayed bool is set on the
    /// main Animator.
    /// </summary>
    public void Animator_DisplaySoftCurrencyGainValue()
    {
      _Animations._SoftCurrencyGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._Reward._Coins);
      _Animations._SoftCurrencyGainValueAnimation.Start(0, _ResultData._Reward._Coins);
    }

    /// <summary>
    /// Same pattern for the resource reward. The main Animator only counts this when
    /// resources_gained was set to true in OnBeginOpening.
    /// </summary>
    public void Animator_DisplayResourcesCurrencyGainValue()
    {
      _Animations._ResourcesGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._Reward._Resources);
      _Animations._ResourcesGainValueAnimation.Start(0, _ResultData._Reward._Resources);
    }

    /// <summary>
    /// Same pattern for victory points. This counter's stop callback sets no Animator parameter.
    /// </summary>
    public void Animator_DisplayVictoryPointsGainValue()
    {
      _Animations._VictoryPointsGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._VictoryPointsReward);
      _Animations._VictoryPointsGainValueAnimation.Start(0, _ResultData._VictoryPointsReward);
    }

    /// <summary>
    /// Only fires the display trigger. Whether the objective shows as gained was already set
    /// through the objective_result bool in OnBeginOpening.
    /// </summary>
    public void Animator_DisplayPrimaryObjectiveResult()
    {
      _PrimaryObjectiveAnimator.SetTrigger(_AnimatorConfig._DisplayObjectiveTriggerNameHash);
    }

    public void Animator_DisplaySecondaryObjectiveResult()
    {
      _SecondaryObjectiveAnimator.SetTrigger(_AnimatorConfig._DisplayObjectiveTriggerNameHash);
    }

    /// <summary>
    /// Counts down as stars finish appearing. When it reaches 0, the main Animator is told that all
    /// stars are shown.
    /// </summary>
    private int _RemainingStarsToDisplay;

    /// <summary>
    /// Triggers all three star animators whatever the count; each one already knows from its
    /// star_gained bool whether it was gained. The count is expected to fall by one in each
    /// Animator_StarDisplayed call. For example, with 2 stars, two calls take it from 2 to 0 and
    /// set the flag. With 0 stars, the flag is set here at once.
    /// </summary>
    public void Animator_DisplayStars()
    {
      _RemainingStarsToDisplay = _ResultData._StarCount;
      _FirstStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);
      _SecondStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);
      _ThirdStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);

      if (_RemainingStarsToDisplay == 0)
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._StarsDisplayedTriggerNameHash, true);
    }

    /// <summary>
    /// At 0 it sets the flag. Calls beyond the star count take it below zero and do not set the
    /// flag again.
    /// </summary>
    public void Animator_StarDisplayed()
    {
      _RemainingStarsToDisplay--;
      if (_RemainingStarsToDisplay == 0)
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._StarsDisplayedTriggerNameHash, true);
    }

    /// <summary>
    /// For example, with 10, enabling fast-forward multiplies every speed by 10 and disabling it
    /// multiplies by 0.1, which restores the original speeds.
    /// </summary>
    [SerializeField()]
    private float _FastForwardSpeedMultiplier = 10.0f;
    /// <summary>
    /// Tracks the current mode, so repeated calls with the same value do not compound the
    /// multiplier.
    /// </summary>
    bool  _FastForward;

    ResultData _ResultData;

    /// <summary>
    /// Order matters here: the data is built and applied first, then texts and every Animator
    /// parameter are set from it before the opening animation reads them.
    /// </summary>
    protected override void OnBeginOpening()
    {
      base.OnBeginOpening();

      _ResultData = GetResultDataFromCombatSceneController();
      ApplyResultData(_ResultData);

      if (_ResultData._IsMultiplayer)
      {
        // The fraction is turned into a whole percent. For example, 0.75 multiplied by 100 and
        // rounded shows as 75.
        _FirstObjectiveText.text  = _Strings._MultiplayerObjectiveString.Format(
          Mathf.RoundToInt(_ResultData._RequiredLootForFirstMPObjective * 100.0f));
        _SecondObjectiveText.text = _Strings._MultiplayerObjectiveString.Format(
          Mathf.RoundToInt(_ResultData._RequiredLootForSecondMPObjective * 100.0f));
      }
      else
      {
        _FirstObjectiveText.text  = _Strings._SingleplayerFirstObjectiveString;
        _SecondObjectiveText.text = _Strings._SingleplayerSecondObjectiveString;
      }

      // Each star is marked gained when the count reaches its position. For example, a count of 2
      // marks the first and second stars and leaves the third unmarked.
      _FirstStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 1);
      _SecondStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 2);
      _ThirdStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 3);
      
      _AnimatorConfig._Animator.SetInteger(_AnimatorConfig._StarCountIntNameHash, _ResultData._StarCount);
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._IsMultiplayerBoolNameHash, _ResultData._IsMultiplayer);
      // True only for a resource reward above zero. A reward of 0 tells the main Animator that
      // there is no resource gain to show.
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._ResourcesGainedBoolNameHash, _ResultData._Reward._Resources > 0);
      
      _PrimaryObjectiveAnimator.SetBool(_AnimatorConfig._ObjectiveResultBoolNameHash, _ResultData.PrimaryObjectiveGained);
      _SecondaryObjectiveAnimator.SetBool(_AnimatorConfig._ObjectiveResultBoolNameHash, _ResultData.SecondaryObjectiveGained);
    }

    /// <summary>
    /// Registers the singleton before anything else. A duplicate returns here without resolving
    /// components, hashing names or wiring callbacks.
    /// </summary>
    protected override void Awake()
    {
      if (_Instance == null)
      {
        _Instance = this;
      }
      else
      {
        Debug.LogError("ResultScreen: Instance already exists on GameObject: " + gameObject.name);
        return;
      }

      UpdateComponentsWithID();

      base.Awake();

      // Turns each Inspector name into the integer hash used by every later SetBool, SetInteger or
      // SetTrigger call.
      _AnimatorConfig._MissionDurationDisplayedBoolNameHash         = Animator.StringToHash(_AnimatorConfig._MissionDurationDisplayedBoolName);
      _AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolName); 
      _AnimatorConfig._SoftCurrencyGainDisplayedBoolNameHash        = Animator.StringToHash(_AnimatorConfig._SoftCurrencyGainDisplayedBoolName);
      _AnimatorConfig._StarCountIntNameHash                         = Animator.StringToHash(_AnimatorConfig._StarCountIntName);
      _AnimatorConfig._ObjectiveResultBoolNameHash                  = Animator.StringToHash(_AnimatorConfig._ObjectiveResultBoolName);
      _AnimatorConfig._ResourcesGainedBoolNameHash                  = Animator.StringToHash(_AnimatorConfig._ResourcesGainedBoolName);
      _AnimatorConfig._ResourcesGainDisplayedBoolNameHash           = Animator.StringToHash(_AnimatorConfig._ResourcesGainDisplayedBoolName);

      _AnimatorConfig._FastForwardTriggerNameHash                   = Animator.StringToHash(_AnimatorConfig._FastForwardTriggerName);
      _AnimatorConfig._IsMultiplayerBoolNameHash                    = Animator.StringToHash(_AnimatorConfig._IsMultiplayerBoolName);
      _AnimatorConfig._StarsDisplayedTriggerNameHash                = Animator.StringToHash(_AnimatorConfig._StarsDisplayedTriggerName);
      _AnimatorConfig._DisplayObjectiveTriggerNameHash              = Animator.StringToHash(_AnimatorConfig._DisplayObjectiveTriggerName);
      _AnimatorConfig._StarGainedBoolNameHash                       = Animator.StringToHash(_AnimatorConfig._StarGainedBoolName);
      _AnimatorConfig._DisplayStarTriggerNameHash                   = Animator.StringToHash(_AnimatorConfig._DisplayStarTriggerName);

      // Each counter's progress callback rewrites its label, and its stop callback reports
      // completion to the main Animator. They are subscribed once, here in Awake.
      _Animations._MissionDurationValueAnimation.OnProgress         += UpdateMissionDurationValue;
      _Animations._MissionDurationValueAnimation.OnAnimStop         += OnMissionDurationValueDisplayed;

      _Animations._DeployedInjuredSoldiersValueAnimation.OnProgress += UpdateDeployedInjuredSoldiersValue;
      _Animations._DeployedInjuredSoldiersValueAnimation.OnAnimStop += OnDeployedUnjuredSoldiersValueDisplayed;

      _Animations._SoftCurrencyGainValueAnimation.OnProgress        += UpdateSoftCurrencyGainValue;
      _Animations._SoftCurrencyGainValueAnimation.OnAnimStop        += OnSoftCurrencyValueDisplayed;
      
      _Animations._ResourcesGainValueAnimation.OnProgress           += UpdateResourcesGainValue;
      _Animations._ResourcesGainValueAnimation.OnAnimStop           += OnResoucesValueDisplayed;
      
      _Animations._VictoryPointsGainValueAnimation.OnProgress       += UpdateVictoryPointsGainValue;
      _Animations._VictoryPointsGainValueAnimation.OnAnimStop       += OnVictoryPointsValueDisplayed;

      // The restart button is hidden whenever a multiplayer combat scene controller exists.
      if (MultiplayerCombatSceneController.Get() != null)
        _RestartButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs after Awake, so the button and label fields are already resolved when listeners are
    /// added and labels reset to zero.
    /// </summary>
    protected void Start()
    {
      _RestartButton.onClick.AddListener(OnRestartButtonClicked);
      _NextButton.onClick.AddListener(OnNextButtonClicked);
      _DoubleRewardButton.onClick.AddListener(OnDoubleRewardButtonClicked);
      _FastForwardButton.onClick.AddListener(OnFastForwardButtonClicked);

      _MissionDurationLabel.text          = "0";
      _DeployedInjuredSoldiersLabel.text  = "0/0";
      _SoftCurrencyGainLabel.text         = "0";
      _ResourcesGainLabel.text            = "0";
    }

    private void RestartMission()
    {
      // Subscribes to the fade delegates created by StartFade, so the map reloads once the screen
      // has faded out.
      FadeScreen.StartFade();
      FadeScreen.CurrentFadeDelegates.OnFadeOut += App.Get().ReloadCurrentMap;
    }

    private void LeaveMission()
    {
      MissionController.Get().LeaveMission();
    }

    private void DoubleReward()
    {
      MessageBoxScreen.ShowMessage("Double reward is not implemented!", MessageBoxScreen.MessageIconType.Warning);
    }

    /// <summary>
    /// Guarded by _FastForward, so enabling twice does not stack. For example, with a multiplier of
    /// 10, an Animator speed of 1 becomes 10 and then returns to 1 when fast-forward is disabled.
    /// </summary>
    private void SetFastForward(bool enableFastForward)
    {
      if (_FastForward != enableFastForward)
      {
        float speedMultiplier = !enableFastForward ? 1.0f / _FastForwardSpeedMultiplier : _FastForwardSpeedMultiplier;

        _AnimatorConfig._Animator.speed *= speedMultiplier;

        _Animations._MissionDurationValueAnimation.Speed *= speedMultiplier;
        _Animations._DeployedInjuredSoldiersValueAnimation.Speed *= speedMultiplier;
        _Animations._SoftCurrencyGainValueAnimation.Speed *= speedMultiplier;
        _Animations._ResourcesGainValueAnimation.Speed *= speedMultiplier;
        _Animations._VictoryPointsGainValueAnimation.Speed *= speedMultiplier;

        _FastForward = enableFastForward;
      }
    }

    /// <summary>
    /// The progress value is seconds counted from 0 up to the mission duration, formatted with
    /// TimeUtils.FormatStaticTime.
    /// </summary>
    private void UpdateMissionDurationValue(float value)
    {
      _MissionDurationLabel.text = TimeUtils.FormatStaticTime(value);
    }

    private void OnMissionDurationValueDisplayed(AnimationBase finishedAnimation)
    {
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._MissionDurationDisplayedBoolNameHash, true);
    }

    /// <summary>
    /// The injured number is scaled by how far the deployed count has progressed. For example, with
    /// 10 deployed and 4 injured, a progress value of 5 gives a ratio of 0.5, 2 injured and the
    /// text "5/2". Mathf.Max(1, ...) prevents a division by zero when no soldiers were deployed.
    /// </summary>
    private void UpdateDeployedInjuredSoldiersValue(float deployedSoldiersCount)
    {
      float releaseRatio = deployedSoldiersCount / Mathf.Max(1, _ResultData._DeployedAllySoldiersCount);
      // Assumption here, that ratio between deployed/injured soldiers is unchanged at every state of battle.
      float injuredSoldiersCount = releaseRatio * _ResultData._InjuredAllySoldiersCount;

      _DeployedInjuredSoldiersLabel.text = _Strings._DeployedInjuredSoliders.Format_(Mathf.RoundToInt(deployedSoldiersCount), Mathf.RoundToInt(injuredSoldiersCount));
    }

    private void OnDeployedUnjuredSoldiersValueDisplayed(AnimationBase finishedAnimation)
    {
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolNameHash, true);
    }

    /// <summary>
    /// The progress value is rounded to the nearest whole coin before display.
    /// </summary>
    private void UpdateSoftCurrencyGainValue(float value)
    {
      _SoftCurrencyGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnSoftCurrencyValueDisplayed(AnimationBase finishedAnimation)
    {
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._SoftCurrencyGainDisplayedBoolNameHash, true);
    }

    private void UpdateResourcesGainValue(float value)
    {
      _ResourcesGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnResoucesValueDisplayed(AnimationBase finishedAnimation)
    {
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._ResourcesGainDisplayedBoolNameHash, true);
    }

    private void UpdateVictoryPointsGainValue(float value)
    {
      _VictoryPointsGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnVictoryPointsValueDisplayed(AnimationBase finishedAnimation)
    {
    }

    private void OnRestartButtonClicked()
    {
      RestartMission();
    }

    private void OnNextButtonClicked()
    {
      LeaveMission();
    }

    private void OnDoubleRewardButtonClicked()
    {
      DoubleReward();
    }

    /// <summary>
    /// Scales the Animator and all counters first, then sets the fast_forward parameter.
    /// Animator_DisableFastForward undoes the speed change.
    /// </summary>
    private void OnFastForwardButtonClicked()
    {
      SetFastForward(true);
      _AnimatorConfig._Animator.SetBool(_AnimatorConfig._FastForwardTriggerNameHash, true);
    }
  }
}
