/*
 * Exercises the QuanolixCloud client's user, storage and leaderboard modules directly against a
 * local CloudServer, without the game around them. The constructor starts the server and
 * initializes the client with the server's port, and Dispose shuts the client down before stopping
 * the server. Every library call reports through a callback, and Call and Query turn that callback
 * into a blocking wait of up to five seconds. Each test therefore reads as a straight sequence of
 * requests and assertions on the returned code, message or item.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviVex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The cloud client library (002/003_DalviVex) against the server stand-in on 127.0.0.1.
	/// </summary>
	public class CloudLibraryTests : IDisposable
	{
		private readonly CloudServer _Server = new CloudServer();

		public CloudLibraryTests()
		{
			_Server.Start();
			QuanolixCloudConfiguraion configuration = new QuanolixCloudConfiguraion();
			// The server address is only a host and port, built from the port the started server
			// listens on.
			configuration._ServerURL = "127.0.0.1:" + _Server.Port;
			QuanolixCloud.Initialize(configuration);
		}

		public void Dispose()
		{
			QuanolixCloud.Shutdown();
			_Server.Stop();
		}

		private static UserModule Users
		{
			get { return QuanolixCloud.GetUserModule(); }
		}

		private static StorageModule Storage
		{
			get { return QuanolixCloud.GetStorageModule(); }
		}

		/// <summary>
		/// Makes the call and waits for the event it reports.
		/// </summary>
		private static (GCRetCode Code, string Message) Call(Action<EventCallback> call)
		{
			// TrySetResult keeps the first report if a call fires its callback more than once.
			TaskCompletionSource<(GCRetCode, string)> done = new TaskCompletionSource<(GCRetCode, string)>();
			call((code, message) => done.TrySetResult((code, message)));
			// After 5000 ms with no event the test fails instead of hanging.
			Assert.True(done.Task.Wait(5000), "no event");
			return done.Task.Result;
		}

		private static LeaderboardModule.Result Query(Action<LeaderboardModule.LeaderboardResultCallback> call)
		{
			TaskCompletionSource<LeaderboardModule.Result> done = new TaskCompletionSource<LeaderboardModule.Result>();
			call(result => done.TrySetResult(result));
			Assert.True(done.Task.Wait(5000), "no result");
			return done.Task.Result;
		}

		/// <summary>
		/// Creates the e-mail account if needed and signs in; returns the user id.
		/// </summary>
		private static uint SignIn(string email)
		{
			string login = null;
			// CreateOrAuthenticate hands the login JSON to its own callback, and the id is read
			// from that JSON's "uid" field.
			Assert.Equal(GCRetCode.OK, Call(cb => Users.CreateOrAuthenticate(GCLogInType.EMAIL_USER, email, "secret", json => login = json, cb)).Code);
			return (uint)JObject.Parse(login)["uid"];
		}

		[Fact]
		public void UserIsCreatedSignedInAndNamed()
		{
			var created = Call(cb => Users.CreateUser(GCLogInType.EMAIL_USER, "ann@example.com", "secret", cb));
			Assert.Equal(GCRetCode.OK, created.Code);
			// A second creation with the same e-mail login is answered with DUPLICATE_REQUEST.
			Assert.Equal(GCRetCode.DUPLICATE_REQUEST, Call(cb => Users.CreateUser(GCLogInType.EMAIL_USER, "ann@example.com", "secret", cb)).Code);

			string login = null;
			Assert.Equal(GCRetCode.OK, Call(cb => Users.Authenticate(GCLogInType.EMAIL_USER, "ann@example.com", "secret", json => login = json, cb)).Code);
			Assert.True(Users.IsLoggedIn());
			// The id in the creation reply equals the id the sign-in returns.
			Assert.Equal((uint)JObject.Parse(created.Message)["uid"], (uint)JObject.Parse(login)["uid"]);

			Assert.Equal(GCRetCode.OK, Call(cb => Users.SetUserName("Ann", cb)).Code);
			string name = null;
			Assert.Equal(GCRetCode.OK, Call(cb => Users.GetUserName((userID, json) => name = json, cb)).Code);
			// The stored name comes back in the "u" field of the JSON.
			Assert.Equal("Ann", (string)JObject.Parse(name)["u"]);
		}

		[Fact]
		public void SessionIsQueriedRefreshedAndEndsWhenTheUserIsRemoved()
		{
			SignIn("ann@example.com");
			Assert.Equal(GCRetCode.OK, Call(cb => Users.QuerySession(cb)).Code);
			Assert.Equal(GCRetCode.OK, Call(cb => Users.RefreshSession(cb)).Code);

			// Removing the account signs the client out, and the same credentials then find no
			// user.
			Assert.Equal(GCRetCode.OK, Call(cb => Users.Remove(GCLogInType.EMAIL_USER, "ann@example.com", "secret", cb)).Code);
			Assert.False(Users.IsLoggedIn());
			Assert.Equal(GCRetCode.NOT_FOUND, Call(cb => Users.Authenticate(GCLogInType.EMAIL_USER, "ann@example.com", "secret", json => { }, cb)).Code);
		}

		[Fact]
		public void LinkedAccountSignsInToTheSameUserUntilUnlinked()
		{
			uint ann = SignIn("ann@example.com");
			Assert.Equal(GCRetCode.OK, Call(cb => Users.LinkAccount(GCLogInType.FACEBOOK_USER, "fb-ann", "fbtoken", cb)).Code);
			Users.LogOut();

			string login = null;
			Assert.Equal(GCRetCode.OK, Call(cb => Users.Authenticate(GCLogInType.FACEBOOK_USER, "fb-ann", "fbtoken", json => login = json, cb)).Code);
			Assert.Equal(ann, (uint)JObject.Parse(login)["uid"]);

			// After the e-mail login is unlinked, signing in with it answers NOT_FOUND, while the
			// user stays linked to the other account.
			Assert.Equal(GCRetCode.OK, Call(cb => Users.UnlinkAccount(GCLogInType.EMAIL_USER, "ann@example.com", null, cb)).Code);
			Users.LogOut();
			Assert.Equal(GCRetCode.NOT_FOUND, Call(cb => Users.Authenticate(GCLogInType.EMAIL_USER, "ann@example.com", "secret", json => { }, cb)).Code);
		}

		[Fact]
		public void GameRecordIsSetReadScannedAndDeleted()
		{
			SignIn("ann@example.com");
			// The escaped quotes and apostrophe check that the record is stored and read back
			// character for character.
			const string record = "{\"level\":3,\"name\":\"Ann's \\\"base\\\"\"}";
			Assert.Equal(GCRetCode.OK, Call(cb => Storage.SetGameData("base", record, cb)).Code);

			string read = null;
			Assert.Equal(GCRetCode.OK, Call(cb => Storage.GetGameData("base", (key, value) => read = value, cb)).Code);
			Assert.Equal(record, read);
			string scan = null;
			// The scan's code is not checked; its value only has to name the key.
			Call(cb => Storage.ScanGameData((key, value) => scan = value, 0, cb));
			Assert.Contains("\"key\":\"base\"", scan);

			Assert.Equal(GCRetCode.OK, Call(cb => Storage.DeleteGameData("base", cb)).Code);
			Assert.Equal(GCRetCode.NO_DATA, Call(cb => Storage.GetGameData("base", (key, value) => { }, cb)).Code);
		}

		[Fact]
		public void UserRecordIsKeptForItsOwnUser()
		{
			SignIn("ann@example.com");
			Assert.Equal(GCRetCode.OK, Call(cb => Storage.SetUserData("save", "coins=5", cb)).Code);
			string read = null;
			Assert.Equal(GCRetCode.OK, Call(cb => Storage.GetUserData("save", (key, value) => read = value, cb)).Code);
			Assert.Equal("coins=5", read);

			Users.LogOut();
			SignIn("bob@example.com");
			// Another user sees no data under the same key, because user records are kept per
			// user.
			Assert.Equal(GCRetCode.NO_DATA, Call(cb => Storage.GetUserData("save", (key, value) => { }, cb)).Code);
		}

		[Fact]
		public void ScoresAreRankedOnTheBoard()
		{
			_Server.AddBoard("pvp", "Weekly PvP");
			LeaderboardModule boards = QuanolixCloud.GetLeaderboardModule();
			// The board list and the board lookup are made before anyone signs in.
			LeaderboardList list = (LeaderboardList)Query(cb => boards.GetLeaderboardList(cb)).Item;
			Assert.Equal("Weekly PvP", list.Single(b => b.Name == "pvp").Description);
			LeaderboardModule.LeaderBoard board = (LeaderboardModule.LeaderBoard)Query(cb => boards.GetBoard("pvp", cb)).Item;

			uint ann = SignIn("ann@example.com");
			Assert.True(Query(cb => board.AddScore(100, cb)).IsOk);
			Users.LogOut();
			uint bob = SignIn("bob@example.com");
			Assert.True(Query(cb => board.AddScore(300, cb)).IsOk);
			// The second score replaces the first: the range shows 200, not 300, so a user's
			// latest score is kept rather than its best.
			Assert.True(Query(cb => board.AddScore(200, cb)).IsOk);

			ScoreList range = (ScoreList)Query(cb => board.QueryRange(0, 10, cb)).Item;
			Assert.Equal(new ulong[] { bob, ann }, range.Select(s => s.Id));
			Assert.Equal(new ulong[] { 200, 100 }, range.Select(s => s.Score));
			RankEntry mine = (RankEntry)Query(cb => board.GetRankAndScore(cb)).Item;
			// The top place is rank 0 in this module.
			Assert.Equal((0UL, 200UL), (mine.Rank, mine.Score));
			Assert.Equal(GCRetCode.NOT_FOUND, Query(cb => boards.GetBoard("nope", cb)).Code);
		}

		[Fact]
		public void UserNameOfSeventeenCharactersIsRefused()
		{
			SignIn("ann@example.com");
			// Seventeen characters is one over the limit of 16 that the server's message names.
			var result = Call(cb => Users.SetUserName("Abcdefghijklmnopq", cb));
			Assert.Equal(GCRetCode.ERROR, result.Code);
			Assert.Equal("User name is too long. Maximum allowed length is 16.", result.Message);
		}

		[Fact]
		public void CallsThatNeedSignInAreRefusedWhileSignedOut()
		{
			// While signed out, these calls are refused with the server's own messages, or with
			// NOT_AUTHORISED.
			Assert.Equal("Not permitted while not logged in.", Call(cb => Users.QuerySession(cb)).Message);
			Assert.Equal("Must be logged in to save user data.", Call(cb => Storage.SetUserData("save", "coins=5", cb)).Message);
			Assert.Equal(GCRetCode.NOT_AUTHORISED, Call(cb => Storage.GetUserData("save", (key, value) => { }, cb)).Code);
		}

		[Fact]
		public void UnreachableServerIsReportedAsNoInternet()
		{
			// With the server stopped, the request cannot connect and is reported as NO_INTERNET.
			_Server.Stop();
			Assert.Equal(GCRetCode.NO_INTERNET, Call(cb => Storage.GetGameData("base", (key, value) => { }, cb)).Code);
		}
	}
}
