/*
 * Serializable record for one achievement tier: its internal ID, its Game Center and Google Play
 * IDs, the count that qualifies it, and its hard-currency reward.
 */
using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class AchievementData
    {
        public string QuanolixServerID;
        public string GameCenterID;
        public string GooglePlayID;
        public int QualificationCount;
        public int HardCurrencyReward;
        
    }
}
