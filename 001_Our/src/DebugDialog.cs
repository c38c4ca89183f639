/*
 * Base class for immediate-mode GUI dialogs. Each dialog is drawn as a window centered on screen
 * and sized as a fraction of the screen. Subclasses set Title and the size fractions, draw their
 * content in UpdateDialog, and report choices through OnDialogResult. Draw has to be called during
 * OnGUI; GUI.Window then calls UpdateDialogInternal, which keeps the subclass's drawing inside an
 * inset group.
 */
using UnityEngine;


namespace Our
{
  public abstract class DebugDialog
  {
    #region Public members.

    public delegate void DialogResultDelegate(DebugDialog instigator, int buttonIndex);

    public void Draw()
    {
      int width = Width;
      int height = Height;
      // On a 1920x1080 screen with the default fractions of 0.4, the window is 768x432 and its
      // top-left corner is at (576, 324).
      GUI.Window(0, new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - height / 2,
        width, height), UpdateDialogInternal, Title);
    }

    #endregion // Public members.


    #region Private members.

    /// <summary>
    /// Because the parameterless constructor is private, derived classes have to go through the
    /// constructor that takes a callback.
    /// </summary>
    private DebugDialog()
    {
    }

    protected DialogResultDelegate OnDialogResult;

    #endregion // Private members.


    #region Derived members.

    public DebugDialog(DialogResultDelegate callback)
    {
      Title = string.Empty;
      OnDialogResult = callback;
    }

    protected string Title { get; set; }

    protected float WidthScreenPercentage
    {
      get { return _WidthScreenPercentage; }
      set { _WidthScreenPercentage = value; }
    }

    protected float HeightScreenPercentage
    {
      get { return _HeightScreenPercentage; }
      set { _HeightScreenPercentage = value; }
    }

    protected abstract void UpdateDialog(int windowID, Rect displayRect);

    #endregion // Derived members.


    #region Variables.

    private float _WidthScreenPercentage = 0.4f;
    private float _HeightScreenPercentage = 0.4f;

    #endregion // Variables.


    #region Protected/private members.

    private void UpdateDialogInternal(int windowID)
    {
      int width = Width;
      int height = Height;

      // The content area leaves 10 pixels at the left, right and bottom and 30 at the top. For a
      // 768x432 window this gives a 748x392 area.
      Rect contentRect = new Rect(10, 30, width - 20, height - 40);
      GUI.BeginGroup(contentRect);

      UpdateDialog(windowID, contentRect);

      GUI.EndGroup();
    }

    protected int Width
    {
      get { return (int)(Screen.width * _WidthScreenPercentage); }
    }

    protected int Height
    {
      get { return (int)(Screen.height * _HeightScreenPercentage); }
    }

    #endregion // Protected/private members.
  }
}
