/*
 * Sends account and session requests to the app's user service and turns each reply into callback
 * events. Each public operation checks its arguments and the login state, builds a JSON body,
 * prefixes it with a header from GetHeader and posts it through QuanolixCloud.Post. Authenticate
 * and CreateOrAuthenticate hold mLoggingIn across their request and, on success, fill the shared
 * QuanolixCloud user id, session and user reference that later requests depend on. Remove and
 * LogOut clear parts of that state; the other operations only read it.
 */
using System;
using System.Collections;
using String = System.String; 
using Thread = System.Threading.Thread;
using Math = System.Math;
using Convert = System.Convert;
using IEnumerator = System.Collections.IEnumerator;
using LitJson;



namespace DalviVex
{
    /// <summary>
    /// Account operations against the user service. Every public method reports its outcome through
    /// eventCB: at once when a local check fails, otherwise later from the reply or failure
    /// delegate given to QuanolixCloud.Post. mLoggingIn and mLoggedIn decide which operations may
    /// start.
    /// </summary>
    public class UserModule
    {
        /// <summary>
        /// Limits are in string.Length units, checked by ValidateUserId, ValidateToken and
        /// SetUserName. A value is rejected only when it is longer than the limit, so a
        /// 254-character user id passes and a 255-character one fails.
        /// </summary>
        private const int MAXIMUM_USER_ID_LENGTH = 254;
        private const int MAXIMUM_TOKEN_LENGTH = 128;
        private const int MAXIMUM_USER_NAME_LENGTH = 16;

        /// <summary>
        /// Set only by ProcessAuthenticationResponse, and cleared by a successful Remove and by
        /// LogOut.
        /// </summary>
        private bool mLoggedIn = false;
        /// <summary>
        /// True only while an Authenticate or CreateOrAuthenticate request is in flight. While it
        /// is set, every login-state check below fails, so no other account operation can start.
        /// </summary>
        private bool mLoggingIn = false;

        /// <summary>
        /// Passed to LinkedAccountInfo.ToJson only by the two login operations; every other request
        /// passes null.
        /// </summary>
        private UserModuleConfiguration _Configuration = null;

        internal UserModule()
        {
            _Configuration = new UserModuleConfiguration();
        }

        /// <summary>
        /// A null configuration falls back to a default one, so _Configuration is never null after
        /// construction.
        /// </summary>
        internal UserModule(UserModuleConfiguration configuration)
        {
            _Configuration = configuration;
            if(_Configuration == null)
            {
                _Configuration = new UserModuleConfiguration();
            }
        }

        /// <summary>
        /// Registers an account without signing in. It requires that no login is in progress or
        /// active, and it leaves mLoggedIn untouched. The checks run in the order user id, token,
        /// login state. The first check that fails reports through eventCB and ends the call, so
        /// the checks produce at most one event.
        /// </summary>
        public void CreateUser(GCLogInType logInType, string userID, string accessToken, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateNotLoggedIn(eventCB))
                return;

