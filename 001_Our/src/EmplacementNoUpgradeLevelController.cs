/*
 * Sets obstacle and trap emplacement levels from the player's level. Levels are computed in Awake,
 * again whenever the player's level changes, and again when the base switches into BaseDefense
 * mode. OnDestroy removes both subscriptions, first checking that MilitaryBaseController still
 * exists. Each emplacement gets the count of leading level entries whose required player level has
 * been reached.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Pairs a current count with a maximum; the one-argument constructor starts the count at 0.
    /// </summary>
    public struct EmplacementUsageCount
    {
        public int _CurrentCount;
        public int _MaxCount;

        public EmplacementUsageCount(int maxCount)
        {
            _CurrentCount = 0;
            _MaxCount = maxCount;
        }

        public EmplacementUsageCount(int maxCount, int currentCount)
        {
            _CurrentCount = currentCount;
            _MaxCount = maxCount;
        }
    }

    public class EmplacementNoUpgradeLevelController : MonoBehaviour
    {
        private const string TAG = "EmplacementNoUpgradeLevelController: ";

        private void Awake()
        {
            GameData gameData = GameData.Get();
            PlayerDataHandler playerData = gameData.PlayerDataHandler;
            playerData._OnLevelChanged += OnPlayerLevelChanged;

            MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;

            CalcEmplacementLevelsForAll();
        }

        private void OnDestroy()
        {
            GameData gameData = GameData.Get();
            PlayerDataHandler playerData = gameData.PlayerDataHandler;
            playerData._OnLevelChanged -= OnPlayerLevelChanged;

            if (MilitaryBaseController.Get() != null)
            {
                MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;
            }
        }

        private void CalcEmplacementLevelsForAll()
        {
            var gameData     = GameData.Get();
            var playerLevel  = gameData.PlayerDataHandler.Level;

            CalcObstacleLevel(gameData, playerLevel);
            CalcTrapLevel(gameData, playerLevel);
        }

        /// <summary>
        /// Counts consecutive level entries from the start whose requirement is met and stops at
        /// the first unmet one, so it assumes requirements are in ascending order. With
        /// requirements 1, 3, 6 and player level 4, the count reaches 2 and the loop breaks at 6.
        /// An empty list, or an unmet first entry, gives 0.
        /// </summary>
        public void CalcObstacleLevel(GameData gameData, int playerLevel)
        {
            var obstacleHandlers = gameData.GetAllDataHandlersOfType<ObstacleDataHandler>();
            foreach (var obstacleData in obstacleHandlers)
            {
                var obstacleLevelData   = obstacleData.Value.GetObstacleLevelData();
                var maxLevelIndex       = 0;

                for (var i = 0; i < obstacleLevelData.Count; i++)
                {
                    var currLevel       = obstacleLevelData[i];
                    var levelReq        = currLevel._RequiredPlayerLevel;

                    if (levelReq <= playerLevel)
                    {
                        // Stores i + 1, so after the loop the value is the number of met entries
                        // rather than the index of the last one.
                        maxLevelIndex   = i + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                obstacleData.Value.IncreaseEmplacementLevel(maxLevelIndex);
            }
        }

        /// <summary>
        /// Same counting as CalcObstacleLevel, applied to each TrapMudDataHandler's trap level
        /// data.
        /// </summary>
        public void CalcTrapLevel(GameData gameData, int playerLevel)
        {
            var trapHandlers        = gameData.GetAllDataHandlersOfType<TrapMudDataHandler>();
            foreach (var trapData in trapHandlers)
            {
                var trapLevelData   = trapData.Value.GetTrapLevelData();
                var maxLevelIndex   = 0;

                for (var i = 0; i < trapLevelData.Count; i++)
                {
                    var currLevel   = trapLevelData[i];
                    var levelReq    = currLevel._RequiredPlayerLevel;

                    if (levelReq <= playerLevel)
                    {
                        maxLevelIndex   = i + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                trapData.Value.IncreaseEmplacementLevel(maxLevelIndex);
            }
        }

        private void OnPlayerLevelChanged(int newLevel, int oldLevel)
        {
            CalcEmplacementLevelsForAll();
        }

        /// <summary>
        /// Only entering BaseDefense triggers a recalculation; other modes are ignored.
        /// </summary>
        private void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
        {
            if (newMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense)
            {
                CalcEmplacementLevelsForAll();
            }
        }
    }
}
