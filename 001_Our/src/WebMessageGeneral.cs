/*
 * Adapts a WebMessages.Message to IWebMessage through explicit members: a fixed general_message
 * style and News type, a new flag and text read from the wrapped data, and viewing clears that
 * data's new flag. Data stays public so the controller can detect messages it has already wrapped.
 */
using Gamajun.Web;
using UnityEngine;

namespace Our
{
    public class WebMessageGeneral : IWebMessage
    {
        private const string TAG = "WebMessageGeneral: ";

        public WebMessageGeneral(WebMessages.Message data)
        {
            Data = data;
        }

        #region Properties
        string IWebMessage.Style
        {
            get { return "general_message"; }
        }

        bool IWebMessage.IsNew
        {
            get { return Data.IsNew; }
        }

        string IWebMessage.MainText
        {
            get { return Data._Message; }
        }

        WebMessageType IWebMessage.MessageType
        {
            get { return WebMessageType.News; }
        }

        public WebMessages.Message Data {get; private set;}
        #endregion
        #region Functions
        void IWebMessage.MarkAsViewed()
        {
            Data.SetIsNew(false);
        }

        #endregion
    }
}
