/*
 * Extension helpers that step through, or find the position of, an enum's values in the array
 * returned by Enum.GetValues.
 */
using System;


namespace Our
{
  public static class EnumExtensions
  {
    #region Public members.

    public static Enum NextValue(this Enum value)
    {
      var allValues = Enum.GetValues(value.GetType());
      int currentIndex = allValues.IndexOf(value);
      // The modulo wraps the last value back to the first. For enum {A, B, C}, C has index 2 and
      // (2 + 1) % 3 = 0, which gives A.
      int nextIndex = (currentIndex + 1) % allValues.Length;

      return (Enum)allValues.GetValue(nextIndex);
    }

    public static int GetValueIndex(this Enum value)
    {
      var allValues = Enum.GetValues(value.GetType());
      return allValues.IndexOf(value);
    }

    public static int CalcValueCount(System.Type enumType)
    {
      var allValues = Enum.GetValues(enumType);
      return allValues.Length;
    }

    #endregion // Public members.


    #region Variables.

    private const string TAG = "EnumExtensions: ";

    #endregion // Variables.
  }
}
