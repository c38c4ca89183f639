/*
 * Builds and caches, on first access, an array of the three cover handlers taken from GameData;
 * later calls return that same cached array.
 */
using UnityEngine;

namespace Our
{
	public static class CoverDataHandlerHelper
	{
		private const string TAG = "CoverDataHandlerHelper: ";
		
		
#region handler list

		private static CoverDataHandlerBase[] _CoverDataHandlerList;
		
		public static CoverDataHandlerBase[] CoverDataHandlerList
		{
			get
			{
				// GameData is only read on the first call, so later handler changes are not picked
				// up.
				if ( null == _CoverDataHandlerList )
				{
					GameData gameData = GameData.Get();
					
					_CoverDataHandlerList = new CoverDataHandlerBase[]
						{
							gameData.Cover1x1DataHandler,
							gameData.Cover1x2DataHandler,
							gameData.Cover1x3DataHandler
						};
				}
				
				return _CoverDataHandlerList;
			}
		}		
#endregion
	}
}
