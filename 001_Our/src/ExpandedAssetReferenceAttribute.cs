/*
 * A field attribute that carries no data. Because it derives from PropertyAttribute, a matching
 * property drawer can pick it up.
 */
using System;

using UnityEngine;


namespace Our
{
  [AttributeUsage(AttributeTargets.Field)]
  public class ExpandedAssetReferenceAttribute : PropertyAttribute
  {
    #region Variables.

    private const string TAG = "ExpandedAssetReferenceAttribute: ";

    #endregion // Variables.
  }
}
