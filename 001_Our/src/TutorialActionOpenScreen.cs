using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;
using Our.UI;

namespace Our
{
    public class TutorialActionOpenScreen : TutorialActionBase
    {
        private const string TAG = "TutorialActionOpenScreen: ";

        [FormerlySerializedAs("_UIScreenName")]
        [SerializeField]
        protected string _UIScreenTypeName;

        protected ScreenBase _Screen;

        protected override void OnEnable()
        {
            base.OnEnable();

            // The type of the class is assuemd to be the UI screen name prefixed by the "Our.UI." namespace
            string screenTypeName = "Our.UI." + _UIScreenTypeName;
            // Type.GetType with a name alone only searches the calling assembly and mscorlib.
            Type screenType =  Type.GetType(screenTypeName);
            if (screenType == null)
            {
                ScreenNotFoundWarning();
                SetState(ActionState.Failed);
                return;
            }

            // Prepare the new screen instance; the instance is either found in the persistent hierarchy (which makes sense for
            // things like chat screen since we might not want to initialize basically everything), or is instantiated from
            // bellow
            ScreenId screenId = new ScreenId(screenTypeName);
            // Screens known to the loader are loaded asynchronously. Others are reached through a
            // public static Get method on the screen type.
            if (ScreenLoader.Get().ContainsScreen(screenId))
                ScreenLoader.Get().LoadAsync<ScreenBase>(screenId, PrepareScreen);
            else
            {
                MethodInfo getMethod = screenType.GetMethod("Get", BindingFlags.Static | BindingFlags.Public);
                // Throws if the type has no public static Get method.
                PrepareScreen(getMethod.Invoke(null, null) as ScreenBase);
            }
        }

        private void PrepareScreen(ScreenBase screen)
        {
            if (screen != null)
            {
                _Screen = screen;
                screen._OnScreenClosed += OnScreenClosed;
                screen.OpenScreen();
            }
            else
            {
                ScreenNotFoundWarning();
                SetState(ActionState.Failed);
            }
        }

        private void OnScreenClosed()
        {
            _Screen._OnScreenClosed -= OnScreenClosed;
            SetState(ActionState.Succeeded);
        }

        private void ScreenNotFoundWarning()
        {
            Debug.LogError(TAG + "Screen of type: \"" + _UIScreenTypeName + "\" not found!");
        }
    }
}
