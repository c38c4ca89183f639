using System;
using System.Diagnostics;
using System.Threading;
using DalviVex;
using Our;
using UnityEngine;
using Utilities.Concurrency;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's cloud layer against the server stand-in on 127.0.0.1.
	/// </summary>
	public class CloudGameTests : IDisposable
	{
		private const string DebugUser = "cloud-tester";
		//! The first user a fresh server creates: the debug user.
		private const uint ServerUser = 1;

		private readonly CloudServer _Server = new CloudServer();

		public CloudGameTests()
		{
			_Server.Start();
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			_Server.Stop();
		}

		[Fact]
		public void Leaderboard_RefreshFillsTheEntriesFromTheServer()
		{
			_Server.AddBoard("GlobalVictoryPoints", "Victory points");
			SignIn();
			LeaderboardModule.Result scored = null;
			QuanolixCloud.GetLeaderboardModule().AddScore("GlobalVictoryPoints", 500, result => scored = result);
			Assert.True(WaitUntil(() => scored != null));

			bool? refreshed = null;
			GameLeaderboards.Get().RefreshLeaderboard(GameLeaderboards.Board.GlobalVictoryPoints, success => refreshed = success);

			Assert.True(WaitUntil(() => refreshed != null));
			Assert.True(refreshed);
			Our.LeaderboardEntry entry = Assert.Single(GameLeaderboards.Get().GetEntries(GameLeaderboards.Board.GlobalVictoryPoints));
			Assert.Equal(ServerUser.ToString(), entry.UserID);
			Assert.Equal(1UL, entry.Rank);
			Assert.Equal(500UL, entry.Score);
			Assert.True(entry.IsMe);
		}

		#region Helpers
		//! The cloud's part of the start: the client initialised and the debug user signed in.
		private void SignIn()
		{
			new GameObject("ThreadingHelper", typeof(ThreadingHelper));
			new GameObject("Cloud").AddComponent<Cloud>()._Configuration._ServerURL = "127.0.0.1:" + _Server.Port;
			Cloud.Get().Initalise(result => { });
			GCRetCode? signedIn = null;
			CloudUserRequest.CreateOrAuthenticate(GCLogInType.OTHER_ACCOUNT_USER, DebugUser, "", result => signedIn = result);
			Assert.True(WaitUntil(() => signedIn != null));
			Assert.Equal(GCRetCode.OK, signedIn);
		}

		//! Runs frames until the condition holds; the server answers in real time, so this waits real time too.
		private static bool WaitUntil(Func<bool> condition, double seconds = 10)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
					return false;
				Engine.Step();
				Thread.Sleep(1);
			}
			return true;
		}
		#endregion
	}
}
