/*
 * Keeps a sticky flag: Changed turns true once any SetChanged call passes true, and it stays true
 * until Reset.
 */
namespace Our
{
  public struct ChangeTracker
  {
    #region Public members.

    public bool Changed { get; private set; }

    /// Returns a value as-is for convenience.
    public bool SetChanged(bool value)
    {
      // Once the flag is true, later false values cannot clear it. For example, SetChanged(true)
      // followed by SetChanged(false) leaves Changed true.
      Changed = Changed ? true : value;
      return value;
    }

    public void Reset()
    {
      Changed = false;
    }

    #endregion // Public members.


    #region Variables.

    private const string TAG = "ChangeTracker: ";

    #endregion // Variables.
  }
}
