using System;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// One commander ability of the arsenal. Its level is the highest ability level whose required
	/// arsenal building level is reached, so the ability levels up with the arsenal; it is
	/// available from its first level. It adds its levels' experience to the commander.
	/// </summary>
	[Serializable]
	public class CommanderAbilityDataHandler : IExperienceSource
	{
		private const string TAG = "CommanderAbilityDataHandler: ";

		#region Data
		// Key of the ability data this handler plays (CommanderAbilityDataBase.GameDataID).
		[SerializeField] private string _CommanderAbilityGameDataID = string.Empty;

		[SerializeField] private string _AbilityNameLocKey = string.Empty;

		[SerializeField] private Sprite _AbilityIcon;

		[SerializeField] private SpriteReference _StandardIcon;

		private CommanderAbilityDataBase _AbilityData;
		#endregion

		#region Events
		public Action _OnAbilityStartedUpgrade;
		// ( new level, old level )
		public Action<int, int> _OnAbilityLevelChanged;
		#endregion

		#region Accessors
		public string CommanderAbilityGameDataID { get { return _CommanderAbilityGameDataID; } }

		public string AbilityName { get { return Localisation.Get().GetString( _AbilityNameLocKey ); } }

		public Sprite AbilityIcon { get { return _AbilityIcon; } }

		public SpriteReference StandardIcon { get { return _StandardIcon; } }

		public int CurrentLevel { get; private set; }

		public bool IsAvailable { get { return CurrentLevel >= 1; } }

		/// <summary>
		/// Null while the ability is not available.
		/// </summary>
		public CommanderAbilityDataBase.AbilityPropertiesBase CurrentAbilityProperties
		{
			get { return IsAvailable ? _AbilityData.GetLevelData( CurrentLevel ).AbilityProperties : null; }
		}
		#endregion

		#region IExperienceSource
		OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged { get; set; }

		int IExperienceSource.CalcCurrentExperience()
		{
			int experience = 0;
			for( int level = 1; level <= CurrentLevel; ++level )
			{
				experience += _AbilityData.GetLevelData( level )._ProvidedExperience;
			}

			return experience;
		}
		#endregion

		#region Methods
		public void Initialize( CommanderAbilityDataBase abilityData )
		{
			_AbilityData = abilityData;

			ArsenalBuildingDataHandler arsenal = GameData.Get().ArsenalBuildingDataHandler;
			arsenal._OnBuildingUpgrading -= OnArsenalBuildingUpgrading;
			arsenal._OnBuildingUpgrading += OnArsenalBuildingUpgrading;

			CurrentLevel = CalcLevelForArsenalLevel( arsenal.BuildingLevel );
		}

		public CommanderAbilityDataBase.AbilityLevelDataBase GetFirstLevelAbilityData()
		{
			return _AbilityData.GetLevelData( 1 );
		}

		public CommanderAbilityDataBase.AbilityLevelDataBase GetLastLevelAbilityData()
		{
			return _AbilityData.GetLevelData( _AbilityData.LevelCount );
		}

		/// <summary>
		/// The running arsenal upgrade will raise this ability's level.
		/// </summary>
		public bool IsUpgrading()
		{
			ArsenalBuildingDataHandler arsenal = GameData.Get().ArsenalBuildingDataHandler;
			return arsenal.IsUpgrading && CalcLevelForArsenalLevel( arsenal.BuildingLevel + 1 ) > CurrentLevel;
		}

		public void OnArsenalBuildingLevelChanged()
		{
			int oldLevel = CurrentLevel;
			CurrentLevel = CalcLevelForArsenalLevel( GameData.Get().ArsenalBuildingDataHandler.BuildingLevel );

			if( CurrentLevel != oldLevel )
			{
				this.ExperienceSourceChanged();

				if( _OnAbilityLevelChanged != null )
				{
					_OnAbilityLevelChanged( CurrentLevel, oldLevel );
				}
			}
		}

		private void OnArsenalBuildingUpgrading( float remainingSeconds )
		{
			if( IsUpgrading() && _OnAbilityStartedUpgrade != null )
			{
				_OnAbilityStartedUpgrade();
			}
		}

		private int CalcLevelForArsenalLevel( int arsenalLevel )
		{
			int level = 0;
			while( level < _AbilityData.LevelCount && _AbilityData.GetLevelData( level + 1 )._RequiredArsenalBuildingLevel <= arsenalLevel )
			{
				++level;
			}

			return level;
		}
		#endregion
	}
}
