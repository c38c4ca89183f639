/*
 * Runs the game's startup sequence as a graph of stages before play begins: social login, cloud
 * initialisation and authentication, a post-authentication handshake, comparing and downloading
 * game data, and reading the cloud save. The MonoBehaviour builds a StageManager in Start, and the
 * manager's callback InitaliseStages creates the stages and their dependencies. Update then drives
 * the manager each frame, and once every stage has succeeded it stops the manager and starts the
 * game. Stages report progress through polling methods, and failed stages raise dialogs through
 * the nested Dialog class, which keeps a single open dialog in static state. Session dialogs reach
 * back to the handler through the static Stage.InitalizationHandler to rebuild and rerun the whole
 * sequence.
 */
using DalviVex;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using Our.UI;
using UnityEngine;

namespace Our
{
	public class GameInitalizationHandler : MonoBehaviour
	{
		/// <summary>
		/// Prefix for log lines; the nested stages and StageManager use it too, since nested
		/// classes can reach the outer class's private constants.
		/// </summary>
		private const string TAG = "GameInitalizationHandler: ";
		
		/// <summary>
		/// Read by SocialStage.Start through Stage.InitalizationHandler: when set, the debug social
		/// platform replaces GPGS and Facebook is not initialised.
		/// </summary>
		public bool _UseDebugSocialController = false;

		private StageManager _StageManager;

		/// <summary>
		/// Codes shown in error dialog titles; connection errors append the cloud result's integer
		/// to the code, and data errors append a dash and a sub-code, or nothing.
		/// </summary>
		private enum ErrorCode
		{
			ComputeGameDataHashes = 101,
			CloudInit = 102,
			CloudAuthenticate = 103,
			CloudSyncGameData = 104,
			CloudPopulateGameData = 105,
			LoadUserDataStage = 107,
			OnConnected = 108,
		};

		/// <summary>
		/// With the offline save in use the component disables itself here; Unity calls neither
		/// Start nor Update on a disabled behaviour, so no cloud stage runs.
		/// </summary>
		private void Awake()
		{
			if(GameSaveController.Get() != null && GameSaveController.Get().UseOfflineSave == true)
			{
				this.enabled = false;
			}
		}
		
		/// <summary>
		/// Holds back cloud events, cloud saving and the splash screen while loading; StartGame
		/// later turns the global event handler back on and unpauses the splash screen.
		/// </summary>
		void Start()
		{
			//init some systems.
			Cloud.Get().GlobalEventHandlerEnabled = false;

			if(GameSaveController.Get() != null)
			{
				GameSaveController.Get().SetWriteToCloudStorageEnabled(false);
				GameSaveController.Get().StopSaveTimer();
			}

			SplashScreen.Get().Pause();
			
			// Stages and dialog callbacks reach this component through this static property, so it
			// must be set before Run builds the stages and the first Update starts them.
			Stage.InitalizationHandler = this;

			//create a detailed list of stages
			_StageManager = new StageManager(new StageManager.InitCallback(InitaliseStages));

			//start executing the stages
			_StageManager.Run();
		}

		/// <summary>
		/// Builds the dependency graph; a stage starts only once every stage it depends on reports
		/// success. SocialStage and ComputeGameDataHashesStage have no dependencies, so both start
		/// on the first Update and the hashing thread runs while the player logs in. The chain then
		/// goes Social, CloudInit, CloudAuthenticate, OnConnected, after which CloudSyncGameData
		/// (which also waits for the hashes) and LoadUserData run side by side.
		/// </summary>
		void InitaliseStages(StageManager instigator)
		{
			var socialStage = new SocialStage();
			var cloudInitStage = new CloudInitStage();
			var dataHashesStage = new ComputeGameDataHashesStage();
			var cloudAuthenticateStage = new CloudAuthenticateStage();
			var postAuthenticateStage = new OnConnectedStage();
			var syncGameDataStage = new CloudSyncGameDataStage();
			var loadUserDataStage = new LoadUserDataStage();

			instigator.AddStage(socialStage);
			cloudInitStage.AddDependancy(socialStage);
			instigator.AddStage(cloudInitStage);
			instigator.AddStage(dataHashesStage);

			// CloudAuthenticateStage and CloudSyncGameDataStage find their inputs with
			// FindDependancy, so dropping the SocialStage or hashing dependency makes their Start
			// throw.
			cloudAuthenticateStage.AddDependancy(socialStage);
			cloudAuthenticateStage.AddDependancy(cloudInitStage);
			instigator.AddStage(cloudAuthenticateStage);

			postAuthenticateStage.AddDependancy(cloudAuthenticateStage);
			instigator.AddStage(postAuthenticateStage);

			syncGameDataStage.AddDependancy(postAuthenticateStage);
			syncGameDataStage.AddDependancy(dataHashesStage);
			instigator.AddStage(syncGameDataStage);

			loadUserDataStage.AddDependancy(postAuthenticateStage);
			instigator.AddStage(loadUserDataStage);
		}

		void Update()
		{
			if(_StageManager != null)
			{
				_StageManager.Update();

				//if all done, start new game
				if(_StageManager.IsRunning && _StageManager.AllDone)
				{
					// Stop clears IsRunning, so StartGame runs once; later calls to the manager's
					// Update return at once while it is stopped.
					_StageManager.Stop();
					StartGame();
				}
			}
		}

		/// <summary>
		/// Called by the session-expired and session-invalid dialog callbacks while the manager is
		/// running. ResetAndRun does nothing while running, hence the Stop first. It then empties
		/// the running, queued and failed lists, so Run calls InitaliseStages again and builds
		/// fresh stage objects that carry no state from the failed attempt.
		/// </summary>
		public void Reset()
		{
			_StageManager.Stop();
			_StageManager.ResetAndRun();
		}

		/// <summary>
		/// Invoked when all the stages has completed
		/// </summary>
		void StartGame()
		{
			Cloud.Get().Log(TAG + "Start game!");
			
			// When DataInitialized is set, the hashing and sync stages also skip their work, so a
			// rerun downloads no game data and only reinitialises it here.
			if(GameData.Get().DataInitialized == false)
			{
				// The achievements read the save when they woke, before the cloud save was read: they
				// take its unlocks now, before the data raises the events that unlock them.
				AchievementManager.Get().LoadAllAchievements();
				GameData.Get().InitializeGameData();
			}
			else
			{
				GameData.Get().ReinitializeGameData();
			}
			
			// Re-enabled only now, after the data is in place, matching the switch-off in Start.
			Cloud.Get().GlobalEventHandlerEnabled = true;
			
			GameController.Get()._OnUserInitializationFinished();
			
			SplashScreen.Get().Unpause();
		}

	#region InitalizationStages
		/// <summary>
		/// Base for one initialisation step polled by StageManager. A stage reports IsFinished and
		/// then HasSucceeded or HasFailed; a failed stage gets UpdateFailed every frame and is
		/// restarted through Retry once ShouldRetry returns true, or ends the app if
		/// ShouldTerminate does.
		/// </summary>
		private abstract class Stage
		{
			public abstract void Start();
			public abstract void Retry();
			public abstract bool IsFinished();
			public abstract bool HasSucceeded();
			public abstract bool HasFailed();
			public abstract bool ShouldRetry();

			/// <summary>
			/// Shared by every stage and by the Dialog callbacks; set in
			/// GameInitalizationHandler.Start.
			/// </summary>
			public static GameInitalizationHandler InitalizationHandler { get; set; }
			private List<Stage> _Dependancies = new List<Stage>();
			public List<Stage> Dependancies { get { return _Dependancies; } }
			/// <summary>
			/// Null is ignored. Dependencies are checked through HasSucceeded, so a dependent stays
			/// queued while a dependency is running, failed or retrying.
			/// </summary>
			public void AddDependancy(Stage stage)
			{
				if(stage != null)
					_Dependancies.Add(stage);
			}

