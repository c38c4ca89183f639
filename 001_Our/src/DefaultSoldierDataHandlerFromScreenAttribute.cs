namespace Our {
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Attribute used to obtain a reference to default <see cref="SoldierStaticData"/> handler from ParentScreens.
    /// </summary>
    public class DefaultSoldierDataHandlerFromScreenAttribute : PropertyAttribute {
        /// <summary>
        /// Prefix for log messages; kept for consistency with the other attributes in this
        /// namespace.
        /// </summary>
        private const string TAG = "DefaultSoldierDataHandlerFromScreenAttribute: ";
        /// <summary>
        /// Gets a value indicating whether the default <see cref="SoldierStaticData"/> value should be set even though the old value is not <c>null</c>.
        /// </summary>
        /// <value><c>true</c> if the default data should be set even though the old value is not <c>null</c>; otherwise, <c>false</c>.</value>
        public bool ForceDataChange { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="Our.DefaultSoldierDataHandlerFromScreenAttribute"/> class where <see cref="ForceDataChange"/>
        ///  is by default <c>false</c>.
        /// </summary>
        public DefaultSoldierDataHandlerFromScreenAttribute() {
            ForceDataChange = false;
        }
        /// <summary>
        /// Sets ForceDataChange from the argument; pass true to overwrite a soldier handler
        /// reference that is already set, otherwise only a null reference receives the default.
        /// </summary>
        public DefaultSoldierDataHandlerFromScreenAttribute(bool forceDataChange) {
            ForceDataChange = forceDataChange;
        }
    }
}
