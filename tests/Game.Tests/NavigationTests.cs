/*
 * Drives the game's panels through simulated clicks and key presses on a Player, then checks which
 * panel PanelManager reports as current, which objects are active and what labels show. Most tests
 * begin from Play.Start or Play.Lobby, each with a fresh temporary data folder. Restart and
 * Cleared read saved state back through a new Player, so options and progress are checked after a
 * reload. The helpers read engine singletons directly, so the tests rely on Play's assembly
 * attribute that runs them one at a time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// start screen, lobby, options, quit, back key, update and expire panels, played through the main scene
public class NavigationTests
{
	/// <summary>
	/// The panel PanelManager treats as current. Overlays such as the quit dialog or the gold panel
	/// can be shown while this still reports the panel beneath them.
	/// </summary>
	static PanelType Current
	{
		get { return PanelManager.GetInstance().PanelCurrent; }
	}

	/// <summary>
	/// Unity's GameObject.Find skips inactive objects, so false means the object is hidden or
	/// absent.
	/// </summary>
	static bool Active(string name)
	{
		return GameObject.Find(name) != null;
	}

	/// <summary>
	/// If the object is inactive or missing, Find returns null and reading the text throws, which
	/// fails the calling test.
	/// </summary>
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	static AudioSource LobbyMusic
	{
		// The sound prefabs are indexed by the SoundType value cast to int.
		get { return ConstantObj.Instance.m_pfSound[(int)SoundType.Sounds_BG_lobby].GetComponent<AudioSource>(); }
	}

	static string Key(MapPreferences.MapPreferencesEnum key)
	{
		// Turns the enum into the stored preference name by indexing a parallel string array with
		// the enum's value.
		return MapPreferences.MapPreferencesString[(int)key];
	}

	// the same data folder, a new player (the game restarted)
	static Player Restart()
	{
		// Reads whatever folder UNITY_PERSISTENT_DATA_PATH names at the moment of the call, so the
		// reloaded state is that folder's.
		return new Player("Load", 1, Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"));
	}

	// a player whose saved progress has cleared E01-1 .. E01-<cleared> and reached the next map
	static Player Cleared(int cleared)
	{
		// Start a game first so that MapDataManager and PlayerData hold loaded data before
		// progress is written into them.
		Play.Lobby();
		// For cleared = 3 this marks E01-1, E01-2 and E01-3 as cleared.
		for (int i = 1; i <= cleared; i++)
			MapDataManager.GetInstance().SetStageCleared(MapDataManager.GetInstance().GetMap("E01-" + i));
		string next = MapDataManager.GetInstance().GetMap("E01-" + cleared).Next1;
		// Substring(4) drops the four-character episode prefix, so a name like E01-4 gives the
		// stage part 4.
		PlayerData.GetInstance().SaveCurrentMap(next, "E01", next.Substring(4));
		// The progress only takes effect after a new Player reloads the saved folder and goes on
		// to the lobby.
		return Play.Lobby(Restart());
	}

	[Theory]
	[InlineData("QuitBtnNo", false)]
	[InlineData("QuitBtnYes", true)]
	public void QuitDialogClosesOrQuits(string button, bool quits)
	{
		Player p = Play.Start();
		p.Run("click StartBtnExit");
		Assert.True(Active("QuitPanel"));
		p.Run("click " + button);
		Assert.Equal(quits, Engine.QuitRequested);
		// After a quit there is nothing more to check; only the No button must also close the
		// dialog.
		if (!quits)
			Assert.False(Active("QuitPanel"));
	}

	// saved lives and next-life time as PlayerData stores them; a life every 30 minutes up to 5
	[Theory]
	[InlineData(3, -10, 3, "9:5")]
	[InlineData(2, 31, 4, "28:5")]
	[InlineData(4, 1, 5, "FULL")]
	public void LobbyLabelsFollowLivesAndTheirTime(int lifes, int minutesAgo, int shown, string timer)
	{
		// A folder of its own, so the preferences written below are the only saved state the new
		// Player loads.
		string dir = Path.Combine(Path.GetTempPath(), "honeyday-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Engine.Reset();
		EncryptedPlayerPrefs.SetInt(Key(MapPreferences.MapPreferencesEnum.Lifes), lifes);
		// The stored time is now minus minutesAgo. Tracing the cases: 2 lives 31 minutes ago gains
		// a life then and another 30 minutes later, giving 4 with about 28 minutes left. 4 lives
		// one minute ago reaches 5 and shows FULL. -10 places the time 10 minutes ahead, so 3
		// stays 3.
		EncryptedPlayerPrefs.SetString(Key(MapPreferences.MapPreferencesEnum.LifeUpTime), DateTime.Now.AddMinutes(-minutesAgo).ToBinary().ToString());
		Play.Lobby(new Player("Load", 1, dir));
		Assert.Equal(shown, PlayerData.GetInstance().Lifes);
		Assert.Equal(shown.ToString(), Label("LobbyLifeLabel"));
		// StartsWith, because the seconds digit depends on how long loading took.
		Assert.StartsWith(timer, Label("LobbyTimeLabel"));
		Assert.Equal(PlayerData.GetInstance().PlayerGold.ToString(), Label("LobbyGoldLabel"));
	}

	[Fact]
	public void StageButtonsFollowTheEpisodeAndSavedProgress()
	{
		// Three cleared stages plus the saved next map leave stages 1 to 4 enabled; 5 to 7 and the
		// gate stay disabled.
		Cleared(3);
		for (int i = 1; i <= 7; i++)
			Assert.Equal(i <= 4, GameObject.Find("E01/" + i).GetComponent<UIButton>().isEnabled);
		Assert.False(GameObject.Find("E01/G").GetComponent<UIButton>().isEnabled);
	}

	[Theory]
	[InlineData("5", PanelType.Inventory, "EpisodeCurrentEffect")]
	[InlineData("G", PanelType.GateOpen, "EpisodeCurrentGateEffect")]
	public void StageClickMovesTheEffectAndOpensItsPanel(string stage, PanelType panel, string effect)
	{
		// Seven cleared stages open every stage, including the gate.
		Player p = Cleared(7);
		p.Run("click E01/2");
		// Stage 2 is opened and closed first, so the map file and the effect both have to move
		// away from stage 2.
		p.Run("key escape");
		Assert.Equal("E01-2", MapDataManager.GetInstance().m_strMapFile);
		p.Run("click E01/" + stage);
		Assert.Equal(panel, Current);
		Assert.Equal("E01-" + stage, MapDataManager.GetInstance().m_strMapFile);
		// The effect sits two levels under the stage button, so its grandparent and parent names
		// rebuild the button path, e.g. E01/5.
		Assert.Equal("E01/" + stage, GameObject.Find(effect).transform.parent.parent.name + "/" + GameObject.Find(effect).transform.parent.name);
	}

	[Theory]
	[InlineData("LobbyBtnStingPlus", "AskLivesPurchasePanel", PanelType.AskLivesPurchase)]
	[InlineData("LobbyBtnGoldPlus", "GoldPurchasePanel", PanelType.Lobby)]
	[InlineData("LobbyBtnOption", "OptionPanel", PanelType.Option)]
	[InlineData("LobbyBtnExit", "StartPanel", PanelType.Start)]
	public void LobbyButtonsOpenTheirPanels(string button, string shown, PanelType current)
	{
		Player p = Play.Lobby();
		p.Run("click " + button);
		Assert.True(Active(shown));
		// The gold panel opens as an overlay, so the current panel stays Lobby.
		Assert.Equal(current, Current);
	}

	[Fact]
	public void OptionTogglesPersistAcrossARestart()
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnOption");
		p.Run("click OptionBtnBgm");
		p.Run("click OptionBtnEffect");
		p.Run("click OptionBtnAlarm");
		Assert.True(PlayerData.GetInstance().m_bBgmMute);
		Assert.True(PlayerData.GetInstance().m_bEffectMute);
		Assert.False(PlayerData.GetInstance().m_bAlarmEnable);

		// A new Player over the same folder, so the three flags below must come from what was
		// saved.
		p = Play.Lobby(Restart());
		Assert.True(PlayerData.GetInstance().m_bBgmMute);
		Assert.True(PlayerData.GetInstance().m_bEffectMute);
		Assert.False(PlayerData.GetInstance().m_bAlarmEnable);
		p.Run("click LobbyBtnOption");
		// An off toggle stands for a muted or disabled option.
		Assert.False(GameObject.Find("OptionBtnBgm").GetComponent<UIToggle>().value);
		Assert.False(GameObject.Find("OptionBtnEffect").GetComponent<UIToggle>().value);
		Assert.False(GameObject.Find("OptionBtnAlarm").GetComponent<UIToggle>().value);
	}

	[Fact]
	public void BgmMuteStopsAndRestartsTheLobbyMusic()
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnOption");
		Assert.True(LobbyMusic.isPlaying);
		p.Run("click OptionBtnBgm");
		Assert.False(LobbyMusic.isPlaying);
		p.Run("click OptionBtnBgm");
		Assert.True(LobbyMusic.isPlaying);
	}

	[Fact]
	public void OptionShowsTheVersionAndTheTestServer()
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnOption");
		Assert.Equal("1.0.0 T", Label("OptionLabelVer"));
	}

	[Fact]
	public void OptionMailOpensTheMailUrl()
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnOption");
		// Run returns the printed output, in which an opened URL shows as an OpenURL line.
		Assert.Contains("OpenURL mailto:service@studio.example", p.Run("click OptionBtnMail"));
	}

	// the back key from each kind of panel: what PanelManager.MoveBack makes of it
	[Theory]
	[InlineData(PanelType.Start, PanelType.Start, "QuitPanel")]
	[InlineData(PanelType.Lobby, PanelType.Start, "StartPanel")]
	[InlineData(PanelType.Option, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.Inventory, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.AskLivesPurchase, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.DailyBonus, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.GateOpen, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.QuestImmediately, PanelType.GateOpen, "GateOpenPanel")]
	[InlineData(PanelType.FairyHelped, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.PlayStore, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.NewChapter, PanelType.Lobby, "LobbyPanel")]
	[InlineData(PanelType.Ending, PanelType.Start, "StartPanel")]
	[InlineData(PanelType.Game, PanelType.Pause, "PausePanel")]
	[InlineData(PanelType.Pause, PanelType.Game, "GamePanel")]
	public void BackKeyFollowsMoveBack(PanelType from, PanelType to, string shown)
	{
		Player p = Play.Lobby();
		// Each starting panel is reached as the game reaches it: Start through the lobby's exit,
		// Game by starting E01-1 and waiting out the start animation, Pause by one escape from
		// Game. Every other panel is forced open with ShowHidePanel.
		if (from == PanelType.Start)
			p.Run("click LobbyBtnExit");
		else if (from == PanelType.Game || from == PanelType.Pause)
		{
			p.Run("click E01/1");
			p.Run("click InvenBtnStart");
			p.Run("wait 5");
			if (from == PanelType.Pause)
				p.Run("key escape");
		}
		else if (from != PanelType.Lobby)
			PanelManager.GetInstance().ShowHidePanel(from, true);
		// Confirms the starting panel before pressing back, so a wrong setup fails here and not on
		// the later assertions.
		Assert.Equal(from, Current);
		p.Run("key escape");
		Assert.Equal(to, Current);
		Assert.True(Active(shown));
	}

	// the quit dialog, the gold panel and the success panel open over the current panel: the back key closes only them
	[Theory]
	[InlineData("QuitPanel", PanelType.Start, "StartPanel")]
	[InlineData("GoldPurchasePanel", PanelType.Lobby, "LobbyPanel")]
	[InlineData("SuccessPurchasePanel", PanelType.Inventory, "InventoryPanel")]
	public void BackKeyClosesTheOverlayOnly(string overlay, PanelType under, string shown)
	{
		Player p = Play.Start();
		if (under == PanelType.Start)
			p.Run("click StartBtnExit");
		else if (under == PanelType.Lobby)
			Play.Lobby(p).Run("click LobbyBtnGoldPlus");
		else
		{
			// Opens a stage's Inventory and buys the first item, so the success overlay opens over
			// the Inventory.
			Play.Lobby(p).Run("click 1");
			p.Run("click InvenItemButton0");
			p.Run("click ItemPurchase1Btn");
		}
		Assert.True(Active(overlay));
		p.Run("key escape");
		Assert.False(Active(overlay));
		Assert.Equal(under, Current);
		Assert.True(Active(shown));
	}

	// a server with a newer version than the app's (an empty setting is the default version): the Update panel
	[Theory]
	[InlineData("UpdateBtnYes")]
	[InlineData("UpdateBtnNo")]
	public void UpdatePanelOpensTheStoreOrTheQuitDialog(string button)
	{
		// Port 0 lets the server pick a free port, which is read back from server.Port after
		// Start.
		GameServer server = new GameServer(0, "9.0.0");
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + server.Port);
		Environment.SetEnvironmentVariable("GAME_VERSION_NAME", "");
		try
		{
			Player p = Play.Start();
			Assert.Equal(PanelType.Update, Current);
			string printed = p.Run("click " + button);
			// Only Yes prints the store URL, and only No opens the quit dialog.
			Assert.Equal(button == "UpdateBtnYes", printed.Contains("OpenURL " + ConstantObj.g_strGoogleStoreApp));
			Assert.Equal(button == "UpdateBtnNo", Active("QuitPanel"));
		}
		finally
		{
			// Cleared in finally so that later tests do not start against a stopped server or a
			// changed version.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_VERSION_NAME", null);
			server.Stop();
		}
	}

	[Fact]
	public void ExpirePanelOkQuits()
	{
		Player p = Play.Start();
		PanelManager.GetInstance().OnTestingPeriodExpired();
		Assert.True(Active("ExpirePanel"));
		// The path selects the Yes button inside ExpirePanel, not a button of the same name
		// elsewhere.
		p.Run("click ExpirePanel/UpdateBtnYes");
		Assert.True(Engine.QuitRequested);
	}
}
