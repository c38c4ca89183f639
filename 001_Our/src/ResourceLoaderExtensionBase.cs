using UnityEngine;
using System;

namespace Our
{
    /// <summary>
    /// Hooks for a resource cache; every method is a no-op by default, so subclasses override only
    /// what they need.
    /// </summary>
    public abstract class ResourceLoaderExtensionBase : MonoBehaviour
    {
        #region Constants -> Private

        private const string TAG = "ResourceLoaderExtensionBase: ";

        #endregion // Constants -> Private

        #region Methods -> Public -> Virtual

        /// <summary>
        /// Called after added cached resource.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <param name="resource"></param>
        public virtual void OnAddedCachedResource(string resourcePath, UnityEngine.Object resource)
        {
        }

        /// <summary>
        /// Called after removed cached resource.
        /// </summary>
        /// <param name="resourcePath"></param>
        public virtual void OnRemovedCachedResource(string resourcePath)
        {
        }

        /// <summary>
        /// Called to clear the cache.
        /// </summary>
        public virtual void CleanCache()
        {
        }

        /// <summary>
        /// Tries to get resource.
        /// Returns null when resource is not cached.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <returns></returns>
        public virtual UnityEngine.Object TryGetResource(string resourcePath, Type resourceType)
        {
            // Null means not cached, so callers fall back to loading the resource.
            return null;
        }

        #endregion // Methods -> Public -> Virtual
    }
}
