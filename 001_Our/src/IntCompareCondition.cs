/*
 * A serializable rule, editable in the inspector, that compares an int with a stored right-hand
 * value using one of six operators.
 */
using System;

using UnityEngine;


namespace Our
{
  [Serializable]
  public struct IntCompareCondition
  {
    #region Public members.

    /// <summary>
    /// _Default compares Equal to 0. A default-constructed struct compares Less than 0 instead,
    /// because Less is the enum's zero value.
    /// </summary>
    public static IntCompareCondition _Default = new IntCompareCondition()
    {
      _CompareType = CompareType.Equal,
      _RightValue = 0
    };

    /// <summary>
    /// The argument is the left operand. With LessOrEqual and a right value of 10, Compare(10)
    /// returns true and Compare(11) returns false.
    /// </summary>
    public bool Compare(int leftValue)
    {
      switch (_CompareType)
      {
        case CompareType.Less:
          return leftValue <  _RightValue;
        case CompareType.LessOrEqual:
          return leftValue <= _RightValue;
        case CompareType.Equal:
          return leftValue == _RightValue;
        case CompareType.NotEqual:
          return leftValue != _RightValue;
        case CompareType.GreaterOrEqual:
          return leftValue >= _RightValue;
        case CompareType.Greater:
          return leftValue >  _RightValue;
        // Reached only when the stored value is outside the six named operators. The condition
        // then logs an error and counts as false.
        default:
          Debug.LogError(TAG + StringExtensions.Format_("Unknown compare type: {0}!", _CompareType));
          return false;
      }
    }

    #endregion // Public members.


    #region Private members.

    private enum CompareType
    {
      Less,
      LessOrEqual,
      Equal,
      NotEqual,
      GreaterOrEqual,
      Greater
    }

    #endregion // Private members.


    #region Variables.

    private const string TAG = "IntCompareCondition: ";
    [SerializeField] private CompareType _CompareType;
    [SerializeField] private int _RightValue;

    #endregion // Variables.
  }
}
