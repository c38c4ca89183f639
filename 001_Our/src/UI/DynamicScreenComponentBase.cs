namespace Our.UI {
    using UnityEngine;

    /// <summary>
    /// Base class for dynamic screen component.
    /// </summary>
    /// <remarks>
    /// A dynamic screen component can be a child object to another dynamic screen component or screen.
    /// </remarks>
    public abstract class DynamicScreenComponentBase : MonoBehaviour {
        private const string TAG = "DynamicScreenComponentBase: ";

        /// <summary>
        /// Delegate for when a component updates its parent screen reference.
        /// </summary>
        /// <remarks>
        /// The callback will be called when the reference to the parent screen is updated.
        /// This can happen when the object is a child to another dynamic screen component.
        /// </remarks>
        public delegate void OnUpdatedParentScreenReferenceDelegate(ScreenBase parentScreen);

        /// <summary>
        /// Gets the first parent screen in the hierarchy.
        /// </summary>
        /// <value>Reference to first screen in hierarchy; <c>null</c> if no screen is parent.</value>
        public ScreenBase ParentScreen { get; private set; }

        /// <summary>
        /// Gets the first dynamic screen component parent in the hierarchy.
        /// </summary>
        /// <value>Reference to first dynamic screen component parent; <c>null</c> if no screen is parent.</value>
        public DynamicScreenComponentBase ParentComponent { get; private set; }

        /// <summary>
        /// Raised with the screen reference once it is known, so child components that registered
        /// before the screen was found can pick it up later.
        /// </summary>
        public OnUpdatedParentScreenReferenceDelegate _OnUpdatedParentScreenReference;
        public UiOpenedDelegate _OnScreenOpened;
        public UiOpeningDelegate _OnScreenOpening;
        public UiClosingDelegate _OnScreenClosing;
        public UiClosedDelegate _OnScreenClosed;
        public UiBecameVisible _OnScreenBecameVisible;
        public UiBecameInvisible _OnScreenBecameInvisible;

        /// <summary>
        /// Calls the <see cref="UpdateParentScreenReference(bool)"/> function without calling screen events.
        /// </summary>
        protected void Awake() {
            // Awake only links to the parent without firing events, because the screen state may
            // not be settled yet; Start repeats the lookup with events enabled.
            UpdateParentScreenReference(false);
        }

        /// <summary>
        /// Calls the <see cref="UpdateParentScreenReference(bool)"/> function for the first frame update.
        /// </summary>
        protected void Start() {
            // The early return in UpdateParentScreenReference makes this a no-op for the link
            // itself when Awake already found a parent, but the current screen state is still
            // replayed here.
            bool linkedInAwake = ParentScreen != null || ParentComponent != null;
            UpdateParentScreenReference(true);
            if (linkedInAwake && ParentScreen != null) {
                CallScreenEventsByCurrentScreenState();
            }
        }

        /// <summary>
        /// Calls the <see cref="ClearParentScreen()"/> function.
        /// </summary>
        protected void OnDestroy() {
            ClearParentScreen();
        }

        /// <summary>
        /// Updates the parent screen reference when a component moves in the hierarchy.
        /// </summary>
        protected void OnTransformParentChanged() {
            // Because of the early return, a component that already has a parent keeps its old
            // subscriptions after a reparent; only a component with no parent yet gets linked
            // here.
            UpdateParentScreenReference(true);
        }

        /// <summary>
        /// Called when the parent screen is opened.
        /// </summary>
        abstract protected void OnScreenOpened();

        /// <summary>
        /// Called when the parent screen is opening.
        /// </summary>
        abstract protected void OnScreenOpening();

        /// <summary>
        /// Called when the parent screen is closed.
        /// </summary>
        abstract protected void OnScreenClosed();

        /// <summary>
        /// Called when the parent screen is closing.
        /// </summary>
        abstract protected void OnScreenClosing();

        /// <summary>
        /// Called when the parent screen have become visible.
        /// </summary>
        abstract protected void OnScreenBecameVisible();

        /// <summary>
        /// Called when the parent screen have become invisible.
        /// </summary>
        abstract protected void OnScreenBecameInvisible();

        /// <summary>
        /// Updates the parent screen reference by looking at its parent objects until a screen or a dynamic screen component is found.
        /// </summary>
        /// <param name="callScreenEvents">If set to <c>true</c> call screen events.</param>
        private void UpdateParentScreenReference(bool callScreenEvents) {
            // Check which screen this object is a child to, if any
            // Look up the hierarchy until a screen is found
            if (ParentScreen != null || ParentComponent != null) {
                // Linking runs at most once; without this guard a second call would add every
                // handler again and events would fire twice.
                return;
            }

            // Starts at this transform itself, so a screen on the same GameObject counts as the
            // parent; the loop stops at the first screen or dynamic component found, or at the
            // root.
            for (Transform parent = transform; (ParentScreen == null) && (ParentComponent == null) && (parent != null); parent = parent.parent) {
                ParentScreen = parent.GetComponent<ScreenBase>();
                if (ParentScreen != null) {
                    // Register to screen level delegates
                    ParentScreen._OnScreenOpened += OnScreenOpened;
                    ParentScreen._OnScreenOpening += OnScreenOpening;
                    ParentScreen._OnScreenClosed += OnScreenClosed;
                    ParentScreen._OnScreenClosing += OnScreenClosing;
                    ParentScreen._OnScreenBecameVisible += OnScreenBecameVisible;
                    ParentScreen._OnScreenBecameInvisible += OnScreenBecameInvisible;

                    SetParentScreen(ParentScreen);
                } else {
                    DynamicScreenComponentBase parentComponent = parent.GetComponent<DynamicScreenComponentBase>();
                    // Excludes this component, since the walk starts on its own GameObject and
                    // would otherwise subscribe it to itself.
                    if (parentComponent != null && parentComponent != this) {
                        ParentComponent = parentComponent;
                        // Register to dynamic screen component level delegates
                        ParentComponent._OnScreenOpened += OnScreenOpened;
                        ParentComponent._OnScreenOpening += OnScreenOpening;
                        ParentComponent._OnScreenClosed += OnScreenClosed;
                        ParentComponent._OnScreenClosing += OnScreenClosing;
                        ParentComponent._OnScreenBecameVisible += OnScreenBecameVisible;
                        ParentComponent._OnScreenBecameInvisible += OnScreenBecameInvisible;

                        // The parent component may not have found its screen yet, for example when
                        // its Awake has not run, so this waits for its update event instead.
                        if (ParentComponent.ParentScreen == null) {
                            // Register to when parent component updates
                            ParentComponent._OnUpdatedParentScreenReference += SetParentScreen;
                        } else {
                            SetParentScreen(ParentComponent.ParentScreen);
                        }
                    }
                }
            }

            // Replays the screen's current state so a component added while the screen is already
            // open or visible still gets the opening, opened and visible calls.
            if (callScreenEvents && ParentScreen != null) {
                // Make sure all events are called according to what state the screen is in
                // Useful for instance when a child object to a screen is added when the screen is opened
                CallScreenEventsByCurrentScreenState();
            }
        }

        /// <summary>
        /// Sets reference to parent screen and calls event.
        /// </summary>
        /// <param name="parentScreen">Parent screen.</param>
        private void SetParentScreen(ScreenBase parentScreen) {
            ParentScreen = parentScreen;

            if (_OnUpdatedParentScreenReference != null) { _OnUpdatedParentScreenReference(parentScreen); }
        }

        /// <summary>
        /// Should be called after <see cref="UpdateParentScreenReference(bool)"/> has been called.
        /// Makes sure all events are called according to what state the screen is in.
        /// Useful for instance when a child object to a screen is added when the screen is opened.
        /// </summary>
        private void CallScreenEventsByCurrentScreenState() {
            // Opening is always sent before Opened so listeners see the same sequence a live open
            // produces.
            if (ParentScreen.IsOpenedOrOpening) {
                OnScreenOpening();
                if (ParentScreen.CurrentScreenState == ScreenState.Opened) {
                    OnScreenOpened();
                }
            } else if (ParentScreen.CurrentScreenState == ScreenState.Closing) {
                // A screen that is already closing gets an Opening before the Closing so listeners
                // never see a close without an open.
                OnScreenOpening();
                OnScreenClosing();
            }

            if (ParentScreen.IsVisible) {
                OnScreenBecameVisible();
            }
        }

        /// <summary>
        /// Clears the parent screen reference by removing delegates.
        /// </summary>
        private void ClearParentScreen() {
            // Unsubscribes from whichever parent was linked so a destroyed component is not called
            // by a screen that outlives it.
            if (ParentScreen != null) {
                ParentScreen._OnScreenOpened -= OnScreenOpened;
                ParentScreen._OnScreenOpening -= OnScreenOpening;
                ParentScreen._OnScreenClosed -= OnScreenClosed;
                ParentScreen._OnScreenClosing -= OnScreenClosing;
                ParentScreen._OnScreenBecameVisible -= OnScreenBecameVisible;
                ParentScreen._OnScreenBecameInvisible -= OnScreenBecameInvisible;
            }
            if (ParentComponent != null) {
                ParentComponent._OnScreenOpened -= OnScreenOpened;
                ParentComponent._OnScreenOpening -= OnScreenOpening;
                ParentComponent._OnScreenClosed -= OnScreenClosed;
                ParentComponent._OnScreenClosing -= OnScreenClosing;
                ParentComponent._OnScreenBecameVisible -= OnScreenBecameVisible;
                ParentComponent._OnScreenBecameInvisible -= OnScreenBecameInvisible;
            }
        }
    }
}
