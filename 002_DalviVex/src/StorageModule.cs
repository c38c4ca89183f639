/*
 * Reads, writes, deletes and scans key/value records on the server, both game-wide records and
 * per-user records, through the shared QuanolixCloud helpers. Each method builds a JSON body by
 * string concatenation, wraps it in a header from QuanolixCloud.GetHeader with its own message
 * code, and posts it. Each reply handler first treats a null, empty or NUL-led reply as no data or
 * a failure, then branches on IsOkMessage and IsErrorMessage. Outcomes are reported through
 * ReturnEvent with the optional eventCB, and read data goes to the DataCallback as a key and a
 * value. Writes add index data before sending, and reads strip it before returning the value.
 */
using System;
using SimpleJSON;

namespace DalviVex
{
    public class StorageModule
    {
        internal StorageModule()
        {
            // Internal, so instances can only be created within this assembly.
            Console.WriteLine( "StorageModule created." );
        }

        /// <summary>
        /// Gets the gamerecord corresponding to the provided key.
        /// </summary>
        /// <param name="key">
        /// Key identifying the gamerecord to read.
        /// </param>
        /// <param name="callback">
        /// Callback function delegate that takes the key/value pair of the result.
        /// </param>
        public void GetGameData( string key, DataCallback callback, EventCallback eventCB = null )
        {
            // Unlike the other requests here, this body carries no _sess field. Key "level1" gives
            // { "key": "level1" }.
            string json = "{ \"key\": \"" + key + "\" }";
            HermodrHeader header = QuanolixCloud.GetHeader( 769 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                // Convert.ToInt32 on a char gives its code, so a reply that starts with the NUL
                // character counts as empty and is reported as NO_DATA.
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.NO_DATA, "Key not found." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    // Remove the indexing array before passing data back.
                    reply = QuanolixCloud.RemoveIndexesFromGameRecord( reply );
                    // The value passed on is the ok-message content after index data has been
                    // stripped. The OK event fires only after callback returns.
                    callback( key, QuanolixCloud.GetOkMessageContent( reply ) );
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    // Server error text gets the prefix "Error: " and is reported as ERROR.
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                // Post failures reach the event with their code and message unchanged.
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Sets the data on the server.
        /// </summary>
        /// <param name="key">
        /// Key of the data value being set.
        /// </param>
        /// <param name="data">
        /// Data for the key.
        /// </param>
        public void SetGameData( string key, string data, EventCallback eventCB = null )
        {
            // Index data is added to the raw data before JSON escaping, so the escaped value
            // includes it.
            data = QuanolixCloud.AddIndexesToGameRecord( data, QuanolixCloudID.AppRef, 'd' );

            // The value is sent as a JSON string and so is escaped first. _session is written bare
            // after _sess.
            string json = "{\"key\":\"" + key
                                  + "\",\"value\":\"" + QuanolixCloud.EscapeForJson( data )
                                  + "\",\"_sess\":" + QuanolixCloud._session + "}";
            HermodrHeader header = QuanolixCloud.GetHeader( 801 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                // For writes, an empty or NUL-led reply is reported as ERROR rather than NO_DATA.
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Null response from server." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Deletes the data from the server.
        /// </summary>
        /// <param name="key">
        /// Key of the data value being removed.
        /// </param>
        public void DeleteGameData( string key, EventCallback eventCB = null )
        {
            // The key is inserted by concatenation, and _session follows as a bare value.
            string json = "{ \"key\": \"" + key + "\",\"_sess\":" + QuanolixCloud._session + "}";
            HermodrHeader header = QuanolixCloud.GetHeader( 802 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Null response from server." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Returns a random number of gamerecords.
        /// </summary>
        /// <param name="skip">
        /// Number of random entries available for this gameapp.
        /// </param>
        public void ScanGameData( DataCallback callback, int skip = 0, EventCallback eventCB = null )
        {
            // Unlike the other requests, the reply is not checked for ok; only empty and error replies are caught.
            string json = "{\"skip\":" + skip + ",\"_sess\":" + QuanolixCloud._session + "}";
            // skip is written as a bare number, so skip 3 gives {"skip":3,"_sess":...}.
            HermodrHeader header = QuanolixCloud.GetHeader( 772 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    // An empty reply here means no records, so callback is never called and the
                    // event reports NO_DATA.
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.NO_DATA, "No records found." );
                    return;
                }
                if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                    return;
                }
                // Any other raw reply goes to the callback under the fixed
                // key "scan", and the event reports OK.
                callback( "scan", reply );
                QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Gets the usermeta corresponding to the provided key.
        /// </summary>
        /// <param name="key">
        /// Key identifying the usermeta to read.
        /// </param>
        /// <param name="callback">
        /// Callback function delegate that takes the key/value pair of the result.
        /// </param>
        public void GetUserData( string key, DataCallback callback, EventCallback eventCB = null )
        {
            // Unlike GetGameData, this read sends the session, since user records are tied to the
            // signed-in user.
            string json = "{ \"key\": \"" + key + "\",\"_sess\":" + QuanolixCloud._session + "}";
            HermodrHeader header = QuanolixCloud.GetHeader( 785 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.NO_DATA, "Key not found." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    // Remove the indexing array before passing data back.
                    reply = QuanolixCloud.RemoveIndexesFromUserRecord( reply );
                    // User records are stripped with RemoveIndexesFromUserRecord, the user-side
                    // counterpart of the step in GetGameData.
                    callback( key, QuanolixCloud.GetOkMessageContent( reply ) );
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    // Matched as an exact string, trailing NUL included, so only this precise
                    // reply maps to NOT_AUTHORISED. Any other error text falls to the generic
                    // ERROR branch.
                    if ( reply == "{\"err\":\"Not signed-in.\"}\0" )
                    {
                        QuanolixCloud.ReturnEvent( eventCB, GCRetCode.NOT_AUTHORISED, "Sign-in required for this function." );
                    }
                    else
                    {
                        QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                    }
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Sets the userdata on the server.
        /// </summary>
        /// <param name="key">
        /// Key of the data value being set.
        /// </param>
        /// <param name="data">
        /// Data for the key.
        /// </param>
        public void SetUserData( string key, string data, EventCallback eventCB = null )
        {
            // These checks run before any request is built, so a missing user module or a
            // signed-out user gets an ERROR event and nothing is posted.
            UserModule userModule = QuanolixCloud.GetUserModule();

            if ( userModule == null )
            {
                QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "User module not available." );
                return;
            }
            else if ( !userModule.IsLoggedIn() )
            {
                QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Must be logged in to save user data." );
                return;
            }

            // User records are indexed with the app reference, the 'g' marker and the current user
            // ID. SetGameData uses 'd' and no user ID.
            data = QuanolixCloud.AddIndexesToUserRecord( data, QuanolixCloudID.AppRef, 'g', QuanolixCloud._userID );

            string json = "{\"key\":\"" + key
                                   + "\",\"value\":\"" + QuanolixCloud.EscapeForJson( data )
                                   + "\",\"_sess\":" + QuanolixCloud._session + "}";

            HermodrHeader header = QuanolixCloud.GetHeader( 817 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    // Same reply handling as SetGameData, so an empty or NUL-led reply is an
                    // ERROR.
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Null response from server." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }

        /// <summary>
        /// Deletes the userdata from the server.
        /// </summary>
        /// <param name="key">
        /// Key of the data value being removed.
        /// </param>
        public void DeleteUserData( string key, EventCallback eventCB = null )
        {
            // Unlike SetUserData, there is no login check here, so the request is posted whatever
            // the sign-in state.
            string json = "{ \"key\": \"" + key + "\",\"_sess\":" + QuanolixCloud._session + "}";
            HermodrHeader header = QuanolixCloud.GetHeader( 818 );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                if ( reply == null || reply.Length == 0 || Convert.ToInt32( reply[ 0 ] ) == 0 )
                {
                    // As with the other writes, an empty or NUL-led reply is reported as ERROR,
                    // and server errors keep the "Error: " prefix.
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Null response from server." );
                    return;
                }
                if ( QuanolixCloud.IsOkMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.OK, "Ok" );
                }
                else if ( QuanolixCloud.IsErrorMessage( reply ) )
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent( reply ) );
                }
                else
                {
                    QuanolixCloud.ReturnEvent( eventCB, GCRetCode.ERROR, "Invalid response from server." );
                }
            },
            delegate( GCRetCode code, string message )
            {
                QuanolixCloud.ReturnEvent( eventCB, code, message );
            } );
        }
    }
}
