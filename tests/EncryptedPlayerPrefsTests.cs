/*
 * Checks that EncryptedPlayerPrefs round-trips strings, ints and floats across Engine.Reset. It
 * also checks that neither the raw key nor the plain value ends up in the PlayerPrefs file, and
 * that defaults, HasKey, DeleteKey and DeleteAll behave. Each test gets its own data folder, so no
 * values leak between tests.
 */
using System.IO;
using Saga;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
	/// <summary>The settings store keeps keys and values encrypted in PlayerPrefs.</summary>
	public class EncryptedPlayerPrefsTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this reset and the fresh Guid-named
		/// DataPath give every test its own PlayerPrefs.txt.
		/// </summary>
		public EncryptedPlayerPrefsTests()
		{
			Engine.Reset();
			Engine.DataPath = Path.Combine(Path.GetTempPath(), "saga-tests-prefs-" + System.Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void ValuesRoundTripEncryptedAndSurviveARestart()
		{
			EncryptedPlayerPrefs.SetString("vcon_account_id", "account-1");
			EncryptedPlayerPrefs.SetInt("master_volume", 7);
			EncryptedPlayerPrefs.SetFloat("voice_volume", 0.25f);

			// The reset acts as an app restart, so the reads below must come from the file rather
			// than from memory.
			Engine.Reset();
			Assert.Equal("account-1", EncryptedPlayerPrefs.GetString("vcon_account_id"));
			Assert.Equal(7, EncryptedPlayerPrefs.GetInt("master_volume"));
			Assert.Equal(0.25f, EncryptedPlayerPrefs.GetFloat("voice_volume"));
			Assert.False(PlayerPrefs.HasKey("vcon_account_id"));
			Assert.DoesNotContain("account-1", File.ReadAllText(Path.Combine(Engine.DataPath, "PlayerPrefs.txt")));
		}

		[Fact]
		public void MissingKeysGiveDefaultsAndDeletesRemove()
		{
			Assert.Equal("none", EncryptedPlayerPrefs.GetString("cache_clear", "none"));
			EncryptedPlayerPrefs.SetString("cache_clear", "1");
			EncryptedPlayerPrefs.SetString("main_menu_visible", "1");
			Assert.True(EncryptedPlayerPrefs.HasKey("cache_clear"));

			EncryptedPlayerPrefs.DeleteKey("cache_clear");
			Assert.False(EncryptedPlayerPrefs.HasKey("cache_clear"));
			Assert.True(EncryptedPlayerPrefs.HasKey("main_menu_visible"));

			EncryptedPlayerPrefs.DeleteAll();
			Assert.False(EncryptedPlayerPrefs.HasKey("main_menu_visible"));
		}
	}
}
