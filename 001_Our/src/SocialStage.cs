/*
 * Initialization stage that resolves the player's social profile and, on Android or iPhone, starts
 * Facebook initialization alongside it. The stage counts as finished only when the profile
 * resolver calls back, and it then always reports success. It never asks for a retry, and Retry
 * does nothing.
 */
using UnityEngine;
using Our;

namespace Our
{
	public class SocialStage : GameInitalizationHandler.Stage
	{
		////////////////////////////////////!^
		/// consts
		////////////////////////////////////!^
		
		private const string TAG = "SocialStage: ";
		
		////////////////////////////////////!^
		/// of controller
		////////////////////////////////////!^

		private SocialPlayer _Player;
		
		public SocialPlayer Player
		{
			get
			{
				return _Player;
			}
		}
		
		////////////////////////////////////!^
		/// local
		////////////////////////////////////!^

		private SocialUserProfileResolver _ProfileResolver;
		
		private bool _HasFinished = false;
		private bool _HasSucceeded = false;
		
		////////////////////////////////////!^
		/// implementation
		////////////////////////////////////!^
		
		public SocialStage()
		{
			//init
			_ProfileResolver = new SocialUserProfileResolver( OnSocialProfileResolved );
		}
		
		////////////////////////////////////!^
		/// base handler stage
		////////////////////////////////////!^
		
		public override void Start()
		{
			//reset
			_HasFinished = false;
			_HasSucceeded = false;
			
			//and run
			_ProfileResolver.Resolve( InitalizationHandler._ShowDebugLoginOptions );
			
			//Facebook
			InitalizeFacebookApp();
		}
		
		public override void Retry()
		{
		}
		
		private void OnSocialProfileResolved( SocialPlayer player )
		{
			_Player = player;
			_HasFinished = true;
			_HasSucceeded = true;
		}
		
		// initalizeis Facebook before app even runs
		private void InitalizeFacebookApp()
		{
			// Runs after the profile resolver has been started, which may already have called back
			// and finished the stage, for example when no platform was found.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// Initialize is skipped if Facebook is absent or already initialized, so repeated
				// Start calls do not run it again.
				if (SocialController.Get().GetFacebook() != null && !SocialController.Get().GetFacebook().IsInitialized())
				{
					SocialController.Get().GetFacebook().Initialize();
				}
			}
		}
		
		////////////////////////////////////!^
		/// interfaces
		////////////////////////////////////!^
		
		public override bool IsFinished()
		{
			return _HasFinished;
		}
		
		public override bool HasSucceeded()
		{
			// Both flags are set together in OnSocialProfileResolved, so this matches IsFinished.
			return _HasFinished && _HasSucceeded;
		}
		
		public override bool ShouldRetry()
		{
			return false;
		}
	}
}
