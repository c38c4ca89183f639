/*
 * Inspector attribute for fields that can carry an optional required type, which is read back
 * through RequiredType.
 */
using System;
using UnityEngine;

namespace Our
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ResourceReferenceAttribute : PropertyAttribute
    {
        #region Constants -> Private

        private const string TAG = "ResourceReferenceAttribute: ";

        #endregion // Constants -> Private

        #region Constructors

        public ResourceReferenceAttribute()
        {
            RequiredType = null;
        }

        public ResourceReferenceAttribute(Type requiredType)
        {
            RequiredType = requiredType;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Set only by the constructors, so it is fixed once the attribute is built; it is null
        /// when no type is given.
        /// </summary>
        public Type RequiredType { get; private set; }

        #endregion // Properties
    }
}