			/// <summary>
			/// Returns the first dependency of type T (subclasses match too) and throws if none was
			/// added, so each stage that calls it needs the matching AddDependancy in
			/// InitaliseStages.
			/// </summary>
			protected T FindDependancy<T>() where T : Stage
			{
				foreach(var stage in _Dependancies)
				{
					if(stage is T)
						return stage as T;
				}

				throw new Exception("Dependant Stage not found!");
			}

			/// <summary>
			/// Checked each frame for failed stages before ShouldRetry; true ends the application.
			/// No stage shown here overrides it.
			/// </summary>
			public virtual bool ShouldTerminate()
			{
				return false;
			}

			/// <summary>
			/// Called each frame while the stage is in the running list, starting the frame after
			/// Start; stages that wait on callbacks leave it empty.
			/// </summary>
			public virtual void Update()
			{
			}

			/// <summary>
			/// Called each frame while the stage sits in the failed list; the stages use it to keep
			/// asking for their error dialog until Dialog accepts it.
			/// </summary>
			public virtual void UpdateFailed()
			{
			}

			public virtual string Name()
			{
				return GetType().Name;
			}

			/// <summary>
			/// Tracks the single initialisation dialog on screen. The static _OpenDialog holds it:
			/// a request of the same type merges its callback into the open dialog, a higher
			/// priority type replaces it, and a lower one is refused so the caller tries again next
			/// frame. Each dialog is built with an internal callback that clears _OpenDialog and
			/// then runs the gathered actions, reruns the sequence or quits.
			/// </summary>
			public class Dialog
			{
				public enum Type
				{
					CloudConnectionError,
					CloudSessionExpired,
					CloudSessionInvalid,
					FatalError,
					SocialLoginError,
					StartNewOrContinue,
					VersionMismatch,
				}

				/// <summary>
				/// Null when no dialog is open; cleared by Dismiss and by each internal callback
				/// when the user answers.
				/// </summary>
				private static Dialog _OpenDialog = null;
				public Type DialogType { get; private set; }
				private int DialogId { get; set; }

				/// <summary>
				/// Result callbacks from every caller that asked for this dialog type while it was
				/// open, run in the order added.
				/// </summary>
				private DialogActionList _ActionList = new DialogActionList();

				private Dialog(){}
				public Dialog(Type type, int dialogId)
				{
					DialogType = type;
					DialogId = dialogId;
				}

				public void AddAction(Action<bool> action)
				{
					_ActionList.Add(action);
				}

				/// <summary>
				/// Used when a higher priority dialog replaces this one; the dismissed dialog's
				/// gathered actions are not run.
				/// </summary>
				public void Dismiss()
				{
					DialogManager.Instance.DissmissDialog(DialogId);
					_OpenDialog = null;
				}

				public void InvokeActions(bool dialogResult)
				{
					_ActionList.InvokeActions(dialogResult);
				}

				//------------------------------
				// Dialog types
				public static bool ShowCloudConnectionError(string errorStr, Action<bool> dialogResultCallback)
				{
					// The error code goes into the title; if a connection error dialog is already
					// open, the retry callback is merged into it.
					string title = Localisation.Get().GetString("CLOUD_CONNECTION_ERROR_TITLE", errorStr);
					string desc = Localisation.Get().GetRawString("CLOUD_CONNECTION_ERROR_DESC");
					string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");
					return ShowSubmit(Type.CloudConnectionError, title, desc, button, dialogResultCallback, CloudConnectionErrorDialogCallback);
				}

				/// <summary>
				/// Uses the CloudConnectionError type, so an auth error and a connection error
				/// share one dialog and one answer, both handled by
				/// CloudConnectionErrorDialogCallback.
				/// </summary>
				public static bool ShowCloudAuthError(string errorStr, Action<bool> dialogResultCallback)
				{
					string title = Localisation.Get().GetString("CLOUD_AUTH_ERROR_TITLE", errorStr);
					string desc = Localisation.Get().GetRawString("CLOUD_AUTH_ERROR_DESC");
					string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");
					return ShowSubmit(Type.CloudConnectionError, title, desc, button, dialogResultCallback, CloudConnectionErrorDialogCallback);
				}

				/// <summary>
				/// Acts only if the open dialog is still a connection error, then calls every
				/// gathered action. With the sync and save stages failing together, one tap on Try
				/// Again sets ShouldRetry on both.
				/// </summary>
				private static void CloudConnectionErrorDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && (_OpenDialog.DialogType == Type.CloudConnectionError))
					{
						_OpenDialog.InvokeActions(dialogResult);
						_OpenDialog = null;
					}
				}

				/// <summary>
				/// No result callback: the answer goes straight to a full reset of the sequence.
				/// </summary>
				public static bool ShowCloudSessionExpired()
				{
					string title = Localisation.Get().GetRawString("CLOUD_SESSION_EXPIRED_TITLE");
					string desc = Localisation.Get().GetRawString("CLOUD_SESSION_EXPIRED_DESC");
					string button = Localisation.Get().GetRawString("RELOAD_BUTTON");
					return ShowSubmit(Type.CloudSessionExpired, title, desc, button, null, CloudSessionExpiredDialogCallback);
				}

