using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our
{
    /// <summary>
    /// Loads resource for a given target and resource type and settes resource data with set method.
    /// </summary>
    /// <typeparam name="TargetType"></typeparam>
    /// <typeparam name="ResourceType"></typeparam>
    public abstract class ResourceLoaderAndSetterBase<TargetType, ResourceType> : MonoBehaviour
        where TargetType : Component
        where ResourceType : UnityEngine.Object
    {
        #region Constants -> Private

        private const string TAG = "ResourceLoaderAndSetterBase: ";

        #endregion // Constants -> Private

        #region Constants -> Public

        /// <summary>
        /// Default value for \see{setEmptyIfDisabled} parameter in Load method.
        /// </summary>
        public const bool _DefaultSetEmptyIfDisabled = true;

        #endregion // Constants -> Public

        #region Fields -> Serialized -> Private

        /// <summary>
        /// Assigned to the target while its load is pending, and when the target is inactive at
        /// load time and the entry asks for it.
        /// </summary>
        [SerializeField] ResourceType _EmptyResource = null;

        #endregion // FIelds -> Serialized -> Private

        #region Methods -> Protected -> Abstract

        /// <summary>
        /// Sets value with resource to the target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="resource"></param>
        protected abstract void SetValue(TargetType target, ResourceType resource);

        #endregion // Methods -> Protected -> Abstract

        #region Structs -> Private

        /// <summary>
        /// Pending request for one target; at most one entry per target exists in the list, so a
        /// newer Load replaces the reference of an older one.
        /// </summary>
        struct LoadedData
        {
            #region Fields -> Public

            public TargetType _Target;
            public ResourceReference _ResourceReference;
            public bool _SetEmptyIfDisabled;

            #endregion // Fields -> Public
        }

        #endregion // Structs -> Private

        #region Fields -> Private -> InEditor

        /// <summary>
        /// Entries are removed only when the callback for the latest reference of their target
        /// arrives.
        /// </summary>
        private List<LoadedData> _LoadingResources = new List<LoadedData>();

        #endregion // Fields -> Private -> InEditor

        #region Methods -> Public

        /// <summary>
        /// Starts to load a resource and setts it's value to the target.
        /// If resource couldn't be loaded, empty resource is setted.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="resourceReference"></param>
        /// <param name="setEmptyIfDisabled">If true, empty resource is setted when the target is disabled and resource is loaded</param>
        /// <param name="isBlocking"></param>
        public void Load(TargetType target, ResourceReference resourceReference, bool setEmptyIfDisabled, bool isBlocking)
        {
            // A null target could never be matched later, so the request is refused before
            // anything is stored.
            if (target == null) {
                Debug.LogError(TAG + ("Cannot start loading resource (\"{0}\") to null target!".Format_(typeof(ResourceType))));
                return;
            }

            int loadingResourceIndex = IndexOf(target);
            LoadedData loadedData;
            bool startedToLoad = false;

            // Reusing the entry means a second Load on the same target overwrites the pending
            // reference, so the earlier callback no longer matches and is ignored.
            if (loadingResourceIndex.IsValidIndex()) {
                // Data for target already exists.
                loadedData = _LoadingResources[loadingResourceIndex];
            }
            else {
                // New data have to be set.
                loadedData = new LoadedData();
                loadedData._Target = target;
                startedToLoad = true;
            }

            // LoadedData is a struct, so the modified copy has to be written back into the list
            // below.
            loadedData._ResourceReference = resourceReference;
            loadedData._SetEmptyIfDisabled = setEmptyIfDisabled;

            if (loadingResourceIndex.IsValidIndex()) {
                // Set modified data.
                _LoadingResources[loadingResourceIndex] = loadedData;
            }
            else {
                // Set new data.
                _LoadingResources.Add(loadedData);
            }

            // Load resource also if resource path is not specified.
            resourceReference.LoadAsync<ResourceType>((resource) => OnLoadedResource(resourceReference, target, resource), isBlocking);

            // Check does data exist for loading. If not finished loading synchronously, data still exists, so set empty resource to target.
            if (startedToLoad) {
                // If the load finished synchronously inside LoadAsync, OnLoadedResource already
                // removed the entry and the empty resource must not overwrite the loaded one.
                loadingResourceIndex = IndexOf(target);

                if (loadingResourceIndex.IsValidIndex()) {
                    loadedData = _LoadingResources[loadingResourceIndex];
                    // Only a first request for a target shows the empty resource; a repeated
                    // request keeps whatever the target currently displays.
                    SetValue(loadedData._Target, _EmptyResource);
                }
            }
        }

        /// <summary>
        /// Starts to load a resource and setts it's value to the target.
        /// If resource couldn't be loaded, empty resource is setted.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="resourceReference"></param>
        /// <param name="setEmptyIfDisabled">If true, empty resource is setted when the target is disabled and resource is loaded</param>
        public void Load(TargetType target, ResourceReference resourceReference, bool setEmptyIfDisabled)
        {
            Load(target, resourceReference, setEmptyIfDisabled, false);
        }

        /// <summary>
        /// Starts to load a resource and setts it's value to the target.
        /// If resource couldn't be loaded, empty resource is setted.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="resourceReference"></param>
        public void Load(TargetType target, ResourceReference resourceReference)
        {
            Load(target, resourceReference, _DefaultSetEmptyIfDisabled);
        }

        #endregion // Methods -> Public

        #region Methods -> Private

        /// <summary>
        /// Callback for one request; it may arrive after a newer request for the same target, which
        /// is why the reference is compared before applying.
        /// </summary>
        private void OnLoadedResource(ResourceReference resourceReference, TargetType target, ResourceType resource)
        {
            int loadingResourceIndex = IndexOf(target);

            if (loadingResourceIndex.IsValidIndex()) {
                LoadedData loadedData = _LoadingResources[loadingResourceIndex];

                // Runs even for a stale callback, so an inactive target is reset to empty each
                // time any of its loads finishes.
                if (loadedData._SetEmptyIfDisabled && loadedData._Target != null && !loadedData._Target.gameObject.activeInHierarchy) {
                    SetValue(loadedData._Target, _EmptyResource);
                }

                // Only the latest request for the target is applied and cleared; earlier ones
                // leave the entry in place.
                if (loadedData._ResourceReference == resourceReference) {
                    // The target component may have been destroyed while loading; Unity's null
                    // check catches that.
                    if (loadedData._Target != null && !(loadedData._SetEmptyIfDisabled && !loadedData._Target.gameObject.activeInHierarchy)) {
                        SetValue(loadedData._Target, resource);
                    }

                    // Index is still valid here because nothing between the lookup and this
                    // removal changes the list.
                    _LoadingResources.RemoveAt(loadingResourceIndex);
                }
            }
        }

        private int IndexOf(TargetType target)
        {
            int index = IntExtensions._InvalidIndex;

            // Stops at the first match; returns -1 when the target has no pending load.
            for (int idx = 0; !index.IsValidIndex() && idx < _LoadingResources.Count; idx++) {
                if (_LoadingResources[idx]._Target == target) {
                    index = idx;
                }
            }

            return index;
        }

        #endregion // Methods -> Private
    }
}
