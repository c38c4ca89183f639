using System;
using UnityEngine;
using UnityEngine.Events;

namespace Our.UI
{
    /// <summary>
    /// Reference to screen with support for multithreaded loading.
    /// </summary>
    /// <typeparam name="ScreenType"></typeparam>
    public struct RuntimeScreenReference<ScreenType> where ScreenType : ScreenBase
    {
        #region Constants

        /// <summary>
        /// Holds only the id, so copies are cheap and all state lives in the ScreenLoader
        /// singleton.
        /// </summary>
        private const string TAG = "RuntimeScreenReference: ";

        #endregion // Constants

        #region Fields

        ScreenId _ScreenId;

        #endregion // Fields

        #region Constructors

        public RuntimeScreenReference(ScreenId screenId)
        {
            _ScreenId = screenId;
        }

        #endregion // Constructors

        #region Properties

        public bool IsEmpty
        {
            get { return _ScreenId.IsEmpty; }
        }

        #endregion // Properties

        #region Methods -> Static

        /// <summary>
        /// Uses the id that ScreenId.Default derives from the screen type.
        /// </summary>
        public static RuntimeScreenReference<ScreenType> DefaultId()
        {
            return new RuntimeScreenReference<ScreenType>(ScreenId.Default(typeof(ScreenType)));
        }

        #endregion // Methods -> Static

        #region Methods

        /// <summary>
        /// Returns true if screen can be loaded from \see{ScreenLoader}.
        /// </summary>
        /// <returns></returns>
        public bool CanLoad()
        {
            // Empty ids are rejected before asking the loader, which would log an error for
            // unknown ids.
            return !IsEmpty && ScreenLoader.Get().ContainsScreen(_ScreenId);
        }

        /// <summary>
        /// Starts screen loading and invokes the callback when done.
        /// </summary>
        /// <param name="onLoaded">Called when loading is finished.</param>
        /// <param name="blockGui"></param>
        public void LoadAsync(ScreenLoader.OnLoadingFinished<ScreenType> onLoaded, bool blockGui)
        {
            // Every call goes through ScreenLoader.Get(), so it requires a loader whose Awake has
            // run.
            ScreenLoader.Get().LoadAsync(_ScreenId, blockGui, onLoaded);
        }

        /// <summary>
        /// Starts screen loading and invokes the callback when done.
        /// Blocks gui from input.
        /// </summary>
        /// <param name="onLoaded">Called when loading is finished.</param>
        public void LoadAsync(ScreenLoader.OnLoadingFinished<ScreenType> onLoaded)
        {
            ScreenLoader.Get().LoadAsync(_ScreenId, onLoaded);
        }

        /// <summary>
        /// Returns loaded screen, or null if it's not loaded.
        /// </summary>
        /// <returns>Loaded screen.</returns>
        public ScreenType GetLoaded()
        {
            return ScreenLoader.Get().GetLoaded<ScreenType>(_ScreenId);
        }

        /// <summary>
        /// Shows the screen when it's loaded.
        /// Blocks gui from input while loading.
        /// </summary>
        public void OpenScreenAsync()
        {
            ScreenLoader.Get().LoadAndOpenAsync<ScreenType>(_ScreenId);
        }

        /// <summary>
        /// Returns true if load is finished, screen is not null and condition is matched.
        /// </summary>
        /// <returns></returns>
        public bool IsLoadedAnd(Predicate<ScreenType> condition)
        {
            ScreenType screen = GetLoaded();
            // The condition is evaluated only for a loaded screen, so it never receives null.
            return screen != null && condition(screen);
        }

        public bool IsLoadedAndOpenedOrOpening()
        {
            return IsLoadedAnd(screen => screen.IsOpenedOrOpening);
        }

        /// <summary>
        /// Calls action and sends loaded screen if load is finised and screen is laoded.
        /// </summary>
        /// <param name="action"></param>
        public void DoIfLoaded(Action<ScreenType> action)
        {
            if (action != null) {
                ScreenType screen = GetLoaded();

                if (screen != null) {
                    action(screen);
                }
            }
        }

        public void CloseIfLoaded()
        {
            // Does nothing if the screen has not been spawned.
            DoIfLoaded(CloseScreen);
        }

        #endregion

        #region Methods -> Private

        private static void CloseScreen(ScreenType screen)
        {
            screen.CloseScreen();
        }

        #endregion // Methods -> Private
    }
}
