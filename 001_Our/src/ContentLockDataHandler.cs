/*
 * Tracks whether one piece of content is unlocked by comparing a required level with a building's
 * level and saving the flag as an int (nonzero means unlocked). Initialize must run first: it
 * loads the flag and hooks the building's level-change event, which raises _OnCanBeUnlocked.
 */
using UnityEngine;

namespace Our
{
	public class ContentLockDataHandler
	{
		private const string TAG = "ContentLockDataHandler: ";
		
		public System.Action _OnCanBeUnlocked;

		public bool IsUnlocked { get; private set; }
		public int UnlockLevel { get; private set; }

		private BuildingDataHandlerBase _BuildingDataHandler;
		private string _StateSaveKey;

		public void Initialize( ContentLockData contentLockData, BuildingDataHandlerBase buildingDataHandler, int unlockLevel, string stateSaveKey )
		{
			_BuildingDataHandler = buildingDataHandler;
			UnlockLevel = unlockLevel;

			_StateSaveKey = stateSaveKey;
			IsUnlocked = ( GameSaveController.Get().GetInt( _StateSaveKey, 0 ) == 0 ) ? false : true;

			// Removing before adding keeps a repeated Initialize from subscribing twice.
			_BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			_BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
		}

		public bool CanBeUnlocked()
		{
			return ( IsUnlocked == false ) && ( UnlockLevel <= _BuildingDataHandler.BuildingLevel ); 
		}

		public void Unlock()
		{
			if ( CanBeUnlocked() == true )
			{
				GameSaveController.Get().SetInt( _StateSaveKey, 1 );
				IsUnlocked = true;
			}
		}
		
		private void OnBuildingLevelChanged( string buildingName, 
		                              int newBuildingLevel, int oldBuildingLevel  )
		{
			// Fires on every level change while the lock can still be opened, not only when the
			// level first reaches UnlockLevel.
			if ( ( IsUnlocked == false ) && CanBeUnlocked() == true )
			{
				if ( null != _OnCanBeUnlocked )
				{
					_OnCanBeUnlocked();
				}
			}
		}
	}
}
