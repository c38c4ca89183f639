namespace Our.UI {
    using UnityEngine;

    /// <summary>
    /// Dynamic screen component used for GameObjects that are child objects to the screen but are not children of any dynamic components.
    /// </summary>
    public class DynamicScreenComponent : DynamicScreenComponentBase {
        private const string TAG = "DynamicScreenComponent: ";
        /// <summary>
        /// Calls the <see cref="_OnScreenOpened"/> delegate.
        /// </summary>
        override protected void OnScreenOpened() {
            // Each override only forwards to its public delegate, so child components registered
            // on this one receive the parent screen's events in the same order the screen raises
            // them.
            if (_OnScreenOpened != null) { _OnScreenOpened(); }
        }
        /// <summary>
        /// Calls the <see cref="_OnScreenOpening"/> delegate.
        /// </summary>
        override protected void OnScreenOpening() {
            if (_OnScreenOpening != null) { _OnScreenOpening(); }
        }
        /// <summary>
        /// Calls the <see cref="_OnScreenClosed"/> delegate.
        /// </summary>
        override protected void OnScreenClosed() {
            if (_OnScreenClosed != null) { _OnScreenClosed(); }
        }
        /// <summary>
        /// Calls the <see cref="_OnScreenClosing"/> delegate.
        /// </summary>
        override protected void OnScreenClosing() {
            if (_OnScreenClosing != null) { _OnScreenClosing(); }
        }
        /// <summary>
        /// Calls the <see cref="_OnScreenBecameVisible"/> delegate.
        /// </summary>
        override protected void OnScreenBecameVisible() {
            // Forwarded visibility events let nested dynamic components react without finding the
            // screen themselves; a null delegate is skipped so an unsubscribed component costs
            // nothing.
            if (_OnScreenBecameVisible != null) { _OnScreenBecameVisible(); }
        }
        /// <summary>
        /// Calls the <see cref="_OnScreenBecameInvisible"/> delegate.
        /// </summary>
        override protected void OnScreenBecameInvisible() {
            if (_OnScreenBecameInvisible != null) { _OnScreenBecameInvisible(); }
        }
    }
}
