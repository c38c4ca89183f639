/*
 * Keeps one record per screen id, built from a serialized reference list, and loads each screen's
 * prefab through ResourceLoader on demand. The prefab is then instantiated once, parented by
 * ScreenParentManager and handed to callers. Async requests for the same id are merged: their
 * callbacks are chained on the record, and only the first request starts a load, while a later
 * blocking request can only raise the blocking state. Every record change goes through
 * UpdateScreenData, which stores the record and recomputes the GUI block and IsLoadingScreen. A
 * new copy is initialized across two frames by a coroutine before pending callbacks run, and an
 * unload of unused assets is scheduled after spawns and destroys. Awake must run first, because it
 * sets the instance returned by Get and fills the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Our.UI
{
    /// <summary>
    /// Manages loading of screens.
    /// </summary>
    [RequireComponent(typeof(ScreenParentManager))]
    public class ScreenLoader : MonoBehaviour
    {
        #region Constants -> Private

        private const string TAG = "ScreenLoader: ";

        #endregion // Constants -> Private

        #region Enums -> Private

        /// <summary>
        /// NotLoading means idle. The two loading states differ only in whether UpdateBlockingGui
        /// turns the screen block on, and both count as loading for IsLoadingScreen.
        /// </summary>
        enum LoadingState : byte
        {
            NotLoading,
            LoadingBlocking,
            LoadingNotBlocking
        }

        #endregion // Enums -> Private

        #region Structures -> Private

        /// <summary>
        /// Stored by value in _Screens, so a change to a local copy has no effect until
        /// UpdateScreenData writes it back under its reference's ScreenId.
        /// </summary>
        struct ScreenData
        {
            #region Fields -> Public

            public ScreenReference _Reference;
            public ScreenBase _Screen;

            public LoadingState _LoadingState;
            /// <summary>
            /// Multicast chain of callbacks collected while loading. OnScreenLoaded takes it out
            /// and clears it before invoking it, so each callback runs once.
            /// </summary>
            public OnLoadingFinished<ScreenBase> _OnLoadingFinished;

            #endregion // Fields -> Public

            #region Constructors -> Public

            public ScreenData(ScreenReference reference)
            {
                _Reference = reference;
                _Screen = null;

                _LoadingState = LoadingState.NotLoading;
                _OnLoadingFinished = null;
            }

            #endregion // Constructors -> Public

            #region Methods -> Public

            /// <summary>
            /// Casts the stored instance; it gives null when nothing is spawned yet or when the
            /// type does not match, and a mismatch also logs an error.
            /// </summary>
            public ScreenType GetScreen<ScreenType>() where ScreenType : ScreenBase
            {
                return ScreenLoader.GetScreen<ScreenType>(_Screen);
            }

            #endregion // Methods -> Public
        }

        #endregion // Structures -> Private

        #region Delegates

        /// <summary>
        /// The screen argument is null when loading failed or when the loaded screen is not of the
        /// requested type.
        /// </summary>
        public delegate void OnLoadingFinished<ScreenType>(ScreenType screen) where ScreenType : ScreenBase;

        #endregion // Delegate

        #region Static Fields -> Private

        /// <summary>
        /// Used to easy access to the component.
        /// </summary>
        static ScreenLoader _Instance = null;

        #endregion // Static Fields -> Private

        #region Fields -> Serialized

        /// <summary>
        /// Source list for BuildScreenDictionary. When it is null the dictionary starts empty, and
        /// every lookup logs an error.
        /// </summary>
        [ExpandedAssetReferenceAttribute()]
        [SerializeField] ScreenReferences _ScreenReferences = null;

        /// <summary>
        /// Its _DestroyScreen event is hooked to DestroyScreen in Awake and unhooked in OnDestroy;
        /// it also receives spawn, activation and destroy notifications from this loader.
        /// </summary>
        [SerializeField] LoadedScreensPolicy _LoadedScreensPolicy = new LoadedScreensPolicy();

        /// <summary>
        /// Delay after last loading to unload prefabs and other assets of not spawned screens.
        /// </summary>
        [SerializeField] float _DelayToUnloadUnusedAssets = 0.5f;

        #endregion // Fields -> Serialized

        #region Fields -> Private

        /// <summary>
        /// Set in Awake, using the existing component or adding one.
        /// </summary>
        ScreenParentManager _ScreenParentManager = null;

        /// <summary>
        /// Contains screen data for ScreenId.
        /// </summary>
        Dictionary<ScreenId, ScreenData> _Screens = new Dictionary<ScreenId, ScreenData>();

        /// <summary>
        /// Turned on and off only by UpdateBlockingGui, which keeps it on while any record is in
        /// the LoadingBlocking state.
        /// </summary>
        WaitingOperationScreenBlock _ScreenBlock = new WaitingOperationScreenBlock();

        #endregion // Fields -> Private

        #region Fields -> Public

        /// <summary>
        /// Called by UpdateBlockingGui with the new IsLoadingScreen value, and only when that value
        /// changes.
        /// </summary>
        public Action<bool> _OnIsLoadingScreenChanged = null;

        #endregion // Fields -> Public

        #region Properties -> Public

        public bool IsLoadingScreen { get; private set; }

        #endregion // Properties -> Public

        #region Static Methods -> Public

        /// <summary>
        /// Returns the first ScreenLoader that ran Awake, or null before any has. Later instances
        /// log an error and do not replace it.
        /// </summary>
        public static ScreenLoader Get()
        {
            return _Instance;
        }

        #endregion // Static Methods -> Public

        #region Methods -> Public

        /// <summary>
        /// True for ids present in the dictionary, which Awake fills from the serialized reference
        /// list.
        /// </summary>
        public bool ContainsScreen(ScreenId screenId)
        {
            return _Screens.ContainsKey(screenId);
        }

        /// <summary>
        /// Loads a screen synchronously.
        /// </summary>
        /// <param name="screenId"></param>
        /// <returns>Loaded screen, or null in case of an error.</returns>
        public ScreenType Load<ScreenType>(ScreenId screenId) where ScreenType : ScreenBase
        {
            // Synchronous path: when no copy exists, the prefab is loaded right away and passed to
            // OnScreenLoaded. The returned copy is spawned but not yet initialized, because its
            // ActivateScreen coroutine finishes a frame later. This path does not check whether an
            // async load is already running.
            ScreenData screenData = GetScreenData(screenId);

            if (screenData._Screen == null) {
                // With no path, nothing is loaded; the error is logged and the method returns
                // null.
                if (screenData._Reference.ResourcePath.IsEmptyOrNull()) {
                    Debug.LogError("ScreenLoader: Cannot load scene with id \"{0}\", because path is not specified!".Format_(screenId));
                }
                else {
                    string resourcePath = screenData._Reference.ResourcePath;
                    ScreenType screen = ResourceLoader.Get().LoadResource<ScreenType>(resourcePath);
                    screenData = OnScreenLoaded(screenId, screen);
                }
            }

            // A copy of another type logs an error and gives null.
            return screenData.GetScreen<ScreenType>();
        }

        /// <summary>
        /// Starts loading of the screen.
        /// </summary>
        /// <typeparam name="ScreenType"></typeparam>
        /// <param name="screenId"></param>
        /// <param name="blockGui"></param>
        /// <param name="onLoadingFinished"></param>
        public void LoadAsync<ScreenType>(ScreenId screenId, bool blockGui, OnLoadingFinished<ScreenType> onLoadingFinished) where ScreenType : ScreenBase
        {
            // Merges requests per id. A spawned screen is returned at once; otherwise the callback
            // is queued, and a resource load starts only if none is running.
            ScreenData screenData = GetScreenData(screenId);

            // _Screen is set as soon as the copy is spawned, so a request in that same frame gets
            // it before EndInitialization has run.
            if (screenData._Screen != null) {
                // Screen is already loaded.

                if (onLoadingFinished != null) {
                    onLoadingFinished(screenData.GetScreen<ScreenType>());
                }
            }
            else {
                // Screen hasn't been loaded.

                if (onLoadingFinished != null) {
                    // Wrapped so the callback receives the screen cast from ScreenBase. It is
                    // added to this local copy of the record, which each branch below writes back.
                    screenData._OnLoadingFinished += screen => onLoadingFinished(GetScreen<ScreenType>(screen));
                }

                // Only the first request starts a resource load; later requests add their
                // callbacks to the record.
                if (screenData._LoadingState == LoadingState.NotLoading) {
                    // Loading has not been started jet.
                    screenData._LoadingState = blockGui ? LoadingState.LoadingBlocking : LoadingState.LoadingNotBlocking;
                    // Written back before the load starts, so the record with its state and
                    // callback is already in the dictionary whenever OnScreenLoaded reads it.
                    UpdateScreenData(screenData);

                    string resourcePath = screenData._Reference.ResourcePath;
                    ResourceLoader.OnLoadingFinished<ScreenType> onResourceLoaded = (screen) => OnScreenLoaded(screenId, screen);
                    ResourceLoader.Get().LoadResourceAsync(resourcePath, onResourceLoaded, true);
                }
                else if (blockGui) {
                    // Loading is started and gui has to be blocked.
                    screenData._LoadingState = LoadingState.LoadingBlocking;
                    // Raises a running non-blocking load to blocking. A blocking load is never
                    // lowered by a later non-blocking request, because the else branch leaves the
                    // state as it is.
                    UpdateScreenData(screenData);
                }
                else {
                    // Loading is started, store the added callback.
                    UpdateScreenData(screenData);
                }
            }
        }

        /// <summary>
        /// Starts loading of the screen and blocks GUI.
        /// </summary>
        /// <typeparam name="ScreenType"></typeparam>
        /// <param name="screenId"></param>
        /// <param name="onLoadingFinished"></param>
        public void LoadAsync<ScreenType>(ScreenId screenId, OnLoadingFinished<ScreenType> onLoadingFinished) where ScreenType : ScreenBase
        {
            LoadAsync(screenId, true, onLoadingFinished);
        }

        /// <summary>
        /// Starts loading of the screen and blocks GUI.
        /// Screen is opened once it is loaded.
        /// </summary>
        /// <typeparam name="ScreenType"></typeparam>
        /// <param name="screenId"></param>
        public void LoadAndOpenAsync<ScreenType>(ScreenId screenId) where ScreenType : ScreenBase
        {
            // OpenScreenOnLoad ignores null, so a failed load opens nothing.
            LoadAsync<ScreenType>(screenId, OpenScreenOnLoad);
        }

        /// <summary>
        /// Gets screen if it's loaded, otherwise null.
        /// </summary>
        /// <typeparam name="ScreenType"></typeparam>
        /// <param name="screenId"></param>
        /// <returns></returns>
        public ScreenType GetLoaded<ScreenType>(ScreenId screenId) where ScreenType : ScreenBase
        {
            // An unknown id logs an error and gives null, as does a screen that has not been
            // spawned.
            return GetScreenData(screenId).GetScreen<ScreenType>();
        }

        #endregion // Methods -> Public

        #region Unity Methods

        /// <summary>
        /// A second loader logs an error and returns here, so only the first one builds the
        /// dictionary and hooks the policy.
        /// </summary>
        protected void Awake()
        {
            if (_Instance == null) {
                _Instance = this;
            }
            else {
                Debug.LogError("ScreenLoader: Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            _ScreenParentManager = gameObject.GetOrAddComponent<ScreenParentManager>();

            BuildScreenDictionary();
            _LoadedScreensPolicy.Initialize();
            _LoadedScreensPolicy._DestroyScreen += DestroyScreen;
            // Called even when the reference list is empty, so the screen block and
            // IsLoadingScreen get their starting values.
            UpdateBlockingGui();
        }

        protected void OnDestroy()
        {
            _LoadedScreensPolicy.Deinitialize();
            _LoadedScreensPolicy._DestroyScreen -= DestroyScreen;

            // The null check covers a scheduler that is no longer available during teardown.
            UnscheduleUnloadUnusedAssets();
        }

        #endregion // Unity Methods

        #region Methods -> Private -> Static

        private static void OpenScreenOnLoad<ScreenType>(ScreenType screen) where ScreenType : ScreenBase
        {
            if (screen != null) {
                screen.OpenScreen();
            }
        }

        /// <summary>
        /// The "as" cast gives null for a null screen without logging; a screen of another type
        /// logs an error and also gives null.
        /// </summary>
        private static ScreenType GetScreen<ScreenType>(ScreenBase screen) where ScreenType : ScreenBase
        {
            ScreenType result = screen as ScreenType;

            if (screen != null && result == null) {
                Debug.LogError(TAG + "Screen's \"{0}\" type \"{1}\" is not expected type \"{2}\"!".Format_(screen, screen.GetType(), typeof(ScreenType)));
            }

            return result;
        }

        #endregion // Methods -> Private -> Static

        #region Methods -> Private

        /// <summary>
        /// Called through the policy's _DestroyScreen event. A visible screen is only logged and
        /// kept. In both cases an unload of unused assets is scheduled.
        /// </summary>
        private void DestroyScreen(ScreenBase screen)
        {
            if (screen.IsVisible) {
                Debug.LogError(TAG + "Cannot destoy visible screen \"{0}\"!".Format_(screen), screen);
            }
            else {
                ScreenData screenData;

                // Clearing _Screen lets the next load of this id spawn a new copy from the prefab.
                if (FindScreenData(screen, out screenData)) {
                    screenData._Screen = null;
                    UpdateScreenData(screenData);
                }

                _ScreenParentManager.OnScreenRemoved(screen);
                _LoadedScreensPolicy.OnScreenDestroyed(screen);

                Destroy(screen.gameObject);
            }

            ScheduleUnloadUnusedAssets();
        }

        /// <summary>
        /// Records are stored by id through the indexer, so when the list holds the same id twice,
        /// the later reference replaces the earlier one.
        /// </summary>
        private void BuildScreenDictionary()
        {
            _Screens.Clear();

            if (_ScreenReferences != null) {
                for (int i = 0; i < _ScreenReferences._ScreenReferences.Count; i++) {
                    ScreenReference screenReference = _ScreenReferences._ScreenReferences[i];
                    UpdateScreenData(new ScreenData(screenReference));
                }
            }
        }

        /// <summary>
        /// An unknown id logs an error and gets a fresh record that is not stored. A caller that
        /// writes it back through UpdateScreenData, such as LoadAsync or OnScreenLoaded, then adds
        /// that id to the dictionary.
        /// </summary>
        private ScreenData GetScreenData(ScreenId screenId)
        {
            ScreenData screenData;

            if (!_Screens.TryGetValue(screenId, out screenData)) {
                Debug.LogError(TAG + "Trying to get screen data with id \"{0}\" which are not in database!".Format_(screenId));
                screenData = new ScreenData(new ScreenReference(screenId));
            }

            return screenData;
        }

        /// <summary>
        /// Linear search by instance over all records. When nothing matches, screenData is a
        /// default record and an error is logged.
        /// </summary>
        private bool FindScreenData(ScreenBase screen, out ScreenData screenData)
        {
            screenData = new ScreenData();
            bool found = false;

            foreach (KeyValuePair<ScreenId, ScreenData> screenDataPair in _Screens) {
                if (screenDataPair.Value._Screen == screen) {
                    screenData = screenDataPair.Value;
                    found = true;
                    break;
                }
            }

            if (!found) {
                Debug.LogError(TAG + "Couldn't find screen \"{0}\"!".Format_(screen), screen);
            }

            return found;
        }

        /// <summary>
        /// The only write path for records. Because ScreenData is a struct, every change has to
        /// pass through here to take effect, and each call rescans all records to refresh the block
        /// and loading flag.
        /// </summary>
        private void UpdateScreenData(ScreenData screenData)
        {
            _Screens[screenData._Reference.ScreenId] = screenData;
            UpdateBlockingGui();
        }

        /// <summary>
        /// Example: one record LoadingNotBlocking and one LoadingBlocking give blockGui true and
        /// isLoadingScreen true. With only the first record the block is off, but IsLoadingScreen
        /// stays true.
        /// </summary>
        private void UpdateBlockingGui()
        {
            bool blockGui = false;
            bool isLoadingScreen = false;

            foreach (KeyValuePair<ScreenId, ScreenData> pair in _Screens) {
                ScreenData screenData = pair.Value;
                blockGui = blockGui || screenData._LoadingState == LoadingState.LoadingBlocking;

                isLoadingScreen = isLoadingScreen ||
                    screenData._LoadingState == LoadingState.LoadingBlocking ||
                    screenData._LoadingState == LoadingState.LoadingNotBlocking;
            }

            _ScreenBlock.SetActive(blockGui);

            // The property and its callback change only on a real transition, not on every update.
            if (IsLoadingScreen != isLoadingScreen) {
                IsLoadingScreen = isLoadingScreen;

                if (_OnIsLoadingScreenChanged != null) {
                    _OnIsLoadingScreenChanged(IsLoadingScreen);
                }
            }
        }

        private ScreenData OnScreenLoaded(ScreenId screenId, ScreenBase screenPrefab)
        {
            ScreenData screenData = GetScreenData(screenId);

            // The state is reset and the pending chain is taken out before any callback runs, so a
            // callback that requests this screen again starts a new load with an empty chain.
            screenData._LoadingState = LoadingState.NotLoading;
            OnLoadingFinished<ScreenBase> onLoadingFinished = screenData._OnLoadingFinished;
            screenData._OnLoadingFinished = null;

            // Failure: the record goes back to NotLoading, so a later request can retry, and the
            // pending callbacks receive null.
            if (screenPrefab == null) {
                Debug.LogError(TAG + "Failed to load screen with id {0}!".Format_(screenId));
                UpdateScreenData(screenData);

                if (onLoadingFinished != null) {
                    onLoadingFinished(screenPrefab);
                }
            }
            else {
                if (screenData._Screen == null) {
                    // The prefab is disabled and deactivated only around Instantiate, so the copy
                    // starts inactive and its Awake does not run yet. The prefab's own flags are
                    // then restored.
                    bool screenPrefabIsEnabled = screenPrefab.enabled;
                    bool screenPrefabIsActive = screenPrefab.gameObject.activeSelf;

                    screenPrefab.enabled = false;
                    screenPrefab.gameObject.SetActive(false);
                    GameObject screenObject = GameObject.Instantiate(screenPrefab.gameObject);

                    screenPrefab.enabled = screenPrefabIsEnabled;
                    screenPrefab.gameObject.SetActive(screenPrefabIsActive);

                    // The ScreenBase is taken from the copy's root object.
                    screenData._Screen = screenObject.GetComponent<ScreenBase>();
                    _ScreenParentManager.OnScreenAdded(screenData._Screen);
                    _LoadedScreensPolicy.OnScreenSpawned(screenData._Screen);

                    UpdateScreenData(screenData);
                    ScheduleUnloadUnusedAssets();

                    // Pending callbacks are passed to the coroutine, so they run only after
                    // EndInitialization and the policy's activation notice.
                    StartCoroutine(ActivateScreen(screenData._Screen, onLoadingFinished));
                }
                else {
                    // A copy already exists, for example one made meanwhile by the synchronous
                    // Load, so no second instance is made and callbacks get the existing one.
                    if (onLoadingFinished != null) {
                        onLoadingFinished(screenData._Screen);
                    }
                }
            }

            return screenData;
        }

        /// <summary>
        /// BeginInitialization and EndInitialization are split by one frame through yield return
        /// null. After that the policy and the callbacks are notified.
        /// </summary>
        private IEnumerator ActivateScreen(ScreenBase screen, OnLoadingFinished<ScreenBase> onLoadingFinished)
        {
            // Delay for [Pre]Initialize methods to be called for all components.
            screen.BeginInitialization();
            yield return null;

            screen.EndInitialization();
            _LoadedScreensPolicy.OnScreenActivated(screen);

            if (onLoadingFinished != null) {
                onLoadingFinished(screen);
            }
        }

        /// <summary>
        /// Only one unload is pending at a time. Spawns and destroys during the delay do not
        /// reschedule it, so the first scheduled time stands.
        /// </summary>
        private void ScheduleUnloadUnusedAssets()
        {
            ActionScheduler actionScheduler = ActionScheduler.Get();

            if (!actionScheduler.ContainsAction(UnloadUnusedAssets)) {
                actionScheduler.ScheduleAction(UnloadUnusedAssets, _DelayToUnloadUnusedAssets);
            }
        }

        private void UnscheduleUnloadUnusedAssets()
        {
            ActionScheduler actionScheduler = ActionScheduler.Get();
            if (actionScheduler != null) {
                actionScheduler.RemoveAction(UnloadUnusedAssets);
            }
        }

        private void UnloadUnusedAssets()
        {
            ResourceLoader.Get().UnloadUnusedAssets();
        }

        #endregion // Methods -> Private
    }
}
