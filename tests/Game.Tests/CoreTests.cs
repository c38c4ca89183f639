/*
 * Tests localisation, the action scheduler and the social login resolver. The constructor calls
 * Engine.Reset before every test. Each scheduler test creates its own ActionScheduler object and
 * advances time with Engine.Run. The resolver test checks what reaches PlayerPrefs as well as what
 * reaches the callback.
 */
using System.Collections.Generic;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The app's core services: texts from the language file, actions run later by the frame loop, and the
	/// last login id kept encrypted in PlayerPrefs.
	/// </summary>
	public class CoreTests
	{
		public CoreTests()
		{
			// xUnit builds a new instance for each fact, so this reset runs before every test.
			Engine.Reset();
		}

		[Fact]
		public void Localisation_GivesTheLanguageFileTextWithItsArguments()
		{
			LocalisedString header = new LocalisedString("BUILDING_UPGRADE_HEADER");

			// The argument 3 must appear in the language file's text in its placeholder's place.
			Assert.Equal("Upgrade to level 3", header.Format(3));
			Assert.Equal("Quit", Localisation.Get().GetRawString("QUIT_BUTTON"));
		}

		[Fact]
		public void Localisation_MissingKeyGivesTheKey()
		{
			// An unknown key comes back as the key itself, both from GetString and from the cast
			// of a LocalisedString.
			Assert.Equal("NO_SUCH_KEY", Localisation.Get().GetString("NO_SUCH_KEY"));
			Assert.Equal("NO_SUCH_KEY", (string)new LocalisedString("NO_SUCH_KEY"));
		}

		[Fact]
		public void ActionScheduler_RunsAnActionOnceAfterItsDelay()
		{
			new GameObject("ActionScheduler", typeof(ActionScheduler));
			int runs = 0;
			ActionScheduler.Get().ScheduleAction(() => runs++, 1f);

			// After 0.9 of time the 1-second delay has not passed, so the count stays 0. After the
			// next run it has passed, and the action has run exactly once.
			Engine.Run(0.9f, 0.1f);
			Assert.Equal(0, runs);

			Engine.Run(1f, 0.1f);
			Assert.Equal(1, runs);
			Assert.False(ActionScheduler.Get().ContainsAction(() => runs++));
		}

		[Fact]
		public void ActionScheduler_RemovedActionNeverRunsAndRescheduledOneWaitsTheNewDelay()
		{
			new GameObject("ActionScheduler", typeof(ActionScheduler));
			var log = new List<string>();
			// The actions are kept in variables so that RemoveAction and RescheduleAction receive
			// the same delegate instances that were scheduled.
			System.Action removed = () => log.Add("removed");
			System.Action rescheduled = () => log.Add("rescheduled");
			ActionScheduler scheduler = ActionScheduler.Get();
			scheduler.ScheduleAction(removed, 0.5f);
			scheduler.ScheduleAction(rescheduled, 0.5f);

			scheduler.RemoveAction(removed);
			// The new 2-second delay replaces the 0.5 one. After 1 of time nothing has run, but
			// the rescheduled action is still pending. After a further 1.2 (2.2 in total) only
			// that action has run, and the removed one never has.
			scheduler.RescheduleAction(rescheduled, 2f);
			Engine.Run(1f, 0.1f);
			Assert.Empty(log);
			Assert.True(scheduler.ContainsAction(rescheduled));

			Engine.Run(1.2f, 0.1f);
			Assert.Equal(new[] { "rescheduled" }, log);
		}

		[Fact]
		public void SocialUserProfileResolver_KeepsTheLoginIdEncryptedAndFallsBackToIt()
		{
			GameObject social = new GameObject("SocialController", typeof(SocialController));
			social.GetComponent<SocialController>()._DebugUserID = "player-42";

			SocialPlayer signedIn = null;
			new SocialUserProfileResolver(player => signedIn = player).Resolve();
			Assert.Equal("player-42", signedIn.UserProfile.ID);

			// The PlayerPrefs key is the MD5 hash of the key name. The stored value must be
			// non-empty yet not contain the plain id, so the id is kept encoded.
			string stored = PlayerPrefs.GetString(MD5Hash.Compute("LastSocialServiceLoginUserId"), null);
			Assert.False(string.IsNullOrEmpty(stored));
			Assert.DoesNotContain("player-42", stored);

			// The next start's log-in fails: the resolver finishes with the id it stored.
			social.GetComponent<SocialController>()._DebugUserID = string.Empty;
			SocialPlayer fallback = null;
			new SocialUserProfileResolver(player => fallback = player).Resolve();
			Assert.Equal("player-42", fallback.UserProfile.ID);
		}
	}
}
