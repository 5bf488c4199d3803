/*
 * Drives the option screen's parts through typed calls and taps and checks what the engine and the
 * services then hold. The quality level and the saved volumes are checked again after a restart.
 * Push notices are checked in the schedule made on pause, and the account link in the server's
 * world.
 */
using System.Linq;
using System.Reflection;
using Saga;
using UnityEngine;
using UnityEngine.Audio;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
	/// <summary>The option screen's parts: graphics quality, sound volumes, push notices, account link.</summary>
	public class SettingsTests
	{
		private static bool CheckMark(string _quality)
		{
			// Inactive objects are included, and Single throws unless exactly one CheckMark sits
			// under the named quality.
			return Object.FindObjectOfType<GraphicsSettingPopup>().GetComponentsInChildren<Transform>(true).Single(t => t.name == "CheckMark" && t.parent.name == _quality).gameObject.activeSelf;
		}

		[Fact]
		public void TheChosenQualityIsAppliedOnCloseAndAtTheNextStart()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.Typed("GraphicsSettingPopup.Show");
				Assert.True(game.ScreenShows("Low") && game.ScreenShows("High"));
				game.Tap("Medium");
				// Tapping Medium sets level 2 at once; closing the popup leaves level 1, and a
				// restart keeps it.
				Assert.Equal(2, QualitySettings.GetQualityLevel());
				game.Tap("CloseButton");
				Assert.Equal(1, QualitySettings.GetQualityLevel());

				game.Restart();
				game.Player.RunFor(0.5f);
				Assert.Equal(1, QualitySettings.GetQualityLevel());
				game.Typed("GraphicsSettingPopup.Show");
				Assert.True(CheckMark("MiddleQuality"));
				Assert.False(CheckMark("HighQuality"));
			}
		}

		[Fact]
		public void SavedVolumesComeBackAtTheNextStart()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				game.Typed("SoundPlayer.BackgroundMusicVolume 0.5");
				game.Typed("SoundPlayer.VoiceVolume 0");
				game.Typed("SoundPlayer.SaveVolumeSetting");

				game.Restart();
				game.Player.RunFor(0.5f);
				Assert.Equal(0.5f, SoundPlayer.Instance.BackgroundMusicVolume);
				// MainMixer is private, so it is read by reflection to see the decibels that were
				// actually set.
				AudioMixer mixer = (AudioMixer)typeof(SoundPlayer).GetField("MainMixer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundPlayer.Instance);
				float db;
				Assert.True(mixer.GetFloat("Voice_Volume", out db));
				// A volume of 0 is expected at -80 dB and not from the formula below, because
				// log10(0) would be negative infinity.
				Assert.Equal(-80f, db);
				Assert.True(mixer.GetFloat("BGM_Volume", out db));
				// A volume of 0.5 gives 33.22 × log10(0.5) ≈ 33.22 × -0.301 ≈ -10.0 dB, checked to
				// three decimals.
				Assert.Equal(33.22f * Mathf.Log10(0.5f), db, 3);
			}
		}

		[Fact]
		public void NoticesTurnedOffAreNotScheduled()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.Typed("PushNotificationSetting.SetPushNotificationSetting STAMINA false");
				game.Typed("PushNotificationSetting.SetPushNotificationSetting SHOP1 false");
				Assert.False(PushNotificationSetting.GetPushNotificationSetting(PushNotificationSetting.PushNotificationType.SHOP1));
				Assert.True(PushNotificationSetting.GetPushNotificationSetting(PushNotificationSetting.PushNotificationType.SHOP2));

				game.Player.Call("pause");
				var scheduled = NPBinding.NotificationService.ScheduledNotifications;
				// The pause makes the schedule; with STAMINA and SHOP1 turned off, the notices
				// left fire at hours 9, 12, 18 and 21.
				Assert.Equal(new[] { 9, 12, 18, 21 }, scheduled.Select(n => n.FireDate.Hour).OrderBy(h => h));
				Assert.DoesNotContain(scheduled, n => n.AlertBody.Contains("stamina"));
			}
		}

		[Fact]
		public void TheAccountIsLinkedToTheSignedInMember()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int state = 0;
				// The REGIST_USER check reports its state through the callback, and the state must
				// be 2104 before the transfer below.
				AteamidManager.Instance.CheckToken((_sender, _state) => state = _state, AteamidManager.ProcessId.REGIST_USER);
				Assert.True(game.Player.RunUntil(() => state != 0));
				Assert.Equal(2104, state);

				game.Player.Call("HomeMain.PressInfoButton");
				game.Player.Call("InformationPopup.LoadRequestTransfer");
				game.WaitForText("The data transfer is done.");
				// The world's one account must now carry the id of the signed-in member.
				Assert.Equal("member", game.Servers.World.Accounts.Single().MemberId);

				state = 0;
				// When the token is checked again with no process id, it must report 1.
				AteamidManager.Instance.CheckToken((_sender, _state) => state = _state);
				Assert.True(game.Player.RunUntil(() => state == 1));
			}
		}

		[Fact]
		public void AnUnknownMemberCodeFailsTheLink()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// A null callback only starts the REGIST_USER process; the scheme below carries
				// the unknown code into it.
				AteamidManager.Instance.CheckToken(null, AteamidManager.ProcessId.REGIST_USER);
				Assert.True(AteamidManager.Instance.RunProcessByScheme("ateamid/?code=nobody"));
				game.WaitForText("No transfer account was found.");
				Assert.Null(game.Servers.World.Accounts.Single().MemberId);
			}
		}
	}
}
