/*
 * Drives one mission entry on a headquarters building screen. It shows the mission name and
 * recommended level, and passes the mission's state to two Animators through serialized controller
 * objects. Awake looks up the text and animator components from their configured IDs before the
 * base Awake runs, then binds each controller to its Animator. RebuildGUI reads the bound
 * MissionConfiguration and pushes the name, locked, opened, star and level-difference values.
 * While the screen is visible it listens for mission unlocked/opened events and reacts only to
 * those for its own mission.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Our.UI
{
	public class BuildingScreenHeadquartersMissionGui : GuiDataComponentBase
	{
		const String TAG = "BuildingScreenHeadquartersMissionGui: ";

		// --- Classes ---
		[Serializable] class BadgeAnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty	_Selected			= new GUIAnimatorBoolProperty( "selected" );
			public GUIAnimatorBoolProperty	_Locked				= new GUIAnimatorBoolProperty( "locked" );
			public GUIAnimatorBoolProperty	_Opened				= new GUIAnimatorBoolProperty( "opened" );
			public GUIAnimatorIntProperty	_StarCount			= new GUIAnimatorIntProperty( "star_count" );

			/// <summary>
			/// Adds each of the four fields declared above to the base controller, so a new
			/// property field belongs in this list too.
			/// </summary>
			protected override void RegisterProperties()
			{
				AddProperty(_Selected);
				AddProperty(_Locked);
				AddProperty(_Opened);
				AddProperty(_StarCount);
			}
		}

		[Serializable] class RecommendedPlayerLevelAnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty	_IsLevelSet			= new GUIAnimatorBoolProperty( "is_level_set" );
			/// <summary>
			/// Receives the player level minus the recommended level, so a player at 12 on a
			/// mission recommending 10 gives 2, and a negative value means the player is below the
			/// recommendation.
			/// </summary>
			public GUIAnimatorIntProperty 	_LevelDifference 	= new GUIAnimatorIntProperty("level_difference");

			protected override void RegisterProperties()
			{
				AddProperty( _IsLevelSet );
				AddProperty( _LevelDifference );
			}
		}

		// --- Variables ---
		// Components
		Text _MissionNameLabel;
		Animator _BadgeAnimator;
		Text _RecommendedPlayerLevelText;
		Animator _RecommendedPlayerLevelAnimator;

		/// <summary>
		/// An empty ID skips the lookup in UpdateComponentsWithID and leaves the matching component
		/// field null, which the null checks further down then skip.
		/// </summary>
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		protected String _MissionNameLabelComponentID = "mission_name_label";
		[SerializeField] [RequiredComponentID(typeof(Animator), true)]	[FormerlySerializedAs("_AnimatorComponentID")] protected String _BadgeAnimatorComponentID = "animator";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		protected String _RecommendedPlayerLevelTextComponentID = String.Empty;
		[SerializeField] [RequiredComponentID(typeof(Animator), true)]	protected String _RecommendedPlayerLevelAnimatorComponentID = String.Empty;


		[SerializeField] [FormerlySerializedAs("_AnimatorController")]			BadgeAnimatorController				_BadgeAnimatorController = new BadgeAnimatorController();
		[SerializeField]														RecommendedPlayerLevelAnimatorController _RecommendedPlayerLevelAnimatorController = new RecommendedPlayerLevelAnimatorController();
		

		/// <summary>
		/// Text for the name label when no MissionConfiguration is bound, converted with an
		/// explicit String cast in RebuildGUI.
		/// </summary>
		[SerializeField] LocalisedString _EmptyMissionName = new LocalisedString();
		
		// --- Methods ---
		/// <summary>
		/// Call this method before <c>IGuiElement.RebuildGUI()</c> is called!
		/// </summary>
		private void UpdateComponentsWithID()
		{
			// Each lookup runs only when its ID is set, so components with empty IDs stay
			// unresolved.
			if ( !_MissionNameLabelComponentID.IsEmptyOrNull() )
			{
				_MissionNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>( _MissionNameLabelComponentID );
			}

			if ( !_BadgeAnimatorComponentID.IsEmptyOrNull() )
			{
				_BadgeAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _BadgeAnimatorComponentID );
			}

			if ( !_RecommendedPlayerLevelTextComponentID.IsEmptyOrNull() )
			{
				_RecommendedPlayerLevelText = NewComponentsWithID.GetRegisteredComponent<Text>( _RecommendedPlayerLevelTextComponentID );
			}

			if ( !_RecommendedPlayerLevelAnimatorComponentID.IsEmptyOrNull() )
			{
				_RecommendedPlayerLevelAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _RecommendedPlayerLevelAnimatorComponentID );
			}
		}

		// --- Properties ---
		public MissionConfiguration MissionConfiguration	{ get { return Data as MissionConfiguration; } }

		public void SetSelected( bool selected )
		{
			// Checks the Animator rather than the controller, because Awake initializes the
			// controller only when the Animator was found.
			if ( _BadgeAnimator != null )
			{
				_BadgeAnimatorController._Selected.SetValue( selected );
			}
		}

		#region Unity events

		protected void Awake()
		{
			// Runs before base.Awake so the component fields are already filled when the base
			// class starts, as the note on UpdateComponentsWithID requires.
			UpdateComponentsWithID();

			base.Awake();

			if ( _BadgeAnimator != null )
			{
				_BadgeAnimatorController.Initialize( _BadgeAnimator );
			}

			if ( _RecommendedPlayerLevelAnimator != null )
			{
				_RecommendedPlayerLevelAnimatorController.Initialize( _RecommendedPlayerLevelAnimator );
			}
		}

		#endregion

		#region Screen Events

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			// Subscribes here and unsubscribes when the screen becomes invisible, so events reach
			// the entry only while it is shown.
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened += OnMissionUnlockedOpened;
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened -= OnMissionUnlockedOpened;
		}
		#endregion
		#region Controller
		protected override void RebuildGUI()
		{
			if ( MissionConfiguration != null )
			{
				if ( !_MissionNameLabelComponentID.IsEmptyOrNull() )
				{
					_MissionNameLabel.text = MissionConfiguration.MissionName;
				}

				// Outside play mode only the name label is updated, and no animator values or
				// level text are set.
				if ( Application.isPlaying )
				{
					int recommendedPlayerLevel = MissionConfiguration.RecommendedPlayerLevel;

					if ( _RecommendedPlayerLevelText != null )
					{
						 _RecommendedPlayerLevelText.text = recommendedPlayerLevel.ToString();
					}

					if ( _BadgeAnimator != null )
					{
						_BadgeAnimatorController._Selected.UseLastValue();
						_BadgeAnimatorController._Locked.SetValue( MissionConfiguration.IsLocked );
						_BadgeAnimatorController._Opened.SetValue( MissionConfiguration.IsOpened() );
						_BadgeAnimatorController._StarCount.SetValue( MissionConfiguration.GetPlayerStarResult() );
					}
					
					if ( _RecommendedPlayerLevelAnimator != null )
					{
						// recommended player level
						int playerLevel				= GameData.Get().PlayerDataHandler.Level;
						int levelDifference			= playerLevel - recommendedPlayerLevel;

						// A recommended level of 0 or below counts as unset. The difference is
						// still sent, so a player at 5 with recommendation 0 gives 5.
						_RecommendedPlayerLevelAnimatorController._IsLevelSet.SetValue(recommendedPlayerLevel >= 1);
						_RecommendedPlayerLevelAnimatorController._LevelDifference.SetValue(levelDifference);
					}
				}
			}
			else if ( !_MissionNameLabelComponentID.IsEmptyOrNull() )
			{
				_MissionNameLabel.text = (String)_EmptyMissionName;
			}
		}

		private void OnMissionUnlockedOpened( MissionConfiguration mission )
		{
			// Events for other missions are ignored, so only the entry showing the unlocked/opened
			// mission calls DataChanged.
			if ( mission == MissionConfiguration )
			{
				DataChanged();
			}
		}

		#endregion
	}
}
