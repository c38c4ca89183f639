/*
 * Counts pending operations and keeps a waiting screen open while at least one is pending. Each
 * WaitingOperationScreenBlock adds one to the count when activated and removes one when
 * deactivated. After every change the screen opens or closes depending on whether the count is
 * above zero. The first instance to run Awake becomes the one Get returns, and blocks call Get, so
 * they must not change state before that Awake.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Our.UI
{
	public class WaitingOperationScreenBlock : OperationWaitingScreen.WaitingOperationScreenBlock { }

	public class OperationWaitingScreen : BaseUnityUIScreen
	{
		private const string TAG = "OperationWaitingScreen: ";
		
		private static OperationWaitingScreen _Instance;
		public OperationWaitingScreen() : base() { _WaitingOperations = 0; }

		static OperationWaitingScreen()
		{
			_Instance = null;
		}
	
		public static OperationWaitingScreen Get()
		{
			return _Instance;
		}

		/// <summary>
		/// A duplicate instance logs and returns before base.Awake, so it never runs the base
		/// setup.
		/// </summary>
		protected override void Awake()
		{
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		private int _WaitingOperations;
	

		public class WaitingOperationScreenBlock
		{
			private const string TAG = "WaitingOperationScreenBlock: ";
			
			public WaitingOperationScreenBlock()
			{
				
			}

			/// <summary>
			/// Runs on garbage collection. A block dropped while still active has added to the
			/// count without removing from it, which this log reports.
			/// </summary>
			~WaitingOperationScreenBlock()
			{
				if(IsActive)
				{
					Debug.LogError(TAG + "destroyed while active!");
				}
			}
			
			public bool IsActive { get; private set; }
			
			public void Activate()
			{
				SetActive(true);
			}
			
			public void Deactivate()
			{
				SetActive(false);
			}
			
			public void SetActive(bool value)
			{
				// Repeated Activate or Deactivate calls are ignored, so each block contributes at
				// most one to the count.
				if(value != IsActive)
				{
					IsActive = value;
					
					if(IsActive)
					{
						OperationWaitingScreen.Get().IncrementWaitingOperations();
					}
					else
					{
						OperationWaitingScreen.Get().DecrementWaitingOperations();
					}
				}
			}
		}

		private void IncrementWaitingOperations()
		{
			_WaitingOperations++;
			SetScreenOpened(_WaitingOperations > 0);
		}
		
		private void DecrementWaitingOperations()
		{
			if(_WaitingOperations <= 0)
			{
				Debug.LogError(TAG + "Number of waiting operations decreasing under zero!");
			}
		
			_WaitingOperations--;
			SetScreenOpened(_WaitingOperations > 0);
		}
	}
}
