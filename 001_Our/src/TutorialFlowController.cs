using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A tutorial: once its start condition holds, it runs its steps (the TutorialActionBase
	/// components of its children, in hierarchy order) one after another, each step's object being
	/// active only during its turn. A failed step ends the tutorial as a finished one. While any
	/// tutorial runs, TutorialRunning is true.
	/// </summary>
	public abstract class TutorialFlowController : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "TutorialFlowController: ";

		#endregion // Constants -> Private

		#region Static Fields -> Public

		public static event Action<bool> _OnTutorialRunningStateChanged;

		#endregion // Static Fields -> Public

		#region Static Fields -> Private

		private static int _RunningTutorialsCount = 0;

		#endregion // Static Fields -> Private

		#region Fields -> Private

		private List<TutorialActionBase> _Steps = new List<TutorialActionBase>();

		/// <summary>
		/// Index of the running step; -1 while the tutorial does not run.
		/// </summary>
		private int _CurrentStep = IntExtensions._InvalidIndex;

		private bool _Finished;

		#endregion // Fields -> Private

		#region Properties -> Public

		public static bool TutorialRunning
		{
			get { return _RunningTutorialsCount > 0; }
		}

		public bool IsRunning
		{
			get { return _CurrentStep >= 0; }
		}

		#endregion // Properties -> Public

		#region Methods -> Protected

		/// <summary>
		/// Checked every frame until the tutorial starts; a finished tutorial does not start again.
		/// </summary>
		protected virtual bool CheckStartCondition()
		{
			return true;
		}

		/// <summary>
		/// Stops the steps and ends the tutorial; OnTutorialFinished then records it.
		/// </summary>
		protected virtual void FinishTutorial()
		{
			_Finished = true;
			StopRunning();
			OnTutorialFinished();
		}

		protected virtual void OnTutorialFinished()
		{
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
			GetComponentsInChildren<TutorialActionBase>(true, _Steps);
			_Steps.ForEach(step => step.gameObject.SetActive(false));
		}

		protected void Update()
		{
			if (!IsRunning) {
				if (!_Finished && CheckStartCondition()) {
					StartTutorial();
				}
				return;
			}

			ActionState state = _Steps[_CurrentStep].State;

			if (state == ActionState.Failed) {
				FinishTutorial();
			}
			else if (state == ActionState.Succeeded) {
				_Steps[_CurrentStep].gameObject.SetActive(false);

				if (_CurrentStep + 1 < _Steps.Count) {
					RunStep(_CurrentStep + 1);
				}
				else {
					FinishTutorial();
				}
			}
		}

		protected virtual void OnDisable()
		{
			StopRunning();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void StartTutorial()
		{
			Debug.Log(TAG + "Starting tutorial " + name);

			SetRunningState(true);

			if (_Steps.Count > 0) {
				RunStep(0);
			}
			else {
				FinishTutorial();
			}
		}

		private void RunStep(int step)
		{
			_CurrentStep = step;
			_Steps[step].gameObject.SetActive(true);
		}

		private void StopRunning()
		{
			if (!IsRunning) {
				return;
			}

			if (_Steps[_CurrentStep] != null) {
				_Steps[_CurrentStep].gameObject.SetActive(false);
			}

			_CurrentStep = IntExtensions._InvalidIndex;
			SetRunningState(false);
		}

		private static void SetRunningState(bool running)
		{
			bool wasRunning = TutorialRunning;
			_RunningTutorialsCount += running ? 1 : -1;

			if (wasRunning != TutorialRunning && _OnTutorialRunningStateChanged != null) {
				_OnTutorialRunningStateChanged(TutorialRunning);
			}
		}

		#endregion // Methods -> Private
	}
}
