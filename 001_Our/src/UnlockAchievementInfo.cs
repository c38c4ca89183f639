/*
 * Serializable achievement ID with a qualifying count and a hard-currency reward that defaults to
 * 50. Its Reward method does nothing.
 */
using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class UnlockAchievementInfo
    {
        public string _AchievementID;
        public int QualificationCount;
        public int _HardCurrencyReward = 50;
        public void Reward()
        {
        }
    }
}
