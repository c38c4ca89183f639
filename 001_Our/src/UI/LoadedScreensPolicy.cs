/*
 * Keeps screens in order of most recent activation. A short delay after an activation or
 * destruction, it hands the oldest hidden screen to _DestroyScreen whenever more than
 * _MaxOpenedScreens are tracked. Updates are combined through ActionScheduler, so at most one is
 * waiting at a time. Deinitialize cancels a waiting update. Initialize and OnScreenSpawned do
 * nothing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace Our.UI
{
  [Serializable]
  public class LoadedScreensPolicy
  {
    #region Public members.

    /// <summary>
    /// Receives the screen chosen for destruction. If no handler is set, nothing is destroyed, but
    /// the update is still scheduled again.
    /// </summary>
    public Action<ScreenBase> _DestroyScreen;

    public void Initialize()
    {
    }

    public void Deinitialize()
    {
      UnscheduleUpdateLoadedScreens();
    }

    public void OnScreenSpawned(ScreenBase screen)
    {
    }

    public void OnScreenActivated(ScreenBase screen)
    {
      // Most recently activated screen goes first, so list order is recency; reactivating moves the
      // screen to the front.
      _Screens.Remove(screen);
      _Screens.Insert(0, screen);
      ScheduleUpdateLoadedScreens();
    }

    public void OnScreenDestroyed(ScreenBase screen)
    {
      _Screens.Remove(screen);
      ScheduleUpdateLoadedScreens();
    }

    #endregion //Public members.


    #region Variables.

    private const          string            TAG = "LoadedScreensPolicy: ";
    [SerializeField] [Tooltip("Delay (seconds) after screen event (loaded, opened, closed, etc.) before update of loaded screens is done.")]
    private       float             _DelayToUpdateLoadedScreens = 0.1f;
    [SerializeField]
    private                 int               _MaxOpenedScreens  = 5;
    private                 List<ScreenBase>  _Screens           = new List<ScreenBase>();

    #endregion // Variables.


    #region Private members.

    private void ScheduleUpdateLoadedScreens()
    {
      var scheduler = ActionScheduler.Get();
      // The ContainsAction check ensures that several screen events inside one delay lead to a
      // single update.
      if (!scheduler.ContainsAction(UpdateLoadedScreens))
      {
        scheduler.ScheduleAction(UpdateLoadedScreens, _DelayToUpdateLoadedScreens);
      }
    }

    private void UnscheduleUpdateLoadedScreens()
    {
      var scheduler = ActionScheduler.Get();
      if (scheduler != null)
      {
        scheduler.RemoveAction(UpdateLoadedScreens);
      }
    }

    private void UpdateLoadedScreens()
    {
      // Example: with a maximum of 5 and 7 tracked screens, where screens 0 to 4 are visible and 5
      // and 6 are hidden, screen 6 is chosen. Another pass is scheduled to deal with the remaining
      // excess.
      if (_Screens.Count > _MaxOpenedScreens)
      {
        // Get the hidden screen activated longest ago (the last one in the list).
        ScreenBase screenToDestroy = null;
        for (int i = 0; i < _Screens.Count;)
        {
          var screen = _Screens[i];
          if (screen == null)
          {
            // Null entries are pruned during the scan without advancing i. The count is checked
            // again afterwards, because pruning alone can bring the list within the limit.
            _Screens.RemoveAt(i);
          }
          else
          {
            bool isScreenVisible = screen.IsVisible;

            if (!isScreenVisible)
            {
              screenToDestroy = screen;
            }

            ++i;
          }
        }

        if (screenToDestroy != null && _Screens.Count > _MaxOpenedScreens)
        {
          // The next pass is scheduled before destroying. Because of the ContainsAction check, any
          // further scheduling triggered during destruction does not add a second update.
          ScheduleUpdateLoadedScreens();
          if (_DestroyScreen != null)
          {
            _DestroyScreen(screenToDestroy);
          }
        }
      }
    }

    #endregion // Private members.
  }
}
