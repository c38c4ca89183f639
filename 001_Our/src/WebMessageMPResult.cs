/*
 * Serializable IWebMessage for a multiplayer defense result, holding the enemy name, whether the
 * defense held, the lost resources and a new flag that starts true. It reports the mp_result
 * style, the News type and empty main text. The first MarkAsViewed clears the flag and raises the
 * controller's new-status event, and later calls do nothing.
 */
using Gamajun.ServerUserData;
using Gamajun.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class WebMessageMPResult : IWebMessage
    {
        public string _EnemyName;
        public bool _SuccessfullDefense;
        public SoftCurrency _LostResources;
        public bool _IsNew = true;
        
        #region Constructors
        public WebMessageMPResult()
        {

        }

        public WebMessageMPResult(string enemyName, bool successfulDefense, SoftCurrency lostResources)
        {
            _EnemyName = enemyName;
            _SuccessfullDefense = successfulDefense;
            _LostResources = lostResources;
        }
        #endregion
        #region Properties
        string IWebMessage.Style
        {
            get { return "mp_result"; }
        }

        bool IWebMessage.IsNew
        {
            get { return _IsNew; }
        }

        string IWebMessage.MainText
        {
            get { return string.Empty; }
        }

        WebMessageType IWebMessage.MessageType
        {
            get { return WebMessageType.News; }
        }
        #endregion
        #region Functions
        void IWebMessage.MarkAsViewed()
        {
            if(_IsNew)
            {
                _IsNew = false;

                // Reads the controller through Get, so a StandardWebMessagesController instance
                // must exist when a new message is viewed.
                if(StandardWebMessagesController.Get()._OnMessageNewStatusChanged != null)
                {
                    StandardWebMessagesController.Get()._OnMessageNewStatusChanged();
                }
            }
        }
        #endregion
    }
}