				/// <summary>
				/// Clears the dialog before Reset, so the rebuilt stages start with no dialog open.
				/// </summary>
				private static void CloudSessionExpiredDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.CloudSessionExpired)
					{
						_OpenDialog = null;
						Stage.InitalizationHandler.Reset();
					}
				}

				public static bool ShowCloudSessionInvalid()
				{
					string title = Localisation.Get().GetRawString("CLOUD_SESSION_INVALID_TITLE");
					string desc = Localisation.Get().GetRawString("CLOUD_SESSION_INVALID_DESC");
					string button0 = Localisation.Get().GetRawString("RELOAD_BUTTON");
					string button1 = Localisation.Get().GetRawString("QUIT_BUTTON");
					return ShowSelect(Type.CloudSessionInvalid, title, desc, button0, button1, null, CloudSessionInvalidDialogCallback);
				}

				/// <summary>
				/// A true result reruns the sequence and false quits; the buttons are labelled
				/// Reload and Quit.
				/// </summary>
				private static void CloudSessionInvalidDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.CloudSessionInvalid)
					{
						if(dialogResult == true)
						{
							_OpenDialog = null;
							Stage.InitalizationHandler.Reset();
						}
						else
						{
							_OpenDialog = null;
							Application.Quit();
						}
					}
				}

				/// <summary>
				/// Shares the FatalError type with ShowFatalInitError, so whichever fatal dialog
				/// opens first stays and later fatal requests merge into it; both callbacks quit.
				/// </summary>
				public static bool ShowCloudDataError(string errorStr)
				{
					string title = Localisation.Get().GetString("CLOUD_DATA_ERROR_TITLE", errorStr);
					string desc = Localisation.Get().GetRawString("CLOUD_DATA_ERROR_DESC");
					string button = Localisation.Get().GetRawString("QUIT_BUTTON");
					return ShowSubmit(Type.FatalError, title, desc, button, null, CloudDataErrorDialogCallback);
				}

				private static void CloudDataErrorDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.FatalError)
					{
						_OpenDialog = null;
						Application.Quit();
					}
				}

				public static bool ShowFatalInitError(string errorStr)
				{
					string title = Localisation.Get().GetString("FATAL_INIT_ERROR_TITLE", errorStr);
					string desc = Localisation.Get().GetRawString("FATAL_INIT_ERROR_DESC");
					string button = Localisation.Get().GetRawString("QUIT_BUTTON");
					return ShowSubmit(Type.FatalError, title, desc, button, null, FatalInitErrorDialogCallback);
				}

				private static void FatalInitErrorDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.FatalError)
					{
						_OpenDialog = null;
						Application.Quit();
					}
				}

				public static bool ShowInvalidClientVersionError(string errorStr)
				{
					string title = Localisation.Get().GetString("CLIENT_VERSION_NOT_SUPPORTED_TITLE", errorStr);
					string desc = Localisation.Get().GetRawString("CLIENT_VERSION_NOT_SUPPORTED_DESC");
					string button = Localisation.Get().GetRawString("QUIT_BUTTON");
					return ShowSubmit(Type.VersionMismatch, title, desc, button, null, VersionMismatchDialogCallback);
				}
				
				private static void VersionMismatchDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.VersionMismatch)
					{
						_OpenDialog = null;
						Application.Quit();
					}
				}

				/// <summary>
				/// Maps the service to a display name for the description; an unlisted service
				/// throws before any dialog state changes.
				/// </summary>
				public static bool ShowSocialLoginError(SocialServiceType type, Action<bool> dialogResultCallback)
				{
					//get string from type
					string typeName = string.Empty;
					switch(type)
					{
					case SocialServiceType.Debug: typeName = "Debug Social Network"; break; 
					case SocialServiceType.Facebook: typeName = "Facebook"; break;
					case SocialServiceType.GameCenter: typeName = "Game Center"; break;
					case SocialServiceType.GPGS: typeName = "Google+"; break;
					default: throw new NotImplementedException();
					}
					//show a general error popup temporary.
					string title = Localisation.Get().GetRawString("SOCIAL_LOGIN_ERROR_TITLE");
					string desc = Localisation.Get().GetString("SOCIAL_LOGIN_ERROR_DESC", typeName);
					string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");
					return ShowSubmit(Type.SocialLoginError, title, desc, button, dialogResultCallback, SocialLoginErrorDialogCallback);
				}

				private static void SocialLoginErrorDialogCallback(bool dialogResult)
				{
					if(_OpenDialog != null && _OpenDialog.DialogType == Type.SocialLoginError)
					{
						_OpenDialog.InvokeActions(dialogResult);
						_OpenDialog = null;
					}
				}

				/// <summary>
				/// Invoked by index in insertion order; each action gets the dialog's boolean
				/// result.
				/// </summary>
				private class DialogActionList : List<Action<bool>>
				{
					public void InvokeActions(bool dialogResult)
					{
						for(int i = 0; i < Count; i++)
						{
							this[i](dialogResult);
						}
					}
				}

				
				//------------------------------
				// Dialog Utilities
				static bool ShowSubmit(Type type, string title, string desc, string button, Action<bool> dialogResultCallback, Action<bool> internalCallback)
				{
					// ShowSubmit returns true when the dialog is created or merged into one
					// already open, and false when a higher priority dialog blocks it; callers
					// keep their error flag set on false and ask again next frame. Only a newly
					// created dialog gets the internal callback, so a merged caller relies on the
					// callback of the dialog already open.
					bool createDialog;
					if(OnDialogShow(type, dialogResultCallback, out createDialog))
					{
						if(createDialog == true)
						{
							// Labels are set on the shared manager before showing: a submit dialog
							// uses the third label, a select dialog the first two.
							DialogManager.Instance.SetLabel(string.Empty, string.Empty, button);
							int id = DialogManager.Instance.ShowSubmitDialog(title, desc, internalCallback);
							
							_OpenDialog = new Dialog(type, id);
							
							if(dialogResultCallback != null)
								_OpenDialog.AddAction(dialogResultCallback);
						}
						
						return true;
					}
					return false;
				}
				
				static bool ShowSelect(Type type, string title, string desc, string button0, string button1, Action<bool> dialogResultCallback, Action<bool> internalCallback)
				{
					bool createDialog;
					if(OnDialogShow(type, dialogResultCallback, out createDialog))
					{
						if(createDialog == true)
						{
							DialogManager.Instance.SetLabel(button0, button1, string.Empty);
							int id = DialogManager.Instance.ShowSelectDialog(title, desc, internalCallback);
							
							_OpenDialog = new Dialog(type, id);
							
							if(dialogResultCallback != null)
								_OpenDialog.AddAction(dialogResultCallback);
						}
						
						return true;
					}
					return false;
				}
				
				/// <summary>
				/// Three outcomes: refused (false), merged into an open dialog of the same type
				/// (true, createDialog false, callback appended), or created (true, createDialog
				/// true), with any dialog of another type dismissed first. For example, an open
				/// connection error is dismissed and replaced when a session-expired request
				/// arrives.
				/// </summary>
				static bool OnDialogShow(Type type, Action<bool> dialogResultCallback, out bool createDialog)
				{
					if(!CanShow(type))
					{
						createDialog = false;
						return false;
						
					}
					
					if(_OpenDialog == null)
					{
						createDialog = true;
						return true;
					}


					if(_OpenDialog.DialogType == type)
					{
						if(dialogResultCallback != null)
							_OpenDialog.AddAction(dialogResultCallback);
						
						createDialog = false;
						return true;
						
					}
					
					//destroy old dialog, only one dialog is open at a time so it gets replaced
					
					_OpenDialog.Dismiss();
					_OpenDialog = null;
					
					createDialog = true;
					return true;
				}
				
				/// <summary>
				/// Priority rule: with no dialog open anything shows; otherwise fatal, version,
				/// session-invalid and session-expired requests always show, and any other type
				/// only when it matches the open one. So a social login error cannot replace an
				/// open connection error, but a fatal error replaces anything.
				/// </summary>
				static bool CanShow(Type type)
				{
					if(_OpenDialog == null)
						return true;
					
					if(type == Type.FatalError)
						return true;
					
					if(type == Type.VersionMismatch)
						return true;
					
					if(type == Type.CloudSessionInvalid)
						return true;
					
					if(type == Type.CloudSessionExpired)
						return true;
					
					if(_OpenDialog.DialogType == type)
						return true;
					
					return false;
				}
			}
		}

		/// <summary>
		/// Holds stages in three lists: queued until their dependencies succeed, running until
		/// finished, and failed until retried. IsRunning is true from a Run that produced stages
		/// until Stop, and AllDone is recomputed at the end of each Update.
		/// </summary>
		private class StageManager
		{
			public delegate void InitCallback(StageManager instigator);
			private InitCallback InitaliseStages;
			
			private StageManager(){}
			public StageManager(InitCallback initaliseCallback)
			{
				InitaliseStages = initaliseCallback;
			}

			public bool IsRunning { get { return _IsRunning; } }
			private bool _IsRunning = false;

			public bool AllDone { get { return _AllDone; } }
			private bool _AllDone = false;

			/// <summary>
			/// Stages can only be added before the manager runs, which is why Run calls
			/// InitaliseStages before setting IsRunning.
			/// </summary>
			public void AddStage(Stage stage)
			{
				if(!_IsRunning)
				{
					_AllStages.Add(stage);
					_QueuedStages.Add(stage);
				}
				else
				{
					Debug.LogError(TAG + "Can't add stage as StageManager is already running!");
				}
			}

			/// <summary>
			/// Builds the stages only when the queue is empty, so a second Run while stages are
			/// still queued does nothing. If the callback adds no stages, the manager stays stopped
			/// and AllDone stays false, so the game never starts.
			/// </summary>
			public void Run()
			{
				if(!_IsRunning)
				{
					if(_QueuedStages.Count == 0)
					{
						InitaliseStages(this);
						if(_QueuedStages.Count > 0)
						{
							_IsRunning = true;
						}
					}
				}
			}
			/// <summary>
			/// Leaves the old stage objects out of the lists, so Run asks the callback for a new
			/// set.
			/// </summary>
			public void ResetAndRun()
			{
				if(!_IsRunning)
				{
					_RunningStages.Clear();
					_QueuedStages.Clear();
					_FailedStages.Clear();
					Run();
				}
			}
			public void Stop()
			{
				if(_IsRunning)
				{
					_IsRunning = false;
				}
			}

			/// <summary>
			/// Each frame it updates running stages and drops finished ones or moves them to
			/// failed, then starts queued stages whose dependencies have all succeeded, then gives
			/// failed stages UpdateFailed and retries them or quits. Because the running pass comes
			/// first, a stage that succeeds this frame unlocks its dependents in the same frame,
			/// and those get their first Update next frame.
			/// </summary>
			public void Update()
			{
				if(!_IsRunning)
					return;

				//grab the relevant stages
				for(var i = _RunningStages.Count - 1; i >= 0; i--)
				{
					var stage = _RunningStages[i];
					
					stage.Update();
					
					if(stage.IsFinished())
					{
						if(stage.HasFailed())
						{
							Cloud.Get().Log("GameInitalizationHandler: Stage failed: " + stage.Name());
							_FailedStages.Add(stage);
						}
						else
						{
							Cloud.Get().Log("GameInitalizationHandler: Stage succeeded: " + stage.Name());
						}
						
						_RunningStages.RemoveAt(i);
					}
				}

				for(var i = _QueuedStages.Count - 1; i >= 0; i--)
				{
					var stage = _QueuedStages[i];
					
					//if all dependants are met, start running the stage
					var canStart = true;
					// A stage with no dependencies starts on the first Update; &= keeps canStart
					// false once any dependency has not succeeded.
					foreach(var dependancy in stage.Dependancies)
					{
						canStart &= dependancy.HasSucceeded();
					}
					
					if(canStart)
					{
						_RunningStages.Add(stage);
						
						//remove from queued
						_QueuedStages.RemoveAt(i);
						
						Cloud.Get().Log("GameInitalizationHandler: Starting stage: " + stage.Name());
						stage.Start();
					}
					
				}

				for(var i = _FailedStages.Count - 1; i >= 0; i--)
				{
					var stage = _FailedStages[i];

					stage.UpdateFailed();

					// Quit is requested but the stage stays in the list; continue skips the retry
					// check.
					if(_FailedStages[i].ShouldTerminate())
					{
						Application.Quit();
						continue;
					}

					// The stage goes back to running before Retry, so if Retry finishes it at
					// once, the next Update sees it as finished.
					if(_FailedStages[i].ShouldRetry())
					{
						_RunningStages.Add(stage);
						
						//remove from _FailedStages
						_FailedStages.RemoveAt(i);
						
						Cloud.Get().Log("GameInitalizationHandler: Retrying stage: " + stage.Name());
						stage.Retry();
					}
					
				}

				// True only when all three lists are empty; a failed stage holds AllDone false
				// until it is retried and succeeds.
				_AllDone = _RunningStages.Count == 0 && _QueuedStages.Count == 0 && _FailedStages.Count == 0;
			}

			private List<Stage> _RunningStages = new List<Stage>();
			private List<Stage> _QueuedStages = new List<Stage>();
			private List<Stage> _FailedStages = new List<Stage>();
			
			private List<Stage> _AllStages = new List<Stage>();
		}

		/// <summary>
		/// Hashes every game data handler except player data on a worker thread, for
		/// CloudSyncGameDataStage to compare with the cloud's hash table. A failure shows a fatal
		/// dialog and is never retried.
		/// </summary>
		private class ComputeGameDataHashesStage : Stage
		{
			private GameDataHasher _Hasher = null;
			private Thread _HashingThread = null;
			private bool _HasFinished = false;
			private bool _HasSucceeded = false;
			
			private readonly object _WorkerLock = new object();
			private bool _WorkerDone = false;
			private bool _WorkerSucceeded = false;
			private Dictionary<string, string> _WorkerHashes = null;
			
			public Dictionary<string, string> GameDataHashes { get { return _GameDataHashes; } }
			/// <summary>
			/// Starts empty and stays empty when the data was already initialised; holds null after
			/// a failed hashing run.
			/// </summary>
			private Dictionary<string, string> _GameDataHashes = new Dictionary<string,string>();

			public override void Start()
			{
				// nothing to do if the data has already been initialized
				if(GameData.Get().DataInitialized)
				{
					_HasFinished = true;
					_HasSucceeded = true;
					return;
				}
				
				_HasFinished = false;
				_HasSucceeded = false;
				
				//create a thread that hashes the game data
				_Hasher = new GameDataHasher(GameData.Get().AllDataHandlersExcludingPlayerData);
				// Subscribed before the thread starts, so the result cannot be raised with no
				// listener.
				_Hasher.OnFinished += OnFinishedHashingGameData;
				
				_HashingThread = new Thread(_Hasher.DoWork);
				_HashingThread.Start();
			}
			
			/// <summary>
			/// ShouldRetry always returns false, so the manager never calls this.
			/// </summary>
			public override void Retry()
			{
				throw new NotSupportedException();
			}
			
			/// <summary>
			/// Runs on the hashing thread, not the main thread; it only hands the result over under
			/// the lock, and Update finishes the stage on the main thread.
			/// </summary>
			void OnFinishedHashingGameData(bool success, Dictionary<string, string> hashTable)
			{
				lock(_WorkerLock)
				{
					_WorkerSucceeded = success;
					_WorkerHashes = hashTable;
					_WorkerDone = true;
				}
			}
			
			/// <summary>
			/// Polls the worker's result under the lock and clears the flag, so the result is taken
			/// once; everything after the lock, dialogs and logging included, runs on the main
			/// thread.
			/// </summary>
			public override void Update()
			{
				bool success;
				Dictionary<string, string> hashTable;
				lock(_WorkerLock)
				{
					if(!_WorkerDone)
						return;
					_WorkerDone = false;
					success = _WorkerSucceeded;
					hashTable = _WorkerHashes;
				}
				
				Cloud.Get().Log(TAG + "OnFinishedHashingGameData: " + success);
				
				if(success == false)
				{
					string error = Convert.ToString((int)ErrorCode.ComputeGameDataHashes);
					Dialog.ShowFatalInitError(error);
				}
				
				_HasFinished = true;
				_HasSucceeded = success;
				
				_GameDataHashes = hashTable;
			}
			
			public override bool IsFinished()
			{
				return _HasFinished;
			}
			
			public override bool HasSucceeded()
			{
				return _HasFinished && _HasSucceeded;
			}
			
			public override bool HasFailed()
			{
				return _HasFinished && !_HasSucceeded;
			}

			public override bool ShouldRetry()
			{
				//no retry functionality for this stage as of yet
				return false;
			}

			/// <summary>
			/// Computes one hash per handler, keyed like the handler dictionary; it runs on the
			/// thread that calls DoWork and reports through OnFinished.
			/// </summary>
			public class GameDataHasher
			{
				private Dictionary<string, GameDataHandlerBase> _Handlers;
				
				public delegate void OnFinishedDelegate(bool success, Dictionary<string, string> hashTable);
				public OnFinishedDelegate OnFinished;
				
				private GameDataHasher(){}
				public GameDataHasher(Dictionary<string, GameDataHandlerBase> handlers)
				{
					_Handlers = handlers;
				}
				
				public void DoWork()
				{
					Dictionary<string, string> result = new Dictionary<string, string>();
					
					// An empty or missing handler set counts as failure, with no table.
					if(_Handlers == null || _Handlers.Count == 0)
					{
						OnFinished(false, null);
						return;
					}
					
					try
					{
						//iterate all game data components and compute their hash
						foreach(var kvp in _Handlers)
						{
							// Null handlers are skipped, so their keys are missing from the table
							// and CompareHashTables never requests them.
							if(kvp.Value == null)
								continue;
							
							result[kvp.Key] = kvp.Value.ComputeHash();
						}
						
						OnFinished(true, result);
					}
					catch(Exception)
					{
						OnFinished(false, null);
					}
				} 
			}

		}

		/// <summary>
		/// Logs the player in through the required social platform by chaining its events:
		/// initialised, then logged in, then profile loaded. A login failure still finishes the
		/// stage as succeeded but sets AuthenticationSkipped, which CloudAuthenticateStage reads to
		/// skip the cloud login. Both finishing paths mark success, so this stage never enters the
		/// failed list.
		/// </summary>
		private class SocialStage : Stage
		{
			private SocialPlayer _Player;
			public SocialPlayer Player { get { return _Player; } }
			private ISocialPlatform _RequiredSocialPlatform;

			private bool _AuthenticationSkipped = false;
			public bool AuthenticationSkipped { get { return _AuthenticationSkipped; } }
			private bool _HasFinished;
			private bool _HasSucceeded;
			private bool _ShouldRetry;

			public override void Start()
			{
				_HasFinished = false;
				_HasSucceeded = false;
				_ShouldRetry = false;

				//subscribe for events.
				SocialController.Get().OnServiceInitialized += OnServiceInit;
				SocialController.Get().OnServiceLoggedIn += OnServiceLogin;
				SocialController.Get().OnServiceLogInFailed += OnServiceLoginFailed;
				SocialController.Get().OnServiceProfileDataLoaded += OnServiceProfileLoaded;


				_RequiredSocialPlatform = null;
				if(Stage.InitalizationHandler._UseDebugSocialController == true)
				{
					_RequiredSocialPlatform = SocialController.Get().GetDebug();
				}
				else
				{
	                _RequiredSocialPlatform = SocialController.Get().GetGPGS();
				}

				//facebook is initialized as well since it is used as an alternative login
				if(_RequiredSocialPlatform.GetSocialServiceType() != SocialServiceType.Debug &&
				   SocialController.Get().GetFacebook() != null && SocialController.Get().GetFacebook().IsInitialized() == false)
					SocialController.Get().GetFacebook().Initialize();

				// The handlers subscribed above carry the stage on from this call.
				_RequiredSocialPlatform.Initialize();
			}

			public override void Retry()
			{
				Start();
			}

			/// <summary>
			/// Ignores initialisation of any platform other than the required one, so Facebook
			/// being initialised alongside GPGS does not start a Facebook login.
			/// </summary>
			void OnServiceInit(SocialServiceType serviceType)
			{
				//not the one we care about? skip, ignore.
				if(_RequiredSocialPlatform.GetSocialServiceType() != serviceType)
					return;
				
				Cloud.Get().Log("OnServiceInit");

				switch(serviceType)
				{
				case SocialServiceType.Facebook: SocialController.Get().GetFacebook().Login(); break;
				case SocialServiceType.GPGS: SocialController.Get().GetGPGS().Login(); break;
				case SocialServiceType.GameCenter: SocialController.Get().GetGameCenter().Login(); break;
				case SocialServiceType.Debug: SocialController.Get().GetDebug().Login(); break;
				default: throw new NotImplementedException();
				}
			}

			/// <summary>
			/// Unlike OnServiceInit there is no platform filter, so a login from any listed
			/// service, Facebook included, goes on to load that service's profile.
			/// </summary>
			void OnServiceLogin(SocialServiceType serviceType)
			{
				Cloud.Get().Log("OnServiceLogin " + serviceType);

				switch(serviceType)
				{
				case SocialServiceType.Facebook: SocialController.Get().GetFacebook().LoadUserProfile(); break;
				case SocialServiceType.GPGS: SocialController.Get().GetGPGS().LoadUserProfile(); break;
				case SocialServiceType.GameCenter: SocialController.Get().GetGameCenter().LoadUserProfile(); break;
				case SocialServiceType.Debug: SocialController.Get().GetDebug().LoadUserProfile(); break;
				default: throw new NotImplementedException();
				}
			}

			/// <summary>
			/// Every handler is removed, so later platform events no longer touch this stage; the
			/// failure counts as a finished, successful stage with authentication skipped, letting
			/// the game continue without a cloud login.
			/// </summary>
			void OnServiceLoginFailed(SocialServiceType serviceType)
			{
				Cloud.Get().Log("OnServiceLoginFailed " + serviceType);

				//unsubscribe
				SocialController.Get().OnServiceInitialized -= OnServiceInit;
				SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
				SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
				SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;

				_HasFinished = true;
				_HasSucceeded = true;

				_AuthenticationSkipped = true;
			}

			/// <summary>
			/// Whichever service loaded a profile supplies Player, which CloudAuthenticateStage
			/// uses for the login type and user ID.
			/// </summary>
			void OnServiceProfileLoaded(SocialServiceType serviceType)
			{
				Cloud.Get().Log("OnServiceProfileLoaded");

				//grab the current players profile data.
				switch(serviceType)
				{
				case SocialServiceType.Facebook: _Player = SocialController.Get().GetFacebook().PlayerInfo; break;
				case SocialServiceType.GPGS: _Player = SocialController.Get().GetGPGS().PlayerInfo; break;
				case SocialServiceType.GameCenter: _Player = SocialController.Get().GetGameCenter().PlayerInfo; break;
				case SocialServiceType.Debug: _Player = SocialController.Get().GetDebug().PlayerInfo; break;
				default: throw new NotImplementedException();
				}

				SocialController.Get().OnServiceInitialized -= OnServiceInit;
				SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
				SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
				SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;

				//inform that we are done here.
				_HasFinished = true;
				_HasSucceeded = true;
			}

			public override bool IsFinished()
			{
				return _HasFinished;
			}

			public override bool HasSucceeded()
			{
				return _HasFinished && _HasSucceeded;
			}

			public override bool HasFailed()
			{
				return _HasFinished && !_HasSucceeded;
			}

			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
		}

		/// <summary>
		/// Initialises the cloud client, or finishes at once if it is already initialised. On
		/// failure it raises a dialog chosen by the result code and retries after the user taps Try
		/// Again.
		/// </summary>
		private class CloudInitStage : Stage
		{
			const GCRetCode CLOUD_INITIALISED = GCRetCode.INITIALISED;

			private bool _HasFinished = false;
			private bool _ShouldRetry = false;
			private bool _ShowErrorDialog = false;
			private GCRetCode _Result = GCRetCode.ERROR;


			public override void Start()
			{
				// Flags are cleared on each Start, so a retried stage waits for a fresh result and
				// a fresh dialog answer instead of retrying again at once.
				_HasFinished = false;
				_ShouldRetry = false;
				_ShowErrorDialog = false;
				
				if(!Cloud.Get().IsInitalised())
				{
					//initalise the cloud
					Cloud.Get().Initalise(OnCloudInitalize);
				}
				else
				{
					_HasFinished = true;
					_Result = CLOUD_INITIALISED;
				}
			}
			
			public override void Retry()
			{
				Start();
			}
			
			void OnCloudInitalize(GCRetCode result)
			{
				Cloud.Get().Log(TAG + "OnCloudInitalize: " + result);
				
				_Result = result;
				_HasFinished = true;

				//if we failed show an error dialog.
				_ShowErrorDialog = HasSucceeded() == false;
			}

			/// <summary>
			/// Runs each frame while failed; _ShowErrorDialog stays true until Dialog accepts the
			/// request, so a refused dialog is asked for again next frame.
			/// </summary>
			public override void UpdateFailed()
			{
				if(_ShowErrorDialog)
				{
					bool dialogShown = false;
					switch(_Result)
					{
					// The token codes stand for invalid and expired sessions,
					// which reload the whole sequence rather than retry this stage.
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
						dialogShown = Dialog.ShowCloudSessionInvalid();
						break;
						
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						dialogShown = Dialog.ShowCloudSessionExpired();
						break;
						
					default:
						{
							// Code 102 followed by the result's integer; a result of 3 would give
							// 1023.
							string error = string.Format("{0}{1}", (int)ErrorCode.CloudInit, (int)_Result);
							dialogShown = Dialog.ShowCloudConnectionError(error, CloudInitErrorDialogCallback);
						}
						break;
					}

					_ShowErrorDialog = !dialogShown;
				}
			}

			/// <summary>
			/// The submit dialog has one button, so any answer sets the retry flag.
			/// </summary>
			private void CloudInitErrorDialogCallback(bool dialogResult)
			{
				_ShouldRetry = true;
			}

			public override bool IsFinished()
			{
				return _HasFinished;
			}
			
			public override bool HasSucceeded()
			{
				return _HasFinished && _Result == CLOUD_INITIALISED;
			}
			
			public override bool HasFailed()
			{
				return _HasFinished && _Result != CLOUD_INITIALISED;
			}

			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
		}

		/// <summary>
		/// Logs into the cloud with the social player's service and ID, or finishes as succeeded
		/// without a login when SocialStage skipped authentication. If a session is already
		/// authenticated, it first logs out and then restarts itself.
		/// </summary>
		private class CloudAuthenticateStage : Stage
		{
			private CloudUser _User;
			public CloudUser User { get { return _User; } }
			
			private GCRetCode _Result;
			private bool _HasFinished = false;
			private bool _ShouldRetry = false;
			private bool _ShowErrorDialog = false;

			public override void Start()
			{
				//get the social stage
				SocialStage socialStage = FindDependancy<SocialStage>();

				// The early return leaves _User unset; OnConnectedStage checks the cloud's own
				// authentication state instead.
				if (socialStage.AuthenticationSkipped)
				{
					_HasFinished = true;
					_Result = GCRetCode.OK;
					return;
				}

				_HasFinished = false;
				_ShouldRetry = false;
				_ShowErrorDialog = false;
				
				// Facebook is the only service that sends an access token; the others send an
				// empty string.
				GCLogInType logInPlatform = GCLogInType.OTHER_ACCOUNT_USER;
				string authToken = string.Empty;
	            switch(socialStage.Player.UserProfile.Service)
				{
				case SocialServiceType.GPGS: logInPlatform = GCLogInType.GOOGLE_PLUS_USER; break;
				case SocialServiceType.Facebook:
					{
						logInPlatform = GCLogInType.FACEBOOK_USER;
						authToken = SocialController.Get().GetFacebook().AccessToken;
					}
					break;
				case SocialServiceType.GameCenter: logInPlatform = GCLogInType.GAME_CENTER_USER; break;
				case SocialServiceType.Debug: logInPlatform = GCLogInType.OTHER_ACCOUNT_USER; break;
				default: throw new NotImplementedException();
				}

				// An existing session is logged out first; on success OnCloudLogout runs Start
				// again, which checks IsAuthenticated afresh.
				if(Cloud.Get().IsAuthenticated())
				{
					CloudUserRequest.LogOut(OnCloudLogout);
				}
				else
				{
					CloudUserRequest.CreateOrAuthenticate(logInPlatform, socialStage.Player.UserProfile.ID, authToken, OnCloudAuthenticate);
				}
			}
			
			public override void Retry()
			{
				Start();
			}

			/// <summary>
			/// A failed logout finishes the stage with that code, which then goes through the usual
			/// error dialog.
			/// </summary>
			void OnCloudLogout(DalviVex.GCRetCode result)
			{
				if(result == GCRetCode.OK)
				{
					Retry();
				}
				else
				{
					_Result = result;
					_HasFinished = true;
					
					//if we failed show an error dialog.
					_ShowErrorDialog = HasSucceeded() == false;
				}
			}

			
			void OnCloudAuthenticate(GCRetCode result)
			{
				Cloud.Get().Log(TAG + "OnCloudAuthenticate: " + result);
				
				_Result = result;
				_HasFinished = true;
				
				//if we failed show an error dialog.
				_ShowErrorDialog = HasSucceeded() == false;

				if(HasSucceeded())
				{
					_User = Cloud.Get().AuthenticatedUser;
				}
			}

			public override void UpdateFailed()
			{
				if(_ShowErrorDialog)
				{
					bool dialogShown = false;

					switch(_Result)
					{
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
						dialogShown = Dialog.ShowCloudSessionInvalid();
						break;
						
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						dialogShown = Dialog.ShowCloudSessionExpired();
						break;
						
					default:
						{
							string error = string.Format("{0}{1}", (int)ErrorCode.CloudAuthenticate, (int)_Result);
							dialogShown = Dialog.ShowCloudAuthError(error, CloudAuthenticateErrorDialogCallback);
						}
						break;
					}
					
					_ShowErrorDialog = !dialogShown;
				}
			}

			private void CloudAuthenticateErrorDialogCallback(bool dialogResult)
			{
				_ShouldRetry = true;
			}
			
			public override bool IsFinished()
			{
				return _HasFinished;
			}
			
			public override bool HasSucceeded()
			{
				return _HasFinished && (_Result == GCRetCode.OK);
			}
			
			public override bool HasFailed()
			{
				return _HasFinished && !(_Result == GCRetCode.OK);
			}
			
			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
		}

		/// <summary>
		/// Brings local game data in line with the cloud: it fetches the cloud hash table, compares
		/// it with the local hashes, downloads only the entries that differ and populates their
		/// handlers. _HasHashTable and _FailedRequests persist across retries, so a retry after a
		/// partial failure requests only the keys still missing.
		/// </summary>
		private class CloudSyncGameDataStage : Stage
		{
			List<string> _FailedRequests = new List<string>();
			private GCRetCode _Result = GCRetCode.OK;

			private bool _HasFinished = false;
			private bool _ShouldRetry = false;
			private bool _ShowErrorDialog = false;

			private bool _HasHashTable = false;
			private Dialog.Type _DialogType = Dialog.Type.CloudConnectionError;


			public override void Start()
			{
				// nothing to do if the data has already been initialized
				if(GameData.Get().DataInitialized)
				{
					_HasFinished = true;
					_Result = GCRetCode.OK;
					return;
				}

				_HasFinished = false;
				_ShouldRetry = false;
				_ShowErrorDialog = false;

				// Once the hash table is in hand, a retry goes straight to the batch request for
				// the keys left in _FailedRequests.
				if(!_HasHashTable)
				{
					//issue a request to download a hash table
					CloudDataRequest.GetGameData("GameDataHashTable", GetGameDataHashTableResponse);
				}
				else
				{
					//request the data
					CloudDataBatchRequest.GetGameData(_FailedRequests, GetGameDataResponse);
				}

			}

			public override void Retry()
			{
				Start();
			}
			
			/// <summary>
			/// Handles the first phase. OK parses and compares; NO_DATA counts as a first-time
			/// player and succeeds with nothing to download; any other code asks for a retry dialog
			/// and clears _HasHashTable, so the retry fetches the table again.
			/// </summary>
			void GetGameDataHashTableResponse(GCRetCode result, string key, string data)
			{
				_Result = result;
				
				if(_Result == GCRetCode.OK)
				{
					// Set before parsing; a parse failure below leads to the fatal quit dialog
					// rather than to a retry.
					_HasHashTable = true;

					// parse the hash table to find out what data needs to be downloaded
					JObject obj;
					Dictionary<string, string> cloudHashes;
					try
					{
						obj = JObject.Parse(data);
						cloudHashes = obj.ToObject<Dictionary<string, string>>();
					}
					catch(Exception e)
					{
						_Result = GCRetCode.ERROR;
						_HasFinished = true;

						Cloud.Get().LogError("Failed to deserialize: GameDataHashTable");
						// Gives the code 104-1.
						string errorCode = string.Format("{0}-{1}", Convert.ToString((int)ErrorCode.CloudSyncGameData), 1);
						Dialog.ShowCloudDataError(errorCode);

						Debug.LogException(e);
						return;
					}

					// Mismatched keys become the request list; an empty list means the local data
					// already matches, and the stage succeeds without a download.
					_FailedRequests = CompareHashTables(cloudHashes);

					if(_FailedRequests.Count > 0)
					{
						// request any data if it doesnt match
						CloudDataBatchRequest.GetGameData(_FailedRequests, GetGameDataResponse);
					}
					else
					{
						//no request, we are done here.
						_HasFinished = true;
					}
				}
				else if(_Result == GCRetCode.NO_DATA)
				{
					// no hashtable found - first time player (suppress error popup)
					_Result = GCRetCode.OK;
					_HasFinished = true;
				}
				else
				{
					// error popup, retry
					_HasFinished = true;
					_ShowErrorDialog = true;
					_HasHashTable = false;
				}
			}
			
			/// <summary>
			/// Handles the batch download. On full success each returned key that has a handler is
			/// populated until one fails, which shows fatal dialog 104-2. On partial failure the
			/// worst code decides: plain ERROR keeps the good entries, queues the rest and asks for
			/// a retry dialog; session codes and other codes go to the dialog chosen in
			/// UpdateFailed and leave _FailedRequests as it was, so the same batch is asked for
			/// again.
			/// </summary>
			void GetGameDataResponse(bool success, Dictionary<string, GCRetCode> results, Dictionary<string, string> data)
			{
				//host the handlers so we can compare the results
				Dictionary<string, GameDataHandlerBase> handlers = GameData.Get().AllDataHandlersExcludingPlayerData;


				//if everything worked out we can skip any checks.
				if(success == true)
				{
					bool failed = false;

					// iterate each handler
					foreach(KeyValuePair<string, string> kvp in data)
					{
						// Keys without a local handler are skipped.
						if(handlers.ContainsKey(kvp.Key) == true)
						{
							var hasPopulated = GameDataHandlerBase.PopulateFromJson(handlers[kvp.Key], kvp.Value);

							failed |= !hasPopulated;

							//no reason to populate after we failed once.
							if(failed)
							{
								Cloud.Get().LogError("Failed to deserialize: " + kvp.Key);
								break;
							}
						}
					}



					//do this outside if so we don't need to duplicate it
					if(failed)
					{
						string errorCode = string.Format("{0}-{1}", Convert.ToString((int)ErrorCode.CloudSyncGameData), 2);
						Dialog.ShowCloudDataError(errorCode);
					}

					// A populate failure fails the stage with no retry dialog; the fatal dialog
					// only quits.
					_Result = failed ? GCRetCode.ERROR : GCRetCode.OK;

				}
				else
				{
					//otherwise, we need to handle each bad result and attempt to populate only the successful ones.


					//check for the really bad ones first
					_Result = ScanResultCodes(results);

					// Only this code triggers partial population; the successful keys are
					// populated and the failed keys remain for the next batch request, which the
					// retry dialog issues.
					if(_Result == GCRetCode.ERROR)
					{
						// Rebuilt from this response: with key a OK and key b ERROR, a is
						// populated and b becomes the only key in the next request.
						_FailedRequests.Clear();

						// iterate each handler
						bool failed = false;

						foreach(KeyValuePair<string, GCRetCode> kvp in results)
						{
							
							if(kvp.Value != GCRetCode.OK)
							{
								Cloud.Get().LogError("GameInitalizationHandler: Failed to get [" + kvp.Key + "]");
								_FailedRequests.Add(kvp.Key);
							}
							else
							{
								//populate the data
								bool hasPopulated = GameDataHandlerBase.PopulateFromJson(handlers[kvp.Key], data[kvp.Key]);

								failed |= !hasPopulated;

								if(failed)
									break;
							}
						}

						if(failed)
						{
							// The code here is 104 with no sub-code.
							string error = Convert.ToString((int)ErrorCode.CloudSyncGameData);
							Dialog.ShowCloudDataError(error);
						}
						else
						{
							_ShowErrorDialog = true;
						}
					}
					else
					{
						_ShowErrorDialog = true;
					}
				}

				//stage is done here.
				_HasFinished = true;
			}

			/// <summary>
			/// Session errors win over other failures so that the reload dialog is chosen; returns
			/// OK only when every entry succeeded, and also for an empty result set.
			/// </summary>
			GCRetCode ScanResultCodes(Dictionary<string, GCRetCode> results)
			{
				// scan if there are any connection errors
				foreach(KeyValuePair<string, GCRetCode> kvp in results)
				{
					// With x ERROR and y TOKEN_EXPIRED, this first loop returns TOKEN_EXPIRED
					// whatever the order; with x ERROR and y NO_DATA, the second loop returns
					// whichever enumerates first.
					switch(kvp.Value)
					{
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						return kvp.Value;
					}
				}

				//scan if any failed
				foreach(KeyValuePair<string, GCRetCode> kvp in results)
				{
					if(kvp.Value != GCRetCode.OK)
					{
						return kvp.Value;
					}
				}

				return GCRetCode.OK;
			}
			
			/// <summary>
			/// Requests only keys present in both tables with different values. For cloud {a:h1,
			/// b:h2, c:h3} and local {a:h1, b:h9}, the result is [b]; c is ignored because it has
			/// no local hash.
			/// </summary>
			List<string> CompareHashTables(Dictionary<string, string> cloudHashes)
			{
				// The local hashes come from the dependency, which is why this stage must depend
				// on ComputeGameDataHashesStage.
				Dictionary<string, string> localHashes = FindDependancy<ComputeGameDataHashesStage>().GameDataHashes;
				List<string> request = new List<string>();
				
				// compare cloud hash table with local hash table
				foreach(KeyValuePair<string, string> kvp in cloudHashes)
				{
					if(localHashes.ContainsKey(kvp.Key) == true)
					{
						// no request if hashes match
						if(kvp.Value != localHashes[kvp.Key])
							request.Add(kvp.Key);
					}
				}
				
				return request;
			}

			public override void UpdateFailed()
			{
				if(_ShowErrorDialog)
				{
					bool dialogShown = false;
					
					switch(_Result)
					{
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
						dialogShown = Dialog.ShowCloudSessionInvalid();
						break;
						
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						dialogShown = Dialog.ShowCloudSessionExpired();
						break;
						
					default:
						{
							string error = string.Format("{0}{1}", (int)ErrorCode.CloudSyncGameData, (int)_Result);
							dialogShown = Dialog.ShowCloudConnectionError(error, CloudSyncErrorDialogCallback);
						}
						break;
					}
					
					_ShowErrorDialog = !dialogShown;
				}
			}

			private void CloudSyncErrorDialogCallback(bool dialogResult)
			{
				_ShouldRetry = true;
			}

			public override bool IsFinished()
			{
				return _HasFinished;
			}
			
			public override bool HasSucceeded()
			{
				return _HasFinished && _Result == GCRetCode.OK;
			}
			
			public override bool HasFailed()
			{
				return _HasFinished && !(_Result == GCRetCode.OK);
			}
			
			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
		}

		/// <summary>
		/// Reads the player's save from cloud storage and deserialises it; a missing save counts as
		/// success, and a read error shows a retry dialog.
		/// </summary>
		private class LoadUserDataStage : Stage
		{
			private GCRetCode _Result = GCRetCode.ERROR;
			private bool _HasFinished = false;
			private bool _ShouldRetry = false;
			private bool _ShowErrorDialog = false;
			
			public override void Start()
			{
				_HasFinished = false;
				_ShouldRetry = false;
				_ShowErrorDialog = false;

				GameSaveController.Get().ReadFromCloudStorage(OnReadSaveData);
			}

			public override void Retry()
			{
				Start();
			}
			
			void OnReadSaveData(GCRetCode result, JsonSaveData data)
			{
				if(result == GCRetCode.OK)
				{
					// The stage finishes only when deserialisation calls back; a non-OK code from
					// it fails the stage without setting _ShowErrorDialog, so neither a dialog nor
					// a retry follows.
					GameSaveController.Get().Deserialize(data, delegate (GCRetCode deserializeResult)
					{
						_HasFinished = true;
						_Result = deserializeResult;
					});
				}
				else if(result == GCRetCode.NO_DATA)
				{
					// if no save game is found that's just ok
					_HasFinished = true;
					_Result = GCRetCode.OK;
				}
				else
				{
					_HasFinished = true;
					_Result = result;
					_ShowErrorDialog = true;
				}
			}

			public override void UpdateFailed()
			{
				if(_ShowErrorDialog)
				{
					bool dialogShown = false;
					
					switch(_Result)
					{
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
						dialogShown = Dialog.ShowCloudSessionInvalid();
						break;
						
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						dialogShown = Dialog.ShowCloudSessionExpired();
						break;
						
					default:
						{
							string error = string.Format("{0}{1}", (int)ErrorCode.LoadUserDataStage, (int)_Result);
							dialogShown = Dialog.ShowCloudConnectionError(error, LoadUserDataStageErrorDialogCallback);
						}
						break;
					}
					
					_ShowErrorDialog = !dialogShown;
				}
			}

			private void LoadUserDataStageErrorDialogCallback(bool dialogResult)
			{
				_ShouldRetry = true;
			}

			public override bool IsFinished()
			{
				return _HasFinished;
			}
			
			public override bool HasSucceeded()
			{
				return _HasFinished && _Result == GCRetCode.OK;
			}
			
			public override bool HasFailed()
			{
				return _HasFinished && !(_Result == GCRetCode.OK);
			}
			
			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
		}

		/// <summary>
		/// Sends the post authentication message to the cloud, checks that the client and the game
		/// are permitted to continue and collects the defense history of the player's base.
		/// </summary>
		private class OnConnectedStage : Stage
		{
			/// <summary>
			/// Default wait when the reply gives no waitTime, counted down in seconds by Update; it
			/// is also passed to the waiting popup.
			/// </summary>
			const int MAX_WAIT_TIME = 240;

			private bool _Finished = false;
			private bool _Succeeded = false;
			private bool _ShouldRetry = false;
			
			private bool _Wait = false;
			private float _RetryTime = 0;
			
			private bool _ShowErrorDialog = false;
			private GCRetCode _Result = GCRetCode.ERROR;

			public override bool IsFinished()
			{
				return _Finished;
			}
			
			/// <summary>
			/// HasSucceeded and HasFailed read _Succeeded without checking _Finished; the manager
			/// asks HasFailed only of finished stages, while dependents poll HasSucceeded every
			/// frame.
			/// </summary>
			public override bool HasSucceeded()
			{
				return _Succeeded;
			}
			
			public override bool HasFailed()
			{
				return !_Succeeded;
			}
			
			public override bool ShouldRetry()
			{
				return _ShouldRetry;
			}
			
			/// <summary>
			/// When authentication was skipped there is no session, so the stage finishes at once
			/// as succeeded.
			/// </summary>
			public override void Start()
			{
				//we are skipping all of the network code if we are not logged in. i.e. Offline
				if (!Cloud.Get().IsAuthenticated())
				{
					_Finished = true;
					_Succeeded = true;
					return;
				}

				Version clientVer = Cloud.ClientVersion;

				JObject json = new JObject();
				json.Add(new JProperty("ver", new JArray(clientVer.Major, clientVer.Minor, clientVer.Build, clientVer.Revision)));
				
				CloudGameMessage msg = new CloudGameMessage(CloudGameMessage.Type.PostAuth, json, GameMessageResponse);
				msg.Send();

				_Finished = false;
				_ShouldRetry = false;
				_ShowErrorDialog = false;
			}
			
			/// <summary>
			/// For an OK reply there are four outcomes: an unreadable reply shows a fatal dialog; a
			/// client that is not permitted gets a version dialog that quits; a game that is not
			/// permitted waits waitTime seconds with a popup and then sends again; otherwise the
			/// defence history and daily quests are recorded and the stage succeeds. In the first
			/// three cases the stage stays unfinished, so it stays running and its dependents stay
			/// queued. A non-OK code fails the stage with a retry dialog.
			/// </summary>
			private void GameMessageResponse(CloudGameMessage.Type type, GCRetCode code, object data)
			{
				_Result = code;
				if(code == GCRetCode.OK)
				{
					bool exceptionOccurred = false;
					PostAuthResponse response = null;
					if (code == GCRetCode.OK)
					{
						try
						{
							// Non-string data gives a null response, which the check below treats
							// as a data error.
							JObject json = data is String ? JObject.Parse((String)data) : null;

							if (json != null)
							{
								response = json.ToObject<PostAuthResponse>();
							}
						}
						catch (Exception e)
						{
							exceptionOccurred = true;
							
							//Log the exception so we can see it
							string error = Convert.ToString((int)ErrorCode.OnConnected);
							Dialog.ShowCloudDataError(error);

							Debug.LogException(e);
						}
					}
					
					// After an exception the fatal dialog is already open; this second request has
					// the same FatalError type and merges into it without a new dialog.
					if(exceptionOccurred || (response == null))
					{
						string error = Convert.ToString((int)ErrorCode.OnConnected);
						Dialog.ShowCloudDataError(error);
					}
					else
					{
						if(response.clientPermitted == false)
						{
							string error = Convert.ToString((int)ErrorCode.OnConnected);
							Dialog.ShowInvalidClientVersionError(error);
						}
						else if(response.gamePermitted == false)
						{
							//not enough time has passed, wait for a bit while displaying a popup.
							_Wait = true;
							// A reply without waitTime keeps the default MAX_WAIT_TIME; Update
							// counts it down by frame time, so a value of 30 sends the message
							// again after about 30 seconds.
							_RetryTime = response.waitTime;

							if(WaitingPopupScreen.Get().IsOpenedOrOpening == false)
								WaitingPopupScreen.Get().OpenScreen("Other player has visited your base.\nPlease wait...", MAX_WAIT_TIME);
						}
						else
						{
							if(StandardWebMessagesController.Get() != null)
							{
								if(response.dhistory != null)
								{
									// Each defence record becomes a war report message titled with
									// the attacker's ID and carrying the coins and scrap lost.
									foreach(CloudMultiplayer.BattleDefenseInfo defenseInfo in response.dhistory)
									{
										//build your soft currency
										SoftCurrency lossValue = new SoftCurrency();
										lossValue._Coins = defenseInfo.lostCoins;
										lossValue._Resources = defenseInfo.lostScrap;

										//build the war report
										WebMessageMPResult webMessageMPResult = new WebMessageMPResult ("ID:" + defenseInfo.attacker, defenseInfo.victory, lossValue);
										StandardWebMessagesController.Get().AddMessage ( webMessageMPResult );
									}
								}
							}
							
							if(DailyQuestsServerDataHander.Get() != null)
								DailyQuestsServerDataHander.Get().OnPostAuthenticate(response.dailyQuests);

							if(WaitingPopupScreen.Get().IsOpenedOrOpening == true)
								WaitingPopupScreen.Get().CloseScreen();
							
							_Finished = true;
							_Succeeded = true;
						}
					}
				}
				else
				{
					_ShowErrorDialog = true;
					
					_Finished = true;
					_Succeeded = false;

					//close the wait screen so it doesn't stay over the loading screen
					if(WaitingPopupScreen.Get().IsOpenedOrOpening == true)
						WaitingPopupScreen.Get().CloseScreen();
				}
				
			}
			
			public override void Retry()
			{
				Start();
			}
			
			/// <summary>
			/// Runs each frame while the stage is unfinished, and counts down only during a wait.
			/// </summary>
			public override void Update()
			{
				if(_Wait)
				{
					//countdown until retry.
					_RetryTime -= Time.deltaTime;
					if(_RetryTime <= 0.0f)
					{
						_Wait = false;
						Retry();
					}
				}
			}
			
			public override void UpdateFailed()
			{
				if(_ShowErrorDialog)
				{
					bool dialogShown = false;
					
					switch(_Result)
					{
					case DalviVex.GCRetCode.TOKEN_INVALID: // InvalidSession
						dialogShown = Dialog.ShowCloudSessionInvalid();
						break;
						
					case DalviVex.GCRetCode.TOKEN_EXPIRED: // ExpiredSession
						dialogShown = Dialog.ShowCloudSessionExpired();
						break;
						
					default:
						{
							string error = string.Format("{0}{1}", (int)ErrorCode.OnConnected, (int)_Result);
							dialogShown = Dialog.ShowCloudConnectionError(error, OnConnectedStageErrorDialogCallback);
						}
						break;
					}
					
					_ShowErrorDialog = !dialogShown;
				}
			}
			
			private void OnConnectedStageErrorDialogCallback(bool dialogResult)
			{
				_ShouldRetry = true;
			}

			/// <summary>
			/// Filled by Json.NET by field name; fields absent from the reply keep these defaults,
			/// so a reply without clientPermitted is treated as a client that is not permitted.
			/// </summary>
			private class PostAuthResponse
			{
				public bool clientPermitted = false;
				public bool gamePermitted = false;
				public int waitTime = MAX_WAIT_TIME;
				
				public CloudMultiplayer.BattleDefenseInfo[] dhistory;
				public CloudMultiplayer.BattleResult uainfo;
				public UserDailyQuestsData dailyQuests;
			}
		}
	#endregion
	}
}
