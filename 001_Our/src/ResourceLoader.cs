/*
 * Loads Unity Resources by path through a single scene-wide instance. Repeat requests are served
 * from a cache of weak references, or from child extension components, before Resources is
 * touched. Only one Unity async operation, a load or an asset unload, runs at a time. While one is
 * pending, uncached async loads wait in _Requests and unload requests are recorded as flags, and
 * finished coroutines hand over to CheckPendingRequests to start the next. Blocking requests drive
 * two screen blocks: one for queued requests and one for the load in progress.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;


namespace Our
{
  public class ResourceLoader : MonoBehaviour
  {
    #region Structures.

    /// <summary>
    /// In CheckPendingRequests, a High unload runs before any queued load, while a Low unload waits
    /// until the queue is empty.
    /// </summary>
    private enum UnloadPriority
    {
      High,
      Low
    }

    #endregion // Structures.


    #region Public members.

    /// <summary>
    /// The loaded resource arrives as null when the path is empty, the load fails, or the result
    /// has the wrong type.
    /// </summary>
    public delegate void OnLoadingFinished<ObjectType>(ObjectType loadedResource) where ObjectType : UnityEngine.Object;

    public const bool _DefaultIsBlocking = false;

    #region Loading one object.
    
    /// <summary>
    /// Synchronous path. A cached object of ObjectType or a subtype is returned first. A result
    /// from Resources.Load is neither cached nor reported to extensions.
    /// </summary>
    public ObjectType LoadResource<ObjectType>(string resourcePath) where ObjectType : UnityEngine.Object
    {
      var resource = GetCached(resourcePath, typeof(ObjectType)) as ObjectType;
      
      return (resource != null
        ? resource
        : Resources.Load<ObjectType>(resourcePath));
    }

    public UnityEngine.Object LoadResource(string resourcePath)
    {
      return LoadResource<UnityEngine.Object>(resourcePath);
    }

    /// <summary>
    /// The callback can run before this method returns, either for an empty path (with null) or for
    /// a cache hit. Otherwise it runs when a later coroutine finishes.
    /// </summary>
    public void LoadResourceAsync(string resourcePath, Type type, OnLoadingFinished<UnityEngine.Object> onLoadingFinished, bool isBlocking)
    {
      if (resourcePath.IsEmptyOrNull())
      {
        Debug.LogError(TAG + "Cannot load resource on empty/null path!");

        if (onLoadingFinished != null)
        {
          onLoadingFinished(null);
        }
      }
      else
      {
        var request = new Request(resourcePath, type, onLoadingFinished, isBlocking);

        var cachedObj = GetCached(request);

        if (cachedObj != null)
        {
          if (request._OnLoadingFinished != null)
          {
            request._OnLoadingFinished(cachedObj);
          }
        }
        else
        {
          // A new request may be blocking, so the queue's screen block is re-evaluated after
          // adding it.
          if (IsPendingRequest)
          {
            _Requests.Add(request);
            UpdateBlocking();
          }
          else
          {
            StartCoroutine(LoadResourceCoroutine(request));
          }
        }
      }
    }

    public void LoadResourceAsync(string resourcePath, Type type, OnLoadingFinished<UnityEngine.Object> onLoadingFinished)
    {
      LoadResourceAsync(resourcePath, type, onLoadingFinished, false);
    }

    public void LoadResourceAsync<ObjectType>(string resourcePath, OnLoadingFinished<ObjectType> onLoadingFinished, bool isBlocking) where ObjectType : UnityEngine.Object
    {
      // Wraps a typed callback in an untyped one. The `as` cast turns a result of another type
      // into null. A null callback stays null, so no wrapper is created.
      var onFinished2 = (onLoadingFinished != null ? (obj) => onLoadingFinished(obj as ObjectType) : (OnLoadingFinished<UnityEngine.Object>)null);
      this.LoadResourceAsync(resourcePath, typeof(ObjectType), onFinished2, isBlocking);
    }

    public void LoadResourceAsync<ObjectType>(string resourcePath, OnLoadingFinished<ObjectType> onLoadingFinished) where ObjectType : UnityEngine.Object
    {
      this.LoadResourceAsync(resourcePath, onLoadingFinished, false);
    }

    public void LoadResourceAsync(string resourcePath, OnLoadingFinished<UnityEngine.Object> onLoadingFinished, bool isBlocking)
    {
      this.LoadResourceAsync<UnityEngine.Object>(resourcePath, onLoadingFinished, isBlocking);
    }

    public void LoadResourceAsync(string resourcePath, OnLoadingFinished<UnityEngine.Object> onLoadingFinished)
    {
      this.LoadResourceAsync<UnityEngine.Object>(resourcePath, onLoadingFinished);
    }

    #endregion // Loading one object.


    #region Asset cleanup.

    /// Remove unused objects from memory and cache.
    [ContextMenu("Unload unused assets")]
    public void UnloadUnusedAssets()
    {
      // While a Unity operation is pending, the unload is only recorded, and CheckPendingRequests
      // starts it later.
      if (IsPendingRequest)
      {
        _RequestedUnloadUnusedAssets |= (int)UnloadPriority.Low;
        _RequestedUnloadUnusedAssets |= (int)UnloadPriority.High;
      }
      else
      {
        StartCoroutine(UnloadUnusedAssetsCoroutine());
      }
    }

    #endregion // Asset cleanup.

    #endregion // Public members.


    #region Unity triggers.

    protected void Awake()
    {
      // The first instance becomes the one that Get returns. Later instances log an error and
      // return before gathering extensions.
      if (_Instance == null)
      {
        _Instance = this;
      }
      else
      {
        Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
        return;
      }

      // Inactive children are included too. The order found here is the order in which GetCached
      // asks the extensions.
      _Extensions.AddRange(GetComponentsInChildren<ResourceLoaderExtensionBase>(true));
    }

    protected void OnDestroy()
    {
      // Deactivating both blocks keeps the screen from staying blocked after the loader is gone.
      _ScreenBlock.Deactivate();
      _CurrentRequestBlock.Deactivate();
    }

    #endregion // Unity triggers.


    #region Variables.

    private const string TAG = "ResourceLoader: ";
    private static ResourceLoader _Instance;

    private struct Request
    {
      public string _ResourcePath;
      public Type _Type;
      public OnLoadingFinished<UnityEngine.Object> _OnLoadingFinished;
      public bool _IsBlocking;

      public Request(string resourcePath, Type type, OnLoadingFinished<UnityEngine.Object> onLoadingFinished, bool isBlocking)
      {
        _ResourcePath = resourcePath;
        _Type = type;
        _OnLoadingFinished = onLoadingFinished;
        _IsBlocking = isBlocking;
      }
    }

    /// <summary>
    /// A first-in, first-out queue of async loads that arrived while a Unity operation was pending.
    /// </summary>
    private List<Request> _Requests = new List<Request>();

    /// <summary>
    /// Keyed by path alone, not by type. A later successful load of the same path replaces the
    /// entry. Weak references let cached assets be collected.
    /// </summary>
    private Dictionary<string, WeakReference> _Cache = new Dictionary<string, WeakReference>();

    private int _RequestedUnloadUnusedAssets;
    /// <summary>
    /// Set while a Resources load, or a play-mode unload together with its follow-up cleanup, is in
    /// progress. New work is queued whenever it is set.
    /// </summary>
    private AsyncOperation _PendingRequest;
    private bool IsPendingRequest
    {
      get { return _PendingRequest != null; }
    }

    /// <summary>
    /// Active while any queued request is blocking. _CurrentRequestBlock follows the request that
    /// is loading now.
    /// </summary>
    private Our.UI.WaitingOperationScreenBlock _ScreenBlock = new UI.WaitingOperationScreenBlock();
    private Our.UI.WaitingOperationScreenBlock _CurrentRequestBlock = new UI.WaitingOperationScreenBlock();

    private List<ResourceLoaderExtensionBase> _Extensions = new List<ResourceLoaderExtensionBase>();

    #endregion // Variables.


    #region Private members.

    /// <summary>
    /// Rejects an object that is neither the requested type nor a subtype of it. For example, a
    /// cached Texture2D requested as a Sprite comes back as null. A null type accepts any object.
    /// </summary>
    private static UnityEngine.Object ValidateResource(UnityEngine.Object resource, Type resourceType)
    {
      if (resource != null && resourceType != null
        && !resource.GetType().IsChildOfOrEqual(resourceType))
      {
        resource = null;
      }

      return resource;
    }

    public static ResourceLoader Get()
    {
      return _Instance;
    }

    /// <summary>
    /// The loop stops at the first blocking request it finds.
    /// </summary>
    private void UpdateBlocking()
    {
      bool hasBlockingReferences = false;
      for (int i = 0; !hasBlockingReferences && i < _Requests.Count; ++i)
      {
        hasBlockingReferences |= _Requests[i]._IsBlocking;
      }

      _ScreenBlock.SetActive(hasBlockingReferences);
    }

    /// <summary>
    /// Looks up the weak reference first. Unity's null check treats collected or destroyed objects
    /// as missing. Extensions are then asked in order until one returns an object of the right
    /// type. Results from extensions are not written into _Cache here.
    /// </summary>
    private UnityEngine.Object GetCached(string resourcePath, Type resourceType)
    {
      UnityEngine.Object cachedObj = null;

      if (resourcePath == null)
      {
        Debug.LogError(TAG + "Cannot get null resource path!");
      }
      else
      {
        WeakReference weakObj = null;
        _Cache.TryGetValue(resourcePath, out weakObj);
        if (weakObj != null)
        {
          cachedObj = ValidateResource(weakObj.Target as UnityEngine.Object, resourceType);
        }

        for (int i = 0; cachedObj == null && i < _Extensions.Count; ++i)
        {
          cachedObj = _Extensions[i].TryGetResource(resourcePath, resourceType);
          cachedObj = ValidateResource(cachedObj, resourceType);
        }
      }
      
      return cachedObj;
    }

    private UnityEngine.Object GetCached(Request request)
    {
      return GetCached(request._ResourcePath, request._Type);
    }

    /// <summary>
    /// Starts at most one operation per call, in this order: a High unload, then the oldest queued
    /// load, then a Low unload.
    /// </summary>
    private void CheckPendingRequests()
    {
      if (IntExtensions.ContainsBit(_RequestedUnloadUnusedAssets, (int)UnloadPriority.High))
      {
        _RequestedUnloadUnusedAssets &= ~(1 << (int)UnloadPriority.High);
        StartCoroutine(UnloadUnusedAssetsCoroutine());
      }
      else if (_Requests.Count > 0)
      {
        var request = _Requests[0];
        _Requests.RemoveAt(0);
        // The request is dequeued before the queue block is updated, so that block reflects only
        // the requests still waiting. The dequeued request's blocking state moves to
        // _CurrentRequestBlock.
        UpdateBlocking();
        StartCoroutine(LoadResourceCoroutine(request));
      }
      else if (IntExtensions.ContainsBit(_RequestedUnloadUnusedAssets, (int)UnloadPriority.Low))
      {
        _RequestedUnloadUnusedAssets &= ~(1 << (int)UnloadPriority.Low);
        StartCoroutine(UnloadUnusedAssetsCoroutine());
      }
    }

    private IEnumerator LoadResourceCoroutine(Request request)
    {
      _CurrentRequestBlock.SetActive(request._IsBlocking);

      if (_PendingRequest != null)
      {
        Debug.LogError(TAG + "Starting loading resource while another request is pending!");
      }

      // The cache is checked again because an earlier load of the same path may have completed
      // while this request waited in the queue.
      UnityEngine.Object resource = this.GetCached(request);

      if (resource == null)
      {
        // A null type requests an untyped load, which accepts any asset at the path.
        var unityRequest = (request._Type == null
          ? UnityEngine.Resources.LoadAsync(request._ResourcePath)
          : UnityEngine.Resources.LoadAsync(request._ResourcePath, request._Type));
        _PendingRequest = unityRequest;

        while (!unityRequest.isDone)
        {
          yield return null;
        }

        _PendingRequest = null;
        resource = unityRequest.asset;
      }

      // A loaded object is cached and announced to extensions. A failed load removes any stale
      // entry for the path.
      if (resource != null)
      {
        _Cache[request._ResourcePath] = new WeakReference(resource);
        _Extensions.ForEach(e => e.OnAddedCachedResource(request._ResourcePath, resource));
      }
      else
      {
        _Cache.Remove(request._ResourcePath);
        _Extensions.ForEach(e => e.OnRemovedCachedResource(request._ResourcePath));
      }

      _CurrentRequestBlock.Deactivate();
      if (request._OnLoadingFinished != null)
      {
        request._OnLoadingFinished(resource);
      }

      // If the callback started a new load, that coroutine set _PendingRequest before its first
      // yield and will advance the queue itself. Calling CheckPendingRequests here would then
      // start a second operation.
      if (_PendingRequest == null)
      {
        CheckPendingRequests();
      }
    }

    /// <summary>
    /// Waits for Resources.UnloadUnusedAssets, then runs System.GC.Collect so that weak references
    /// to unloaded assets clear. It then drops dead cache keys and cleans one extension per frame
    /// before releasing the pending state. Outside play mode, _PendingRequest is never set, so
    /// loads are not held back.
    /// </summary>
    private IEnumerator UnloadUnusedAssetsCoroutine()
    {
      if (_PendingRequest != null)
      {
        Debug.LogError(TAG + "Starting unloading unused assets while another request is pending!");
      }

      var asyncOp = Resources.UnloadUnusedAssets();

      if (Application.isPlaying)
      {
        _PendingRequest = asyncOp;
      }

      while (!asyncOp.isDone)
      {
        yield return null;
      }

      yield return null;

      System.GC.Collect();

      yield return null;

      RemoveEmptyKeys();

      yield return null;

      for (int i = 0; i < _Extensions.Count; ++i)
      {
        _Extensions[i].CleanCache();
        yield return null;
      }

      _PendingRequest = null;

      CheckPendingRequests();
    }

    /// <summary>
    /// Works in two passes because removing entries from a Dictionary during foreach throws. The
    /// key list is created only when a dead entry is found.
    /// </summary>
    private void RemoveEmptyKeys()
    {
      List<string> emptyKeys = null;
      foreach (var pair in _Cache)
      {
        if (pair.Value.Target as UnityEngine.Object == null)
        {
          if (emptyKeys == null)
          {
            emptyKeys = new List<string>();
          }
          emptyKeys.Add(pair.Key);
        }
      }

      if (emptyKeys != null)
      {
        for (int i = 0; i < emptyKeys.Count; ++i)
        {
          var cacheKey = emptyKeys[i];
          _Cache.Remove(cacheKey);
          _Extensions.ForEach(e => e.OnRemovedCachedResource(cacheKey));
        }
      }
    }

    #endregion Private members.
  }
}