            // Unlike the login operations, this request carries no configuration.
            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, null);
            if(json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            // GetHeader reads QuanolixCloud._userID at call time, so the header carries the current
            // user, or 0 when none is signed in.
            HermodrHeader header = GetHeader((ushort)RequestType.CreateUser);
            byte[] msgData = header.AppendMessage(json);

            // On success, the event message is the whole reply JSON rather than the server's
            // response message, and a reply object whose uid entry is null counts as invalid. A
            // DUPLICATE_REQUEST failure is reported with its own message; any other failure passes
            // through unchanged.
            QuanolixCloud.Post(msgData, 
              delegate(string reply) 
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);
                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else if (response.IsError)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
                  }
                  else if (jData != null && jData.IsObject)
                  {
                      JsonData user = jData["uid"];
                      if (user == null)
                      {
                          QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                          return;
                      }

                      string saveJson = jData.ToJson();

                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, saveJson);
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
              },
              delegate (GCRetCode code, string message)
              {
                  if (code == GCRetCode.DUPLICATE_REQUEST)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.DUPLICATE_REQUEST, "User already exists.");
                  }
                  else
                  {
                      QuanolixCloud.ReturnEvent(eventCB, code, message);
                  }
              });
        }

        /// <summary>
        /// Signs in an existing account. The three checks mirror CreateUser. The request carries
        /// _Configuration, and when it succeeds ProcessAuthenticationResponse records the session
        /// and calls callback.
        /// </summary>
        public void Authenticate(GCLogInType logInType, string userID, string accessToken, LoggedInCallback callback, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateNotLoggedIn(eventCB))
                return;

            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, _Configuration);
            if (json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            HermodrHeader header = GetHeader((ushort)RequestType.AuthenticateUser);
            byte[] msgData = header.AppendMessage(json);

            // Set just before posting, so a second login or any other operation started before the
            // reply arrives is rejected by the state checks.
            mLoggingIn = true;
            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  // Cleared first in both delegates, so every outcome, including an unparseable
                  // reply, releases the flag before any callback runs.
                  mLoggingIn = false;
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);
                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      ProcessAuthenticationResponse(response, jData, userID, callback, eventCB);
              },
              (GCRetCode code, string message) =>
              {
                  mLoggingIn = false;
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Uses the same checks, flag handling and reply processing as Authenticate; only the
        /// request type differs.
        /// </summary>
        public void CreateOrAuthenticate(GCLogInType logInType, string userID, string accessToken, LoggedInCallback callback, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateNotLoggedIn(eventCB))
                return;

            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, _Configuration);
            if (json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            HermodrHeader header = GetHeader((ushort)RequestType.RegisterAndAuthenticateUser);
            byte[] msgData = header.AppendMessage(json);

            mLoggingIn = true;
            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  mLoggingIn = false;
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);

                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      ProcessAuthenticationResponse(response, jData, userID, callback, eventCB);
              },
              (GCRetCode code, string message) =>
              {
                  mLoggingIn = false;
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// On success, stores the numeric user id, the session string and the caller's own userID
        /// in QuanolixCloud. Later requests put _session in their body and _userID in the header.
        /// ValidateLoggedInAs and ValidateNotLoggedInAs compare against _userRef. eventCB gets the
        /// response code on every path that reaches the end.
        /// </summary>
        private void ProcessAuthenticationResponse(GCResponse response, JsonData jData, string userID, LoggedInCallback loginCB, EventCallback eventCB)
        {
            if (response.IsOk)
            {
                mLoggedIn = true;
                JsonData uid = jData["uid"];
                JsonData session = jData["sess"];
                if (uid == null || session == null)
                {
                    QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                    return;
                }

                QuanolixCloud._userID = (uint)uid;
                QuanolixCloud._session = (string)session;
                QuanolixCloud._userRef = userID;

                string saveJson = jData.ToJson();
                // loginCB receives the full reply JSON before eventCB receives the server's code
                // and message.
                loginCB(saveJson);
            }
            // Also reached for non-OK responses, which skip loginCB and leave the login state
            // unchanged.
            QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
        }

        /// <summary>
        /// Deletes the account that is currently signed in. userID must equal the _userRef stored
        /// at login, and a login must be active and not in progress.
        /// </summary>
        public void Remove(GCLogInType logInType, string userID, string accessToken, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateLoggedInAs(userID, eventCB))
                return;

            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, null);
            if (json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            HermodrHeader header = GetHeader((ushort)RequestType.DeleteUser);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);

                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else if (response.IsError)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
                  }
                  else
                  {
                      // On success the local login flag, numeric id and reference are cleared, so
                      // later headers carry user id 0 and the logged-in checks fail.
                      mLoggedIn = false;
                      QuanolixCloud._userID = 0;
                      QuanolixCloud._userRef = null;
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
                  }
              },
              delegate (GCRetCode code, string message)
              {
                  // DUPLICATE_REQUEST and NOT_AUTHORISED get messages of their own here; other
                  // codes pass through unchanged.
                  if (code == GCRetCode.DUPLICATE_REQUEST)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.DUPLICATE_REQUEST, "User does not exist.");
                  }
                  else if (code == GCRetCode.NOT_AUTHORISED)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NOT_AUTHORISED, "Not authorised to delete user.");
                  }
                  else
                  {
                      QuanolixCloud.ReturnEvent(eventCB, code, message);
                  }
              });
        }

        /// <summary>
        /// Links another account to the signed-in user. It requires an active login and a userID
        /// different from the current _userRef. The header carries the signed-in user's numeric id
        /// while the body names the account being linked. Only the reply's code and message are
        /// forwarded, and no local state changes.
        /// </summary>
        public void LinkAccount(GCLogInType logInType, string userID, string accessToken, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateNotLoggedInAs(userID, eventCB))
                return;

            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, null);
            if (json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            HermodrHeader header = GetHeader((ushort)RequestType.LinkUser);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);

                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Uses the same checks and reply handling as LinkAccount but sends UnlinkUser, so the
        /// account to unlink must also differ from the signed-in one.
        /// </summary>
        public void UnlinkAccount(GCLogInType logInType, string userID, string accessToken, EventCallback eventCB = null)
        {
            if (!ValidateUserId(userID, eventCB))
                return;

            if (!ValidateToken(accessToken, eventCB))
                return;

            if (!ValidateNotLoggedInAs(userID, eventCB))
                return;

            string json = LinkedAccountInfo.ToJson(logInType, userID, accessToken, null);
            if (json == null)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Failed to create message content.");
                return;
            }

            HermodrHeader header = GetHeader((ushort)RequestType.UnlinkUser);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);

                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        public void SetUserName(string userName, EventCallback eventCB = null)
        {
            // The name is checked before the login state, so an empty or overlong name is reported
            // even when nobody is signed in. Length is counted in characters: 16 passes and 17
            // fails.
            if (string.IsNullOrEmpty(userName))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "User name is not a valid string.");
                return;
            }
            if (userName.Length > MAXIMUM_USER_NAME_LENGTH)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "User name is too long. Maximum allowed length is " + MAXIMUM_USER_NAME_LENGTH + ".");
                return;
            }

            if (!ValidateLoggedIn(eventCB))
                return;


            // Built by hand, with JsonString escaping each value. For the user name bob this gives
            // {"u":"bob","_sess":...}, with the stored session as the second string; a null
            // session is sent as an empty string.
            string json = "{" +
                           JsonString("u") + ":" + JsonString(userName) + "," +
                           JsonString("_sess") + ":" + JsonString(QuanolixCloud._session) +
                          "}";

            HermodrHeader header = GetHeader((ushort)RequestType.SetUserName);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);
                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Fetches the signed-in user's name record. On success, dataCB gets the numeric user id as
        /// a decimal string together with the reply JSON, and then eventCB gets the same JSON as
        /// its message.
        /// </summary>
        public void GetUserName(DataCallback dataCB, EventCallback eventCB = null)
        {
            if (!ValidateLoggedIn(eventCB))
                return;

            string json = "{" +
                           JsonString("_sess") + ":" + JsonString(QuanolixCloud._session) +
                          "}";

            HermodrHeader header = GetHeader((ushort)RequestType.GetUserName);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);

                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else if (response.IsError)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
                  }
                  else if (jData != null && jData.IsObject)
                  {
                      string saveJson = jData.ToJson();
                      // _userID is read when the reply arrives, not when the request was sent.
                      // With _userID 42 the first argument is "42"; after a LogOut before the
                      // reply it would be "0".
                      dataCB(QuanolixCloud._userID + "", saveJson);
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, saveJson);
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Sends the stored session and forwards only the reply's code and message; no local state
        /// changes.
        /// </summary>
        public void QuerySession(EventCallback eventCB = null)
        {
            if (!ValidateLoggedIn(eventCB))
                return;


            string json = "{" +
                           JsonString("_sess") + ":" + JsonString(QuanolixCloud._session) +
                          "}";

            HermodrHeader header = GetHeader((ushort)RequestType.QuerySession);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);
                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Sends the stored session in the same way as QuerySession. Nothing from the reply body is
        /// stored, so _session keeps its value.
        /// </summary>
        public void RefreshSession(EventCallback eventCB = null)
        {
            if (!ValidateLoggedIn(eventCB))
                return;

            string json = "{" +
                           JsonString("_sess") + ":" + JsonString(QuanolixCloud._session) +
                          "}";

            HermodrHeader header = GetHeader((ushort)RequestType.RefreshSession);
            byte[] msgData = header.AppendMessage(json);

            QuanolixCloud.Post(msgData,
              (string reply) =>
              {
                  JsonData jData;
                  GCResponse response = new GCResponse().Parse(ref reply, out jData);
                  if (response == null)
                  {
                      QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
                  }
                  else
                      QuanolixCloud.ReturnEvent(eventCB, response.ResponseCode, response.ResponseMessage);
              },
              (GCRetCode code, string message) =>
              {
                  QuanolixCloud.ReturnEvent(eventCB, code, message);
              });
        }

        /// <summary>
        /// Runs locally and sends no request. It needs an active login, so it fails while a login
        /// is in progress; otherwise it reports OK at once. Clearing _userID makes later headers
        /// carry 0.
        /// </summary>
        public void LogOut(EventCallback eventCB = null)
        {
            if (!ValidateLoggedIn(eventCB))
                return;

            mLoggedIn = false;
            QuanolixCloud._userID = 0;
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, "Ok");
        }

        /// <summary>
        /// True from the moment a login request is posted until either of its delegates runs.
        /// </summary>
        public bool LoggingIn()
        {
            return mLoggingIn;
        }

        public bool IsLoggedIn()
        {
            return mLoggedIn;
        }

        #region Helpers
        /// <summary>
        /// Every request shares the same message group, module id, origin, app reference and
        /// destination; only the request type passed in as msg varies.
        /// </summary>
        private HermodrHeader GetHeader(ushort msg)
        {
            return new HermodrHeader((ushort)SuperHeader.MessageGroup.CLOUD,
                                     (ushort)SuperHeader.CloudMessageID.USER_MODULE, 
                                     (ushort)CloudOrigin.UNTARGETED, 
                                     QuanolixCloudID.AppRef, msg, 
                                     (ushort)RequestDestination.USER_SERVICE, 
                                     QuanolixCloud._userID);
        }

        /// <summary>
        /// Serializes through LitJson, so quotes and backslashes are escaped: the value a"b becomes
        /// "a\"b". A null value becomes an empty JSON string rather than JSON null.
        /// </summary>
        private string JsonString(string value)
        {
            if (value == null)
                return "\"\"";
            return new JsonData(value).ToJson();
        }

        /// <summary>
        /// The checks run in the order empty, space, length, and only the first failure is
        /// reported. Only the space character is tested, so a tab inside the id passes, while "a b"
        /// fails at the second check.
        /// </summary>
        private bool ValidateUserId(string userId, EventCallback eventCB)
        {
            if (string.IsNullOrEmpty(userId))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "User id is not a valid string.");
                return false;
            }
            if (userId.Contains(" "))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "User id contains white spaces.");
                return false;
            }
            if (userId.Length > MAXIMUM_USER_ID_LENGTH)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "User id is too long. Maximum allowed length is " + MAXIMUM_USER_ID_LENGTH + ".");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null or empty token is accepted. Only a token longer than 128 characters is rejected,
        /// so 128 passes and 129 fails.
        /// </summary>
        private bool ValidateToken(string token, EventCallback eventCB)
        {
            if (string.IsNullOrEmpty(token))
                return true;

            if (token.Length > MAXIMUM_TOKEN_LENGTH)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Token is too long. Maximum allowed length is " + MAXIMUM_TOKEN_LENGTH + ".");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A login in progress counts as not logged in, so session operations cannot start until
        /// the login reply has been handled.
        /// </summary>
        private bool ValidateLoggedIn(EventCallback eventCB)
        {
            if (mLoggingIn || !mLoggedIn)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while not logged in.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares with == on strings, which is ordinal and case-sensitive: "ABC" does not match a
        /// stored "abc".
        /// </summary>
        private bool ValidateLoggedInAs(string userId, EventCallback eventCB)
        {
            if (mLoggingIn || !mLoggedIn)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while not logged in.");
                return false;
            }
            if (userId != QuanolixCloud._userRef)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while logged as a different user.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// An active login is still required; only the id that is currently signed in is refused.
        /// </summary>
        private bool ValidateNotLoggedInAs(string userId, EventCallback eventCB)
        {
            if (mLoggingIn || !mLoggedIn)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while not logged in.");
                return false;
            }
            if (userId == QuanolixCloud._userRef)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while logged as this user.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks for a login in progress before an active login, and reports each case with its
        /// own message.
        /// </summary>
        private bool ValidateNotLoggedIn(EventCallback eventCB)
        {
            if (mLoggingIn)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while logging in.");
                return false;
            }
            if (mLoggedIn)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Not permitted while logged in.");
                return false;
            }
            return true;
        }
        #endregion
    }
}
