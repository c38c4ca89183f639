/*
 * Keeps one Leaderboard per Board value behind a single instance created on first Get, and
 * forwards refresh and entry queries to the matching Leaderboard by key.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Our
{
    public class GameLeaderboards
    {
        private const string TAG = "GameLeaderboards: ";


        public enum Board
        {
            GlobalVictoryPoints,
        }


        private static GameLeaderboards _Instance = null;


        private Dictionary< Board , Leaderboard > _Leaderboards = new Dictionary< Board , Leaderboard >{ };


        private GameLeaderboards()
        {
            // Boards are created by casting 0..count-1 to Board, so the enum values must stay
            // consecutive from zero.
            int bordsCount = Enum.GetNames( typeof( Board ) ).Length;
            for( int i = 0 ; i < bordsCount ; ++i )
            {
                _Leaderboards.Add( (Board)i , new Leaderboard( (Board)i ) );
            }
        }


        public static GameLeaderboards Get()
        {
            return _Instance ?? ( _Instance = new GameLeaderboards() );
        }


        public void RefreshLeaderboard( Board board , Leaderboard.RefreshResponseDelgate callback )
        {
            this._Leaderboards[ board ].Refresh( callback );
        }


        /// <summary>
        /// Returns the leaderboard's current list; a successful refresh replaces it with a new
        /// list, so a list fetched earlier misses the new entries.
        /// </summary>
        public List< LeaderboardEntry > GetEntries( Board board )
        {
            return this._Leaderboards[ board ].Entries;
        }
    }
}
