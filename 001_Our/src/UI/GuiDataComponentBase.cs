namespace Our.UI {
    using UnityEngine;
    /// <summary>
    /// Base GUI component that uses some kind of data to create a representation in GUI.
    /// </summary>
    public abstract class GuiDataComponentBase : ScreenComponentBase {
        #region Private and proctected variables
        private const string TAG = "GuiDataComponentBase: ";

        /// <summary>
        /// Flag for whether the data setter is in progress.
        /// </summary>
        bool _IsChangingData = false;
        #endregion

        /// <summary>
        /// Gets the data, which can be of any kind.
        /// </summary>
        /// <value>The data.</value>
        public object Data { get; private set; }

        /// <summary>
        /// Returns the GUI component ID prefix used when registering components with IDs.
        /// Allows for registering several child components of the same type in the scene.
        /// </summary>
        /// <value>The component ID prefix.</value>
        protected virtual string ComponentIDPrefix {
            get {
                // Empty by default, so IDs are used as given; override it so several instances of
                // one type register distinct IDs.
                return string.Empty;
            }
        }

        #region API

        /// <summary>
        /// Updates the GUI elements.
        /// </summary>
        /// <param name="forceUpdate">Forcibly update GUI even though sent data has not changed.</param>
        public void SetData(object data, bool forceUpdate) {
            if (_IsChangingData) {
                Debug.LogError(StringExtensions.Format_("{0}Cannot change data while another data change is in progress!", TAG));
                return;
            }

            // Only update data if it has changed or 'forceUpdate' is set to 'true'
            if (this.Data != data || !Application.isPlaying || forceUpdate) {
                try {
                    _IsChangingData = true;

                    if (!CheckDataValidity(data)) {
                        Debug.LogError(StringExtensions.Format_("{0}New data ({1}) is not valid and will be ignored!", TAG, data), gameObject);
                        // Returns inside try so finally still clears the flag; Data keeps its old
                        // value.
                        return;
                    }

                    OnBeforeDataChange();

                    this.Data = data;

                    OnAfterDataChange();

                    DataChanged();
                } finally {
                    _IsChangingData = false;
                }
            }
        }

        /// <summary>
        /// Updates the GUI elements.
        /// </summary>
        public void SetData(object data) {
            SetData(data, false);
        }

        /// <summary>
        /// Should be called when data has been changed using the field.
        /// </summary>
        public void DataChanged() {
            // Outside play mode there is no screen lifecycle, so the components are resolved and
            // rebuilt directly.
            if (!Application.isPlaying) {
                UpdateComponentsWithIDReference();
                RebuildGUI();
                return;
            }

            if (ParentScreen == null) {
                Debug.LogError(StringExtensions.Format_("{0}Not initialized!", TAG), gameObject);
                return;
            }

            // Only update these if the parent screen is active
            if (ParentScreen.IsVisible) {
                RebuildGUI();
            }
        }


        #endregion

        #region private and proctected functions

        /// <summary>
        /// Rebuilds the GUI.
        /// </summary>
        protected abstract void RebuildGUI();

        /// <summary>
        /// Verifies whether the new incoming data e.g. of type <see cref="QuestStaticData"/> has a valid value to set as new right.
        /// If the function returns <c>false</c> the new data value will be ignored and the old value might be used.
        /// </summary>
        /// <returns><c>true</c>, if data validity was checked, <c>false</c> otherwise.</returns>
        /// <param name="data">The data value to check the validity of.</param>
        public virtual bool CheckDataValidity(object data) {
            return true;
        }

        /// <summary>
        /// Called just before new data e.g. of type <see cref="QuestStaticData"/> is replacing the old data.
        /// </summary>
        protected virtual void OnBeforeDataChange() {}

        /// <summary>
        /// Called after new data e.g. of type <see cref="QuestStaticData"/> replaced old data.
        /// </summary>
        protected virtual void OnAfterDataChange() {}

        override protected void OnScreenBecameVisible() {
            base.OnScreenBecameVisible();

            RebuildGUI();
        }

        /// <summary>
        /// Registers the component with a specific ID by setting the <see cref="ComponentsWithID"/> component.
        /// </summary>
        /// <param name="componentID">Component ID to register.</param>
        protected void RegisterComponentWithID<ComponentType>(string componentID) where ComponentType : Component {
            // Register and get must use the same prefix, or lookups miss.
            _ComponentsWithID.RegisterComponent<ComponentType>(ComponentIDPrefix + componentID);
        }

        /// <summary>
        /// Returns the component registered with the specific ID.
        /// </summary>
        protected ComponentType GetRegisteredComponentWithID<ComponentType>(string componentID) where ComponentType : Component {
            return _ComponentsWithID.GetRegisteredComponent<ComponentType>(ComponentIDPrefix + componentID);
        }
        #endregion
    }
}
