/*
 * Runs a single purchase through Initialized, Started and Finished. StartPurchase works only from
 * Initialized and hands off to the subclass's OnStartPurchase. FinishPurchase, also reached
 * through CancelPurchase with false, marks the handler Finished and reports the result through the
 * callback.
 */
using UnityEngine;

namespace Our
{
	public abstract class GamePurchaseHandlerBase
	{
		private const string TAG = "GamePurchaseHandlerBase: ";

		public enum State
		{
			Initialized,
			Started,
			Finished
		}


		public State					CurrentState		{ get; private set; }
		public bool						Finished			{ get { return CurrentState == State.Finished; } }

		public OnPurchaseFinishedDelegate _OnFinishedPurchase;

		protected GamePurchaseHandlerBase( GamePurchaseConfigurationBase purchaseConfig,
										   OnPurchaseFinishedDelegate onPurchaseFinished )
		{
			CurrentState = State.Initialized;

			_OnFinishedPurchase = onPurchaseFinished;
		}

		public void StartPurchase()
		{
			// A handler is single-use: once started or finished, further starts only log an error.
			if( CurrentState != State.Initialized )
			{
				Debug.LogError( TAG + "Cannot start purchase while handler is in state \"{0}\"!".Format_( CurrentState ) );

				return;
			}

			CurrentState = State.Started;

			OnStartPurchase();
		}

		public void CancelPurchase()
		{
			FinishPurchase( false );
		}

		protected void FinishPurchase( bool result )
		{
			// A repeated finish only logs; the state is set again and the callback fires a second
			// time.
			if( Finished )
			{
				Debug.LogError( TAG + "Finished purchase multiple times!" );
			}

			CurrentState = State.Finished;

			if( _OnFinishedPurchase != null )
			{
				_OnFinishedPurchase( result );
			}
		}

		protected abstract void OnStartPurchase();
	}
}
