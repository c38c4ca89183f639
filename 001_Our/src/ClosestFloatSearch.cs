/*
 * Keeps the smallest delta reported since the last Reset, along with the value and id that came
 * with it. Callers compute the delta themselves.
 */
namespace Our
{
  public struct ClosestFloatSearch
  {
    #region Public members.

    public float ClosestValue { get; private set; }
    public float ClosestDelta { get; private set; }
    public int ClosestID { get; private set; }

    public void Reset()
    {
      _Started = false;
    }

    public void CheckValue(float value, float delta, int id)
    {
      // The first check after Reset is always accepted. Ties keep the earlier entry, so deltas of
      // 3, 1, 1 keep the first 1.
      if (!_Started || delta < ClosestDelta)
      {
        _Started = true;
        ClosestValue = value;
        ClosestDelta = delta;
        ClosestID = id;
      }
    }

    public void CheckValue(float value, float delta)
    {
      CheckValue(value, delta, 0);
    }

    #endregion // Public members.


    #region Variables.

    private const string TAG = "ClosestFloatSearch: ";
    private bool _Started;

    #endregion // Variables.
  }
}
