/*
 * Provides the content lock base class with the skill tree lock data of the soldier building
 * screen that owns this element. The data handler is taken from the parent screen in Start, once
 * the base class has started.
 */
using UnityEngine;

namespace Our.UI
{
    public class SoldierContentLockGui : ContentLockGuiBase
    {
        private const string TAG = "SoldierContentLockGui: ";

        private ContentLockDataHandler _ContentLockDataHandler;
        protected override ContentLockDataHandler ContentLockDataHandler { get { return _ContentLockDataHandler; } }
        
        protected void Start()
        {
            base.Start();
            // The parent screen must carry a SoldierBuildingScreenBase; the next line reads its
            // soldier data directly.
            SoldierBuildingScreenBase parentScreen = ParentScreen.GetComponent<SoldierBuildingScreenBase>();
            _ContentLockDataHandler = parentScreen.SoldierData.SoldierBuildingDataHandler.SkillTreeLockDataHandler;
        }
    }
}
