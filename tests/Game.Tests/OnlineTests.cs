/*
 * Runs the game against a local GameServer that Serve points it at through GAME_SERVER_URL. The
 * tests check server login and save order, item storage, rank data, tolerance of a failed request
 * and the version check, along with Facebook sign-in, posts and scores, friend icons on the lobby
 * map and screenshot capture. Facebook results are read from FacebookManager's m_Posts and
 * m_Scores, and printed output comes back from Player.Run. xUnit calls Dispose after each test,
 * and Dispose stops the server and clears the environment variables the tests set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game server (play data, items, ranks, version), Facebook sign-in, shares and friends on the map, screenshots
public class OnlineTests : IDisposable
{
	/// <summary>
	/// Null until Serve runs; a test that stops the server itself sets it back to null so Dispose
	/// does not stop it a second time.
	/// </summary>
	GameServer m_Server;

	void Serve(string version = "1.0.0")
	{
		// Port 0 lets the server choose a free port; version is what the server reports to the
		// game's version check.
		m_Server = new GameServer(0, version);
		m_Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + m_Server.Port);
	}

	/// <summary>
	/// Runs after every test because the class implements IDisposable, so no server or variable
	/// carries over to the next test.
	/// </summary>
	public void Dispose()
	{
		if (m_Server != null)
			m_Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_VERSION_NAME", null);
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
	}

	static string UseLife(Player p)
	{
		// The three outputs are joined so a test can search one log for the order of server
		// messages.
		return p.Run("click E01/1") + p.Run("click InvenBtnStart") + p.Run("wait 2");
	}

	// E01-1 is cleared by one move; its time runs out, then the result panel opens
	static void ClearE01_1(Player p)
	{
		UseLife(p);
		p.Run("drag 32 4");
		// At most 20 waits of 3 seconds, i.e. 60 game seconds, ending early once the result panel
		// is current.
		for (int i = 0; i < 20 && PanelManager.GetInstance().PanelCurrent != PanelType.Result; i++)
			p.Run("wait 3");
	}

	// the lobby's Facebook test button is hidden in Awake (a developer switch): switch it on and press it
	static void FacebookTest(Player p)
	{
		// GameObject.Find cannot see an inactive object, so the hidden button is searched among
		// all objects.
		foreach (GameObject go in Engine.AllObjects())
		{
			if (go.name == "LobbyBtnFacebookTest")
				go.SetActive(true);
		}
		p.Run("click LobbyBtnFacebookTest");
	}

	static string Brag(string map)
	{
		foreach (string line in File.ReadAllLines(Application.dataPath + "/Data/FacebookPost.csv"))
		{
			// Each line is split on '#': field 0 is the map name and fields 1 to 3 form the
			// expected brag line. Returns null when no line names the map.
			string[] f = line.Split('#');
			if (f[0] == map)
				return "Facebook RequestBrag: HoneyDay Blitz 2 | " + f[1] + " | " + f[2] + " | " + f[3];
		}
		return null;
	}

	// a request to the server as the game sends it
	void Post(string name, string arg)
	{
		WWWForm form = new WWWForm();
		form.AddField("P", arg);
		// The argument is sent as form field P. The reply must contain Result='1', otherwise the
		// assertion stops the test before the game starts.
		Assert.Contains("Result='1'", new WWW("http://127.0.0.1:" + m_Server.Port + "/app_ld2/src/" + name + ".php", form).text);
	}

	[Fact]
	public void UsingALifeLogsInFirstThenSavesTheLatestEpisodeAndStage()
	{
		Serve();
		Player p = Play.Lobby();
		// Nothing has contacted the server before a life is used.
		Assert.False(HttpSocket.GetInstance().Loggined);

		string log = UseLife(p);

		Assert.Equal(4, PlayerData.GetInstance().Lifes);
		Assert.True(HttpSocket.GetInstance().Loggined);
		// IndexOf gives -1 for a missing message, so the check needs the login present and the
		// save after it; the whole log is the failure message.
		int login = log.IndexOf("LOGIN2 Ok!"), saved = log.IndexOf("episode='1' stage='1'");
		Assert.True(login >= 0 && saved > login, log);
	}

	[Fact]
	public void ItemsSavedOnTheServerComeBackOnTheNextStart()
	{
		Serve();
		Player p = Play.Lobby();
		UseLife(p);
		// Stores a count of 2 for item 3; the short wait lets the request reach the server.
		GameController.GetInstance().SaveRewordCounts("3", "2");
		p.Run("wait 0.1");
		Assert.Equal(2, HttpSocket.GetInstance().m_Items[3]);
		Assert.True(HttpSocket.GetInstance().AttentionTime > 0);

		// the same device starts again: its items are read from the server
		p = Play.Lobby(new Player("Load", 1, Application.persistentDataPath));
		UseLife(p);
		// After the reload the local count is 0 until GetItems fetches it from the server.
		Assert.Equal(0, HttpSocket.GetInstance().m_Items[3]);
		GameController.GetInstance().GetItems();
		p.Run("wait 0.1");
		Assert.Equal(2, HttpSocket.GetInstance().m_Items[3]);
		Assert.True(HttpSocket.GetInstance().m_bHasItem);
	}

	[Fact]
	public void Rank7ComesFromTheSavedScores()
	{
		Serve();
		// another device has saved a better score
		Post("login2", "other");
		// A second user saves a higher score before this device plays, so this device's own score
		// ranks second.
		Post("save_data", "U000001,900000000,,7");
		Player p = Play.Lobby();
		ClearE01_1(p);
		Assert.Equal(PanelType.Result, PanelManager.GetInstance().PanelCurrent);
		int score = BoardController.GetInstance().m_totalscore;

		GameController.GetInstance().SendPlayData();
		GameController.GetInstance().AddPacket(HttpSocket.PacketType.GET_RANK7_DATA, HttpSocket.GetInstance().GetPlayerKey());
		p.Run("wait 0.1");

		HttpSocket http7 = HttpSocket.GetInstance();
		Assert.True(http7.RankReceived);
		// Two users in total, with the other user's score first and this player's cleared score
		// second.
		Assert.Equal(2, http7.GetRank7());
		Assert.Equal(2, http7.GetTotUser());
		Assert.Equal(900000000, ((RankData)http7.GetRanks7()[0]).score);
		Assert.Equal(score, ((RankData)http7.GetRanks7()[1]).score);
		Assert.Equal(2, ((RankData)http7.GetRanks7()[1]).ranking);
	}

	[Fact]
	public void AFailingRequestIsLoggedAndPlayGoesOn()
	{
		Serve();
		Player p = Play.Lobby();
		// Stopped before any life is used, so both the login and the save fail; nulling it keeps
		// Dispose from stopping it again.
		m_Server.Stop();
		m_Server = null;

		string log = UseLife(p);

		Assert.Contains("LOGIN2 Error", log);
		Assert.Contains("SAVE_DATA2 Error", log);
		Assert.Equal(4, PlayerData.GetInstance().Lifes);
		Assert.Equal(PanelType.Game, PanelManager.GetInstance().PanelCurrent);
	}

	[Theory]
	[InlineData("1.0.1", "1.0.0", true)]	// newer
	[InlineData("1.2.0", "1.10.0", false)]	// older (numbers, not text)
	[InlineData("1.0.0", "1.0.0", false)]	// equal
	[InlineData("1.0", "1.0.0", true)]		// different length
	[InlineData("1.0.b", "1.0.0", true)]	// not a number
	public void VersionAtStartShowsTheUpdatePanelOnlyWhenTheServerIsNewer(string server, string app, bool update)
	{
		// Set before Start, so the app version read at start is this one.
		Environment.SetEnvironmentVariable("GAME_VERSION_NAME", app);
		Serve(server);
		Play.Start();

		Assert.Equal(update, HttpSocket.GetInstance().VersionNeedToUpdate());
		Assert.Equal(update ? PanelType.Update : PanelType.Start, PanelManager.GetInstance().PanelCurrent);
	}

	/// <summary>
	/// Suffixes of the lobby's Facebook test buttons, each found as LobbyBtnFacebook plus the
	/// suffix.
	/// </summary>
	static readonly string[] TestButtons = { "Login", "Logout", "Post", "Capture", "Brag", "Friend", "Invite", "InviteSuggest", "Friend2", "ReadScore", "WriteScore" };

	[Fact]
	public void FacebookTestButtonShowsAndHidesTheTestButtons()
	{
		Serve();
		Player p = Play.Lobby();
		FacebookTest(p);
		foreach (string name in TestButtons)
			Assert.NotNull(GameObject.Find("LobbyBtnFacebook" + name));

		// A second press of the same test button hides them again.
		p.Run("click LobbyBtnFacebookTest");
		foreach (string name in TestButtons)
			Assert.Null(GameObject.Find("LobbyBtnFacebook" + name));
	}

	[Fact]
	public void FacebookLoginAndLogoutChangeTheSessionAndTheButtons()
	{
		Serve();
		Player p = Play.Start();
		p.Run("click StartBtnFBLogIn");
		Assert.True(FacebookManager.GetInstance().SessionOpened);
		Assert.Null(GameObject.Find("StartBtnFBLogIn"));

		Play.Lobby(p);
		Assert.NotNull(GameObject.Find("EpisodeMyIcon/Frame/Mask/Picture").GetComponent<UITexture>().mainTexture);
		FacebookTest(p);
		p.Run("click LobbyBtnFacebookLogout");
		Assert.False(FacebookManager.GetInstance().SessionOpened);
		// Back from the lobby returns to Start, where the login button is shown again now that the
		// session is closed.
		p.Run("key escape");
		Assert.Equal(PanelType.Start, PanelManager.GetInstance().PanelCurrent);
		Assert.NotNull(GameObject.Find("StartBtnFBLogIn"));
	}

	[Fact]
	public void FacebookButtonsReachTheSignInWithTheirTexts()
	{
		Serve();
		Player p = Play.Lobby();
		FacebookManager fb = FacebookManager.GetInstance();
		// With no session open, this first click only signs in and posts nothing.
		p.Run("click LobbyFBinvite");
		Assert.True(fb.SessionOpened);
		Assert.Empty(fb.m_Posts);

		FacebookTest(p);
		foreach (string name in new string[] { "Post", "Brag", "Invite", "InviteSuggest", "Friend", "Friend2", "WriteScore" })
			p.Run("click LobbyBtnFacebook" + name);
		p.Run("click LobbyFBinvite");

		// One line per click in click order. WriteScore adds no line; it stores the score checked
		// below.
		Assert.Equal(new string[] {
			"Facebook PostToMeWall: facebook post test",
			"Facebook RequestBrag: Player | Unity3D Facebook Android | Request Brag!! | http://services.example/facebook/fb_192.png",
			"Facebook InviteFriends: Facebook Android Invite Friend test",
			"Facebook InviteFriends: Facebook Android Invite Friend test | suggested",
			"Facebook RequestFriends:",
			"Facebook RequestFriends2:",
			"Facebook InviteFriends: Facebook Android Invite Friend test" }, fb.m_Posts);
		Assert.Equal(new string[] { "Player", "1" }, fb.m_Scores["100001"]);
		Assert.Contains("Facebook ReadAllScore: 100001/Player/1", p.Run("click LobbyBtnFacebookReadScore"));
	}

	[Fact]
	public void ReadScorePlacesUpToThreeFriendIconsOnTheirStagesWithTheirPictures()
	{
		Serve();
		Player p = Play.Lobby();
		Dictionary<string, string[]> scores = FacebookManager.GetInstance().m_Scores;
		// Scores map a user id to its name and stage. Four friends are placed on stage 1 and one
		// on stage 2, but only three frames appear on stage 1.
		scores["200"] = new string[] { "Friend200", "8" };	// a stage this map does not have
		foreach (string id in new string[] { "201", "202", "203", "204" })
			scores[id] = new string[] { "Friend" + id, "1" };
		scores["205"] = new string[] { "Friend205", "2" };
		FacebookTest(p);
		p.Run("click LobbyBtnFacebookLogin");
		p.Run("click LobbyBtnFacebookReadScore");
		// the lobby places them when it opens again
		p.Run("key escape");
		p.Run("click StartBtnStart");

		for (int i = 0; i < 3; i++)
			Assert.NotNull(GameObject.Find("E01/1/LobbyUserIcon(Clone)/frame" + i + "/Border/Picture").GetComponent<UITexture>().mainTexture);
		Assert.NotNull(GameObject.Find("E01/2/LobbyUserIcon(Clone)/frame0/Border/Picture").GetComponent<UITexture>().mainTexture);
		Assert.Null(GameObject.Find("E01/2/LobbyUserIcon(Clone)/frame1"));
	}

	// a score written on this device reaches the next user's lobby at sign-in: the friend's icon on the friend's stage
	[Fact]
	public void SignInHandsTheScoresOfEarlierUsersToTheLobby()
	{
		Serve();
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "201");
		Player p = Play.Start();
		p.Run("click StartBtnFBLogIn");
		UseLife(Play.Lobby(p));

		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "202");
		// A new Player over the same folder stands for the next user on this device.
		p = new Player("Load", 1, Application.persistentDataPath);
		p.Run("click StartBtnFBLogIn");
		p.Run("click StartBtnStart");
		Assert.NotNull(GameObject.Find("E01/1/LobbyUserIcon(Clone)/frame0/Border/Picture").GetComponent<UITexture>().mainTexture);
	}

	// a signed-in stage that clears from the local map never reach (3 is E01-3, behind E02-1) neither hangs the lobby nor clears stages
	[Fact]
	public void SignInStageThatClearsNeverReachLeavesTheLobbyOnTheLocalStage()
	{
		Serve();
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "201");
		string dir = GateTests.Saved("E02-1");
		// One line in id/name/stage form, the same form ReadAllScore prints.
		File.WriteAllText(Path.Combine(dir, "FacebookScores.txt"), "201/Ann/3\n");
		Player p = new Player("Load", 1, dir);
		p.Run("click StartBtnFBLogIn");
		// Runs on a task with a 60-second limit, so a lobby that never finishes fails the
		// assertion instead of blocking the run.
		Assert.True(System.Threading.Tasks.Task.Run(() => Play.Lobby(p)).Wait(60000));
		Assert.Equal(PanelType.Lobby, PanelManager.GetInstance().PanelCurrent);
		// The latest map stays at the saved E02-1 after sign-in.
		Assert.Equal("E02-1", PlayerData.GetInstance().m_strLatestMap);
	}

	[Fact]
	public void ResultShareAsksToSignInThenBragsThePostOfTheMap()
	{
		Serve();
		Player p = Play.Lobby();
		ClearE01_1(p);
		// Opens the first chest; the wait lets the success panel with its share button appear.
		p.Run("click Chest0/button");
		p.Run("wait 1");
		FacebookManager fb = FacebookManager.GetInstance();
		p.Run("click SuccessShareBtn");
		// The first share only signs in; the second produces the map's brag.
		Assert.True(fb.SessionOpened);
		Assert.Empty(fb.m_Posts);

		p.Run("click SuccessShareBtn");
		Assert.Equal(new string[] { Brag("E01-1") }, fb.m_Posts);
	}

	[Fact]
	public void NewChapterShareAsksToSignInThenBragsThePostOfTheGate()
	{
		// saved as after the gate of episode 1 was cleared
		string dir = Path.Combine(Path.GetTempPath(), "honeyday-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Engine.Reset();
		// Saved as after the episode 1 gate: processing gate E01-G in state Lock2_Clear, written
		// before the Player loads the folder.
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.ProcessingGate], "E01-G");
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateState], (int)PlayerData.GateOpenState.Lock2_Clear);
		Serve();
		Player p = Play.Lobby(new Player("Load", 1, dir));
		PanelManager.GetInstance().ShowHidePanel(PanelType.NewChapter, true);
		FacebookManager fb = FacebookManager.GetInstance();
		p.Run("click NewchapterFBShareBtn");
		Assert.True(fb.SessionOpened);
		Assert.Empty(fb.m_Posts);

		p.Run("click NewchapterFBShareBtn");
		Assert.Equal(new string[] { Brag("E01-G") }, fb.m_Posts);
	}

	[Fact]
	public void CaptureSavesAScreenshotPngAndPostsIt()
	{
		Serve();
		Player p = Play.Lobby();
		FacebookTest(p);
		p.Run("click LobbyBtnFacebookCapture");

		string[] files = Directory.GetFiles(Application.persistentDataPath, "screenshot*.png");
		Assert.Single(files);
		// The range [0..4] takes the first four bytes, the PNG file signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(files[0])[0..4]);
		// The posted image path is the saved file's path.
		Assert.Equal(new string[] { "Facebook PostImage: " + files[0] }, FacebookManager.GetInstance().m_Posts);
	}
}
