/*
 * Shows critical web messages one after another on the splash scene while the splash screen stays
 * paused. Start pauses the splash and registers a callback. When the messages arrive, null entries
 * are dropped, and then either the splash resumes or the first message opens. Each time the screen
 * becomes visible it shows the current message, clears its new flag and schedules its own close.
 * Becoming invisible moves to the next message and reopens the screen, or unpauses the splash
 * after the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using Gamajun.Web;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class SplashSceneMessageScreen : BaseUnityUIScreen
    {
        private const string TAG = "SplashSceneMessageScreen: ";

        private const bool CheckForErrors = true;

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        protected string _HeaderTextComponentID = "header_text";
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        [SerializeField]
        protected string _MessageTextComponentID = "message_text";

        /// <summary>
        /// The delay is in seconds and is passed to the action scheduler as the time before the
        /// screen closes itself.
        /// </summary>
        [TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds)]
        [SerializeField]
        private int _DelayForClose = 5;

        private static SplashSceneMessageScreen _Instance;
        public static SplashSceneMessageScreen Get()
        {
            return _Instance;
        }

        private UnityEngine.UI.Text _HeaderText;
        private UnityEngine.UI.Text _MessageText;
        private NewRequiredComponentsWithID _NewComponentsWithID;
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        private void UpdateComponentsWithID()
        {
            _HeaderText = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_HeaderTextComponentID);
            _MessageText = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_MessageTextComponentID);
        }

        private List<WebMessages.Message> _Messages;
        private int _CurrentMessageIndex;
        private void ShowMessage(string header, string message)
        {
            _HeaderText.text = header;
            _MessageText.text = message;
        }
        
        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // The screen is opened only after _Messages has been loaded with a valid index, so
            // this read stays within the list.
            WebMessages.Message message = _Messages[_CurrentMessageIndex];
            
            // The header is always left empty; only the message body is shown.
            ShowMessage(string.Empty, message._Message);
            message.SetIsNew(false);
                
            // The scheduled close triggers OnBecameInvisible, which drives the move to the next
            // message.
            ActionScheduler.Get().ScheduleAction(CloseScreen, _DelayForClose);
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();
            // Example: with 3 messages, closing message 0 moves the index to 1, which is below 3,
            // so the screen reopens; closing message 2 moves it to 3, which ends the loop and
            // unpauses the splash.
            _CurrentMessageIndex += 1;
            if (_CurrentMessageIndex < _Messages.Count)
            {
                OpenScreen();
            }
            else
            {
                SplashScreen.Get().Unpause();
            }
        }

        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
            UpdateComponentsWithID();
            base.Awake();
            // Unity does not call Start on a disabled component, so with an offline save the
            // splash is never paused and no messages are fetched.
            if (GameSaveController.Get().UseOfflineSave)
            {
                enabled = false;
            }
        }

        protected void Start()
        {
            SplashScreen.Get().Pause();
            WebMessages.Get().SetOnInitCriticalDelegate(OnInitCriticalMessages);
        }

        /// <summary>
        /// The passed array is ignored; the list is fetched from WebMessages, so it can be modified
        /// here.
        /// </summary>
        private void OnInitCriticalMessages(WebMessages.Message[] messages)
        {
            _Messages = WebMessages.Get().GetAllCriticalMessages();
            if (!_Messages.IsEmptyOrNull())
            {
                // Null entries are removed so that OnBecameVisible can read each message without a
                // null check.
                _Messages.RemoveAll(message => message == null);
            }
            if (_Messages.IsEmptyOrNull())
            {
                // With nothing to show, the splash is resumed immediately.
                SplashScreen.Get().Unpause();
            }
            else
            {
                _CurrentMessageIndex = 0;
                OpenScreen();
            }
        }
    }
}
