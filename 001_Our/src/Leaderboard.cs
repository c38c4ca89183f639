/*
 * Fetches one leaderboard's entries through a cloud game message and hands the outcome to a
 * caller's callback on the main thread. The stored callback doubles as a pending flag. Refresh
 * sends a request only when none is outstanding, and each completion invokes the callback and then
 * clears it. A caller must therefore wait for its callback before refreshing again.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Our
{
    public class Leaderboard
    {
        private const string TAG = "Leaderboard: ";


        public delegate void RefreshResponseDelgate( bool success );


        private GameLeaderboards.Board _Board;
        private List< LeaderboardEntry > _Entries = new List< LeaderboardEntry >{};


        public List< LeaderboardEntry > Entries
        {
            get
            {
                return this._Entries;
            }
        }

        /// <summary>
        /// Non-null while a request is outstanding; it is set in Refresh and cleared inside each
        /// queued completion.
        /// </summary>
        private RefreshResponseDelgate RefreshResponse;


        private Leaderboard()
        {
        }
        
        public Leaderboard( GameLeaderboards.Board board )
        {
            this._Board = board;
        }


        public void Refresh( RefreshResponseDelgate callback )
        {
            if( callback == null )
            {
                Debug.LogError( TAG + "Refresh callback parameter is null." );
            }

            // A call made while a request is pending does nothing, and its callback is never
            // invoked.
            if( this.RefreshResponse == null )
            {
                this.RefreshResponse = callback;

                switch( this._Board )
                {
                    case GameLeaderboards.Board.GlobalVictoryPoints:
                        CloudGameMessage msg = new CloudGameMessage( CloudGameMessage.Type.LEADERBOARD_ENTRIES , GameMessageResponseDelegate );
                        msg.Send();
                        return;
                }
            }
        }


        /// <summary>
        /// Receives the result code and raw payload. Parsing runs on whatever thread calls this,
        /// while the callback is queued onto the main thread.
        /// </summary>
        void GameMessageResponseDelegate( CloudGameMessage.Type type , DalviVex.GCRetCode code , object data )
        {
            if( code != DalviVex.GCRetCode.OK )
            {
                Utilities.Concurrency.ThreadingHelper.Get().QueueOnMainThread( () =>
                {
                    this.RefreshResponse( false );
                    this.RefreshResponse = null;
                } );
            }
            else
            {
                try
                {
                    // The payload is read as a JSON array. _Entries is replaced before the
                    // callback is queued, so the callback already sees the new list.
                    JArray entries = JArray.Parse( Convert.ToString( data ) );
                    this._Entries = entries.ToObject<List<LeaderboardEntry>>();
                    Utilities.Concurrency.ThreadingHelper.Get().QueueOnMainThread( () =>
                    {
                        this.RefreshResponse( true );
                        this.RefreshResponse = null;
                    } );
                }
                catch( Exception ex )
                {
                    // A parse or conversion failure leaves the previous _Entries in place and
                    // reports false.
                    Debug.LogException( ex );
                    Utilities.Concurrency.ThreadingHelper.Get().QueueOnMainThread( () =>
                    {
                        this.RefreshResponse( false );
                        this.RefreshResponse = null;
                    } );
                }
            }
        }
    }


    /// <summary>
    /// Opt-in serialization maps only the [JsonProperty] fields, under their field names such as
    /// _UserID; keys missing from the JSON keep the constructor defaults.
    /// </summary>
    [Serializable]
    [JsonObject( MemberSerialization.OptIn )]
    public class LeaderboardEntry
    {
        [JsonProperty]
        [SerializeField]
        private string _UserID;
        [JsonProperty]
        [SerializeField]
        private string _UserName;
        [JsonProperty]
        [SerializeField]
        private UInt64 _Rank;
        [JsonProperty]
        [SerializeField]
        private UInt64 _Score;
        [JsonProperty]
        [SerializeField]
        private Int32 _CommanderLevel;
        [JsonProperty]
        [SerializeField]
        private bool _IsMe;

        public LeaderboardEntry()
        {
            this._UserID = String.Empty;
            this._UserName = String.Empty;
            this._Rank = 0;
            this._Score = 0;
            this._CommanderLevel = 0;
            this._IsMe = false;
        }


        public string UserID
        {
            get { return this._UserID; }
        }


        public string UserName
        {
            get { return this._UserName; }
        }


        public UInt64 Rank
        {
            get { return this._Rank; }
        }


        public UInt64 Score
        {
            get { return this._Score; }
        }


        public Int32 CommanderLevel
        {
            get { return this._CommanderLevel; }
        }


        public bool IsMe
        {
            get { return this._IsMe; }
        }
    }
}
