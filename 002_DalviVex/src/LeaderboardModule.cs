/*
 * Sends leaderboard requests to the server and turns the JSON replies into Result objects passed
 * to a callback. Each request method builds a header with its own message code through GetHeader,
 * adds a small JSON body made with string.Format, and posts it through QuanolixCloud.Post. Post is
 * given one delegate for a reply and one for a failure. Replies are parsed with SimpleJSON, and
 * ConstructBaseResult sets IsOk from the reply's ok flag before the method may attach a typed
 * Item. Failures go through ConstructErrorBaseResult. LeaderBoard wraps one board name so calls
 * need not repeat it, and it answers locally with an error when it was created invalid.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

namespace DalviVex
{
    /// <summary>
    /// Score structure for receiving rank and score results from the server.
    /// </summary>
    public class ScoreEntry
    {
        /// <summary>
        /// Filled by QueryRange from the id and score strings of each reply entry.
        /// </summary>
        public ulong Id;
        public ulong Score;
    }

    /// <summary>
    /// Entry structure for receiving leaderboard data from server.
    /// </summary>
    public class LeaderboardEntry
    {
        /// <summary>
        /// Both parts come from one server name string that GetLeaderboardList splits at ':'.
        /// </summary>
        public string Name;
        public string Description;
    }

    /// <summary>
    /// Rank and score structure for receiving ranks and score from server.
    /// </summary>
    public class RankEntry
    {
        /// <summary>
        /// Built by GetRankAndScore from the rank and score strings at the top level of the reply.
        /// </summary>
        public ulong Rank;
        public ulong Score;

        public RankEntry( ulong iRank, ulong iScore )
        {
            Rank = iRank;
            Score = iScore;
        }
    }

    //------------------------Collection Types--------------------------//

    public class ScoreList : List< ScoreEntry > { }
    public class LeaderboardList : List< LeaderboardEntry > { }
    //------------------------------------------------------------------//

    public class LeaderboardModule
    {
        /// <summary>
        /// Every reply and failure handler in this class ends by calling this delegate once.
        /// </summary>
        public delegate void LeaderboardResultCallback( Result response );

        /// <summary>
        /// IsOk carries the server's ok flag, while Code is OK for any reply passed through
        /// ConstructBaseResult, so callers should test IsOk rather than Code. Depending on the
        /// request, Item holds a LeaderboardList, a LeaderBoard, a ScoreList, a RankEntry or a
        /// boxed ulong, and is null otherwise.
        /// </summary>
        public class Result
        {
            public bool IsOk { get; set; }
            public string Message { get; set; }
            public GCRetCode Code { get; set; }
            public System.Object Item { get; set; }
        }

        /// <summary>
        /// Object that represents a single leaderboard and allows direct manipulation,
        /// without the need to specify the board's name.
        /// </summary>
        public class LeaderBoard
        {
            private LeaderboardModule parentModule;
            private string Name;
            /// <summary>
            /// When false, every method calls its callback at once with Error() and posts nothing.
            /// </summary>
            private bool Valid;

            public LeaderBoard( string name, LeaderboardModule module, bool valid )
            {
                Name = name;
                parentModule = module;
                Valid = valid;
            }

            public void AddScore( ulong score, LeaderboardResultCallback callback )
            {
                if ( Valid  )
                {
                    // Forwards with the stored name. The module reads the user ID for itself.
                    parentModule.AddScore( Name, score, callback );
                }
                else
                {
                    callback( Error() );
                }
            }

            public void Clear( LeaderboardResultCallback callback )
            {
                if ( Valid )
                {
                    parentModule.Clear( Name, callback );
                }
                else
                {
                    callback( Error() );
                }
            }

            public void GetRankAndScore( LeaderboardResultCallback callback )
            {
                if( Valid )
                {
                    parentModule.GetRankAndScore( Name, callback );
                }
                else
                {
                    callback( Error() );
                }
            }

            /// <summary>
            /// Queries the leaderboard for a ranked range of scores.
            /// </summary>
            /// <param name="start">
            /// Rank to start the query with.
            /// </param>
            /// <param name="num">
            /// Number of scores to return.
            /// </param>
            public void QueryRange( ulong start, ulong num, LeaderboardResultCallback callback )
            {
                if ( Valid )
                {
                    parentModule.QueryRange( Name, start, num, callback );
                }
                else
                {
                    callback( Error() );
                }
            }

            public void GetNumScores( LeaderboardResultCallback callback )
            {
                if ( Valid )
                {
                    parentModule.GetNumScores( Name, callback );
                }
                else
                {
                    callback( Error() );
                }
            }

            /// <summary>
            /// Builds a new failed Result on each call, with Code ERROR and no Item.
            /// </summary>
            private Result Error()
            {
                Result result = new Result();
                result.IsOk = false;
                result.Message = "No leaderboard connection.";
                result.Code = GCRetCode.ERROR;

                return result;
            }
        }

        /// <summary>
        /// Gets the list of leaderboards associated with the game.
        /// </summary>
        public void GetLeaderboardList( LeaderboardResultCallback callback )
        {
            // This request has no body, so the header's length field stays 0 and only the 16
            // header bytes are posted.
            HermodrHeader header = GetHeader( 1006 );

            QuanolixCloud.Post( header.GetHeader(), delegate( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                Result result = ConstructBaseResult( node );

                // When the reply is not ok or lists no boards, Item stays null rather than
                // becoming an empty list.
                if ( result.IsOk && node[ "boards" ].Count > 0 )
                {
                    LeaderboardList entries = new LeaderboardList();

                    foreach ( JSONNode n in node[ "boards" ].Children )
                    {
                        LeaderboardEntry entry = new LeaderboardEntry();

                        // Split the result here.
                        string temp = (string)n[ "name" ];
                        // A name of "weekly:Top scores" gives Name "weekly" and Description "Top
                        // scores". Any text after a second colon is dropped.
                        string[] split = temp.Split( ':' );
                        entry.Name = split[ 0 ];
                        entry.Description = split[ 1 ];

                        entries.Add( entry );
                    }

                    result.Item = entries;
                }

                callback( result );
            },
            delegate( GCRetCode code, string reply )
            {
                // On failure, the result carries the code from Post and a message taken from the
                // raw reply text.
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Gets the specified board.
        /// </summary>
        public void GetBoard( string boardName, LeaderboardResultCallback callback )
        {
            HermodrHeader header = GetHeader( 1008 );

            // Doubled braces are literal braces in string.Format, so boardName "arena" yields
            // {"name":"arena"}.
            string message = "{{\"name\":\"{0}\"}}";
            string json = string.Format( message, boardName );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                // The exists flag decides the branch. A missing board is reported as NOT_FOUND
                // with the server's err text. An existing board yields a valid LeaderBoard bound
                // to this module, with IsOk still taken from ok.
                if ( node[ "exists" ].AsBool )
                {
                    Result result = ConstructBaseResult( node );
                    result.Item = new LeaderBoard( boardName, this, true );

                    callback( result );
                }
                else
                {
                    callback( ConstructErrorResult( GCRetCode.NOT_FOUND, node ) );
                }
            } ,
            delegate( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// The game server will compare this players id to the id of his current entry,
        /// if the id's match the game server will update his entry, if there is no
        /// entry for this id then the entry will be created.
        /// </summary>
        public void AddScore( string name, ulong score, LeaderboardResultCallback callback )
        {
            HermodrHeader header = GetHeader( 1001 );

            string message = "{{\"name\":\"{0}\",\"id\":{1},\"score\":{2} }}";
            // The user ID goes into both the body and the header. Board "main" with score 500
            // gives {"name":"main","id":<user ID>,"score":500 }.
            string json = string.Format( message, name, QuanolixCloud._userID, score );

            byte[] buffer = header.AppendMessage( json );
            QuanolixCloud.Post( buffer, delegate ( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                Result result = ConstructBaseResult( node );

                callback( result );
            },
            delegate ( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Queries the leaderboard for a ranked range of scores.
        /// </summary>
        /// <param name="start">
        /// Rank to start the query with.
        /// </param>
        /// <param name="num">
        /// Number of scores to return.
        /// </param>
        public void QueryRange( string name, ulong start, ulong num, LeaderboardResultCallback callback )
        {
            HermodrHeader header = GetHeader( 1002 );

            string message = "{{\"name\":\"{0}\",\"begin\":{1},\"num\":{2} }}";
            // start and num are written as bare JSON numbers under begin and num, so start 10 and
            // num 5 give "begin":10,"num":5.
            string json = string.Format( message, name, start, num );

            byte[] buffer = header.AppendMessage( json );
            QuanolixCloud.Post( buffer, delegate ( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                Result result = ConstructBaseResult( node );

                if ( result.IsOk && node[ "scores" ].Count > 0 )
                {
                    ScoreList entries = new ScoreList();

                    foreach ( JSONNode n in node[ "scores" ].Children )
                    {
                        ScoreEntry entry = new ScoreEntry();

                        // Ids and scores arrive as strings and are parsed to ulong.
                        // Convert.ToUInt64 throws on text that is not a number, which ends the
                        // handler before callback runs.
                        entry.Id = Convert.ToUInt64( (string)n[ "id" ] );
                        entry.Score = Convert.ToUInt64( (string)n[ "score" ] );

                        entries.Add( entry );
                    }

                    result.Item = entries;
                }

                callback( result );
            },
            delegate ( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Gets this players rank on the specified leaderboard.
        /// </summary>
        public void GetRankAndScore( string name, LeaderboardResultCallback callback )
        {
            HermodrHeader header = GetHeader( 1003 );

            string message = "{{\"name\":\"{0}\",\"id\":{1}}}";
            string json = string.Format( message, name, QuanolixCloud._userID );

            byte[] buffer = header.AppendMessage( json );

            QuanolixCloud.Post( buffer, delegate ( string reply )
            {
                JSONNode node = JSON.Parse( reply );
                
                Result result = ConstructBaseResult( node );

                // A reply that is not ok is replaced by a NOT_FOUND result with the server's err
                // text, whatever the server's reason was.
                if ( result.IsOk )
                {
                    result.Item = new RankEntry( Convert.ToUInt64( (string)node[ "rank" ] ), Convert.ToUInt64( (string)node[ "score" ] ) );
                    callback( result );
                }
                else
                {
                    callback( ConstructErrorResult( GCRetCode.NOT_FOUND, node ) );
                }
            },
            delegate ( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Clears the target leaderboard. This deletes all entries on that board. 
        /// </summary>
        public void Clear( string name, LeaderboardResultCallback callback )
        {
            // Only the board name is in the body. The user ID reaches the server through the
            // header alone.
            HermodrHeader header = GetHeader( 1004 );

            string message = "{{\"name\":\"{0}\"}}";
            string json = string.Format( message, name );

            byte[] buffer = header.AppendMessage( json );
            QuanolixCloud.Post( buffer, delegate ( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                Result result = ConstructBaseResult( node );

                callback( result );
            },
            delegate ( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Gets the number of scores currently on the specified leaderboard.
        /// </summary>
        public void GetNumScores( string name, LeaderboardResultCallback callback )
        {
            HermodrHeader header = GetHeader( 1005 );

            string message = "{{\"name\":\"{0}\"}}";
            string json = string.Format( message, name );

            byte[] buffer = header.AppendMessage( json );
            QuanolixCloud.Post( buffer, delegate ( string reply )
            {
                JSONNode node = JSON.Parse( reply );

                Result result = ConstructBaseResult( node );
                // The count arrives as a string and is stored in Item as a boxed ulong, so callers
                // must unbox it as ulong.
                if ( result.IsOk )
                {
                    result.Item = Convert.ToUInt64( (string)node[ "num" ] );
                }

                callback( result );
            },
            delegate ( GCRetCode code, string reply )
            {
                callback( ConstructErrorBaseResult( code, reply ) );
            } );
        }

        /// <summary>
        /// Used by every failure delegate. It takes the raw reply string and leaves the message
        /// extraction to QuanolixCloud.GetErrorMessageContent.
        /// </summary>
        internal static Result ConstructErrorBaseResult( GCRetCode code, string reply )
        {
            Result result = new Result();
            result.Code = code;
            result.Item = null;
            result.Message = QuanolixCloud.GetErrorMessageContent( reply );
            result.IsOk = false;
            return result;
        }

        /// <summary>
        /// Leaves Message null and sets Code to OK even when the reply's ok flag is false.
        /// </summary>
        internal static Result ConstructBaseResult( JSONNode reply )
        {
            Result result = new Result();
            result.Code = GCRetCode.OK;
            result.Item = null;
            result.IsOk = reply[ "ok" ].AsBool;
            return result;
        }

        /// <summary>
        /// Builds a failed result with the given code, using the reply's err string as the message.
        /// </summary>
        internal static Result ConstructErrorResult( GCRetCode code, JSONNode reply )
        {
            Result result = new Result();
            result.Code = code;
            result.Item = null;
            result.IsOk = false;
            result.Message = (string)reply[ "err" ];
            return result;
        }

        /// <summary>
        /// All requests share these header values and differ only in the message code. The length
        /// starts at 0 until AppendMessage sets it.
        /// </summary>
        private static HermodrHeader GetHeader( ushort msg )
        {
            return new HermodrHeader( 0, 2, 255, QuanolixCloudID.AppRef, msg, 0, QuanolixCloud._userID );
        }
    }
}
