/*
 * Helpers for the soldier data handlers: building a list of them in GameData order, and reordering
 * a list so that soldiers whose building is built come first.
 */
using System.Collections.Generic;
using UnityEngine;
using Our.TableEditor;

namespace Our
{
	public static class SoldierDataHandlerHelper
	{
		const string TAG = "SoldierDataHandlerHelper: ";

		/// <summary>
		/// Works in place: at each unbuilt slot, the next built handler is moved into it, so both
		/// groups keep their order. Example: [U1,B1,U2,B2] becomes [B1,U1,U2,B2], then
		/// [B1,B2,U1,U2]. Returns true if anything moved.
		/// </summary>
		public static bool SortByUnlockedStatus( List<SoldierDataHandlerBase> soldierDataHandlerList )
		{
			bool wereDataHandlersSwapped = false;
			for ( int i = 0; i < soldierDataHandlerList.Count - 1; ++i )
			{
				if ( ! soldierDataHandlerList[i].BuildingDataHandler.IsBuildingBuilt )
				{
					int firstBuiltIndex = soldierDataHandlerList.FindIndex( i + 1, x => x.BuildingDataHandler.IsBuildingBuilt );
					if ( firstBuiltIndex.IsValidIndex() )
					{
						wereDataHandlersSwapped = true;
						SoldierDataHandlerBase dataHandper = soldierDataHandlerList[ firstBuiltIndex ];
						soldierDataHandlerList.RemoveAt( firstBuiltIndex );
						soldierDataHandlerList.Insert( i, dataHandper );
					}
				}
			}

			return wereDataHandlersSwapped;
		}

		public static List<SoldierDataHandlerBase> CreateSoldierDataHandlerList()
		{
			List<SoldierDataHandlerBase> soldierDataHandlerList = new List<SoldierDataHandlerBase>();
			GameData gameData = GameData.Get();
			for ( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
				soldierDataHandlerList.Add( gameData.GetSoldierDataHandler( i ) );

			return soldierDataHandlerList;
		}
	}
}
