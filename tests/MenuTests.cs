/*
 * xUnit tests that drive the menu through the text GUI stub, clicking and typing by label and then
 * checking GUI.screen. They cover the profile name checks and saving through the PlayerPrefs file,
 * reuse of an existing player data object, the LAN view with only Create enabled, and MFilter's
 * rules.
 */
using System.IO;
using UnityEngine;
using Filter;
using MultiPlayer;
using Xunit;

public class MenuTests
{
	[Fact]
	public void ProfileNameIsCheckedSavedAndReadBack()
	{
		Scene.Build();
		// Removing the prefs file first makes the profile show its default name; STUB_PLAYERPREFS
		// must be set, since File.Delete throws on null.
		File.Delete(System.Environment.GetEnvironmentVariable("STUB_PLAYERPREFS"));
		Scene.Frames(2);
		Scene.Click("[Profil]");
		Assert.Contains("\"New Player\"", GUI.screen);
		
		Scene.Type("UserName", "");
		Scene.Click("[Save]");
		Assert.Contains("Change profil failed : all fields must be completed.", GUI.screen);
		Scene.Type("UserName", "bad name");
		Scene.Click("[Save]");
		Assert.Contains("your userName must contain only alphanumeric", GUI.screen);
		Scene.Type("UserName", "Good_Name1");
		Scene.Click("[Save]");
		Assert.DoesNotContain("failed", GUI.screen);
		Scene.Click("[Back]");
		Assert.StartsWith("1 button [Profil]\n2 button [Multiplayer LAN]", GUI.screen);
		
		//the next start reads it back
		Scene.Start();
		Scene.Click("[Profil]");
		Assert.Contains("\"Good_Name1\"", GUI.screen);
	}
	
	[Fact]
	public void ExistingPlayerDataIsReusedAndItsNameWins()
	{
		MMenu m = Scene.Build().GetComponent<MMenu>();
		// This instance exists before the first frame, so the menu must pick it up instead of
		// making a new one, and it must keep its name.
		GameObject kept = Object.Instantiate(m.playerDataPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		kept.GetComponent<MPlayerData>().playerName = "Kept";
		Scene.Frames(2);
		Scene.Click("[Profil]");
		Assert.Same(kept, m.playerDataObj);
		Assert.Contains("\"Kept\"", GUI.screen);
	}
	
	[Fact]
	public void CreateAloneShowsItsForm()
	{
		MLMenu lan = Scene.Build().GetComponent<MLMenu>();
		lan.useJoinIP = false;
		lan.useNetworkGames = false;
		Scene.Frames(2);
		Scene.Click("[Multiplayer LAN]");
		Assert.Contains("cell (x) Create game", GUI.screen);
		Assert.DoesNotContain("View games", GUI.screen);
		Assert.Contains("Game name :", GUI.screen);
	}
	
	[Fact]
	public void FilterRules()
	{
		Assert.False(MFilter.CheckName(null));
		Assert.Equal("empty", MFilter.error);
		Assert.False(MFilter.CheckName(""));
		Assert.Equal("empty", MFilter.error);
		Assert.False(MFilter.CheckName("a-b"));
		Assert.NotEqual("empty", MFilter.error);
		// Non-ASCII letters fail, because the pattern allows only A-Z, a-z, 0-9 and underscore.
		Assert.False(MFilter.CheckName("é"));
		Assert.True(MFilter.CheckName("Aa_09"));
		Assert.True(MFilter.CheckNumber("25000"));
		Assert.False(MFilter.CheckNumber("25a"));
		Assert.NotEqual("empty", MFilter.error);
		Assert.False(MFilter.CheckNumber(""));
		Assert.Equal("empty", MFilter.error);
	}
}
