/*
 * Singleton list of messages for the player, filled by direct AddMessage calls and from the
 * general messages of the WebMessages service, which are wrapped in WebMessageGeneral. Each add
 * skips messages already present, and _OnWebMessagesUpdate fires only when something was actually
 * added. Unless offline save is used, Start registers for the service's init callback, which pulls
 * all general messages. It also registers for the service's new-status event, which is forwarded
 * through _OnMessageNewStatusChanged.
 */
using Gamajun.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Holds a list of all the WebMessages.
    /// </summary>
    public class StandardWebMessagesController : MonoBehaviour
    {
        private const string TAG = "StandardWebMessagesController: ";

        private static StandardWebMessagesController _Instance;

        public System.Action _OnWebMessagesUpdate;
        public System.Action _OnMessageNewStatusChanged;

        public List<IWebMessage> AllMessages {get; private set;}

        public static StandardWebMessagesController Get()
        {
            return _Instance;
        }

        public void AddMessage(IWebMessage webMessage)
        {
            bool added = AddMessageToMessageList(webMessage);

            if (added && _OnWebMessagesUpdate != null)
            {
                _OnWebMessagesUpdate();
            }
        }

        public void AddMessage(WebMessageMPResult webMessage)
        {
            // The cast routes the call to the IWebMessage overload; without it, this call would
            // pick this same overload and recurse.
            AddMessage(webMessage as IWebMessage);
        }

        public void AddMessage(WebMessages.Message webMessage)
        {
            bool added = AddMessageToMessageList(webMessage);

            if (added && _OnWebMessagesUpdate != null)
            {
                _OnWebMessagesUpdate();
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
                // A duplicate returns before creating its message list.
                return;
            }

            AllMessages = new List<IWebMessage>();
        }

        protected void Start()
        {
            if (GameSaveController.Get().UseOfflineSave)
                return;

            // Because of the offline check above, offline play never subscribes.
            WebMessages.Get().SetOnInitGeneralDelegate(OnWebMessagesInitialized);
            WebMessages.Get()._OnMessageNewStatusChanged += OnMessageNewStatusChanged;
        }

        protected void OnDestroy()
        {
            WebMessages.Get().RemoveOnInitGeneralDelegate(OnWebMessagesInitialized);
            WebMessages.Get()._OnMessageNewStatusChanged -= OnMessageNewStatusChanged;
        }

        private void UpdateWebMessagesList()
        {
            bool added = false;

            // The whole list is scanned again; messages already wrapped are skipped, and one
            // update fires for the batch if any message was new.
            List<WebMessages.Message> controllerMessages = WebMessages.Get().GetAllGeneralMessages();
            for (int i = 0; i < controllerMessages.Count; ++i)
            {
                if (AddMessageToMessageList(controllerMessages[i]))
                {
                    added = true;
                }
            }

            if (added && _OnWebMessagesUpdate != null)
            {
                _OnWebMessagesUpdate();
            }
        }

        private void OnWebMessagesInitialized(Gamajun.Web.WebMessages.Message[] messages)
        {
            UpdateWebMessagesList();
        }

        private void OnMessageNewStatusChanged()
        {
            if (_OnMessageNewStatusChanged != null)
            {
                _OnMessageNewStatusChanged();
            }
        }

        private bool AddMessageToMessageList(WebMessages.Message messageData)
        {
            var added = false;

            // The data counts as present when a WebMessageGeneral in the list already wraps it, so
            // the same data is never wrapped twice.
            bool alreadyAdded = AllMessages.Contains(message => 
                {
                    var webMessageGeneral = message as WebMessageGeneral;
                    return webMessageGeneral != null && webMessageGeneral.Data == messageData;
                });

            if (!alreadyAdded)
            {
                AllMessages.Add(new WebMessageGeneral(messageData));
                added = true;
            }

            return added;
        }

        private bool AddMessageToMessageList(IWebMessage webMessage)
        {
            var added = false;

            // WebMessageMPResult defines no equality of its own, so for it this is a reference
            // check.
            if (!AllMessages.Contains(webMessage))
            {
                AllMessages.Add(webMessage);
                added = true;
            }

            return added;
        }     
    }
}
