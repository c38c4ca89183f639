/*
 * A typed wrapper that binds a ResourceReference to ObjectType, so callers can load without
 * passing the type each time. Every call is forwarded to the wrapped reference.
 */
using UnityEngine;


namespace Our
{
  public class ObjectResourceReference<ObjectType> where ObjectType : UnityEngine.Object
  {
#region Public members.
    public ObjectResourceReference(ResourceReference resourceReference)
    {
      _ResourceReference = resourceReference;
    }

    /// <summary>
    /// Builds a new ResourceReference from the path, whereas the other constructor reuses the
    /// instance passed in.
    /// </summary>
    public ObjectResourceReference(string resourcePath)
    {
      _ResourceReference = new ResourceReference(resourcePath);
    }

    public ObjectType Load()
    {
      return _ResourceReference.Load<ObjectType>();
    }

    public void LoadAsync(ResourceLoader.OnLoadingFinished<ObjectType> onLoadingFinished, bool isBlocking)
    {
      _ResourceReference.LoadAsync<ObjectType>(onLoadingFinished, isBlocking);
    }

    public void LoadAsync(ResourceLoader.OnLoadingFinished<ObjectType> onLoadingFinished)
    {
      _ResourceReference.LoadAsync<ObjectType>(onLoadingFinished);
    }
#endregion

#region Variables.
    private const string TAG = "ObjectResourceReference: ";
    private ResourceReference _ResourceReference;
#endregion
  }
}
