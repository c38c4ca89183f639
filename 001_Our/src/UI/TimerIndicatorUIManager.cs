/*
 * Keeps a pool of TimerIndicatorUI instances that only grows, and attaches at most one playing
 * indicator to a given parent transform. PlayTimer reuses an inactive pooled instance or
 * instantiates the prefab, reparents it to fill the parent and starts it. StopTimer finds the
 * indicator playing under that parent and lets it finish. Disabling the manager stops every pooled
 * indicator at once.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

namespace Our.UI
{
	public class TimerIndicatorUIManager : MonoBehaviour
	{
		private const string TAG = "TimerIndicatorUIManager: ";
		
		#region MonoBehaviour
		protected void OnDisable()
		{
			for (int i = 0; i < _TimerIndicatorPool.Count; i++)
			{
				_TimerIndicatorPool[i].StopImmediately();
			}
		}
		
		#endregion MonoBehaviour
		
		
		#region API
		public void PlayTimer(Transform parent, IRemainingTime timer)
		{
			TimerIndicatorUI timerIndicator = _TimerIndicatorPool.Find((t) => {return IsPlayingFor(t, parent);});
			
			// If an indicator is already playing under this parent, the call does nothing, even
			// when a different timer is passed.
			if (timerIndicator == null)
			{
				timerIndicator = GetFreeTimerIndicatorInstance();
				// The false argument keeps the local layout values, and the anchors are then
				// stretched to fill the parent.
				timerIndicator.transform.SetParent(parent, false);
				timerIndicator.transform.GetRectTransform().SetAnchorsToFillParent();
				
				timerIndicator.StartTimer(timer);
			}
		}
		
		public void StopTimer(Transform parent)
		{
			TimerIndicatorUI timerIndicator = _TimerIndicatorPool.Find((t) => {return IsPlayingFor(t, parent);});
			
			if (timerIndicator != null)
			{
				timerIndicator.TimerFinished();
			}
		}
		
		#endregion API
		
		
		
		#region Private
		[FormerlySerializedAs("_SoldierTrainingTimerPrefab")]
		[SerializeField]
		private TimerIndicatorUI _TimerIndicatorPrefab = null;
		
		private List<TimerIndicatorUI> _TimerIndicatorPool = new List<TimerIndicatorUI>();
		
		private bool IsPlayingFor(TimerIndicatorUI timer, Transform parent)
		{
			return timer.transform.parent == parent && timer.IsPlaying;
		}
		
		private TimerIndicatorUI GetFreeTimerIndicatorInstance()
		{
			TimerIndicatorUI timerIndicatorUI = null;
			
			// An instance is free only when its GameObject is inactive; one still playing its
			// finished animation is active but no longer playing, so it is neither reused nor
			// found by IsPlayingFor.
			timerIndicatorUI = _TimerIndicatorPool.Find((t) => { return !t.gameObject.activeSelf; });
			
			if (timerIndicatorUI == null)
			{
				GameObject instantiatedGameObject = Instantiate(_TimerIndicatorPrefab.gameObject);
				timerIndicatorUI = instantiatedGameObject.GetOrAddComponent<TimerIndicatorUI>();
				
				_TimerIndicatorPool.Add(timerIndicatorUI);
			}
			
			return timerIndicatorUI;
		}
		#endregion // Private
	}
}
