using UnityEngine;


namespace Our.UI
{
  /// Base class for root elements grouping relative elements together,
  /// ordered by a weight.
  public class UIRootElementBase : MonoBehaviour
  {
    #region Class' interface.

    /// Icon weight, which determines where in hierarchy the element will be placed.
    public virtual int OrderWeight => 0;

    #endregion // Class' interface.


    #region Variables.

    /// <summary>
    /// Subclasses override OrderWeight to choose their place in the hierarchy.
    /// </summary>
    private const string TAG = "UIRootElementBase: ";

    #endregion // Variables.
  }
}
