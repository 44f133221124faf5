/*
 * Plays the episode gate, its quests and the lobby's timed panels end to end. Each test builds a
 * save with Saved and may overwrite single preferences with Set. Set is called after Saved and
 * before Lobby, so its values are in place when the save is loaded. The test then drives panels
 * with click, wait and drag commands and checks PlayerData, MapDataManager, the current panel, and
 * the alarms AndroidData records by AlarmType with their delay in seconds.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// episode gate, quests, fairy help, new chapter, daily bonus, play-store prompt and alarms, played through the lobby
public class GateTests
{
	static PlayerData Data { get { return PlayerData.GetInstance(); } }
	static PanelType Current { get { return PanelManager.GetInstance().PanelCurrent; } }

	/// <summary>
	/// Ints are stored with SetInt; anything else goes through ToString to SetString. A long such
	/// as DateTime.ToBinary() is therefore saved as its decimal text. The key is
	/// MapPreferencesString at the enum's index.
	/// </summary>
	static void Set(MapPreferences.MapPreferencesEnum _e, object _o)
	{
		if (_o is int)
			EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)_e], (int)_o);
		else
			EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)_e], _o.ToString());
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this also means the object is shown.
	/// </summary>
	static bool Active(string _path)
	{
		return GameObject.Find(_path) != null;
	}

	// a saved game standing on _map, the maps before it cleared, by the game's own calls; today's bonus stamped. Returns its data folder
	internal static string Saved(string _map, int _gold = 0, bool _bStamp = true)
	{
		// Starts a fresh game, then follows Next1 from E01-1 and clears each stage up to, but not
		// including, _map. For "E01-G" this clears E01-1 through the stage before the gate.
		Play.Start();
		MapDataManager maps = MapDataManager.GetInstance();
		for (NodeEpisodeMap node = maps.GetMap("E01-1"); node.Name != _map; node = maps.GetMap(node.Next1))
			maps.SetStageCleared(node);
		// "E01-7" splits into "E01" and "7", the two parts SaveCurrentMap and LoadStageMap take.
		string[] split = _map.Split('-');
		Data.SaveCurrentMap(_map, split[0], split[1]);
		maps.LoadStageMap(_map, split[0], split[1]);	// a gate starts its clock here
		Data.AddGold(_gold);
		// Stamping today's bonus keeps the daily bonus panel out of the way on the next lobby
		// visit. The daily stamp test passes false to keep its own stamp values.
		if (_bStamp)
			Data.CheckStamp();
		return Application.persistentDataPath;
	}

	static Player Lobby(string _dir)
	{
		// Loads the save in _dir and brings the game to the lobby.
		return Play.Lobby(new Player("Load", 1, _dir));
	}

	// starts the stage in the inventory, makes the first move and waits for the result
	static void Clear(Player _p, string _move)
	{
		_p.Run("click InvenBtnStart");
		// The wait lets the board come up before the move is dragged. The loop then waits in steps
		// of 10, at most 30 of them, stopping as soon as the result panel shows.
		_p.Run("wait 2");
		_p.Run("drag " + _move);
		for (int i = 0; i < 30 && Current != PanelType.Result; i++)
			_p.Run("wait 10");
		Assert.Equal(PanelType.Result, Current);
	}

	static bool Alarm(ConstantObj.AlarmType _id, out long _seconds)
	{
		// False when no alarm of that type is registered; _seconds is its delay.
		return AndroidData.GetInstance().m_Alarms.TryGetValue(_id, out _seconds);
	}

	[Fact]
	public void ClearingTheStageBeforeTheGateOpensTheGateAndStartsItsClock()
	{
		Player p = Lobby(Saved("E01-7"));
		p.Run("click E01/7");
		// E01-7 is the stage before the gate, and this drag clears it.
		Clear(p, "14 2");
		p.Run("click button");
		p.Run("wait 3");
		p.Run("click SuccessGetItemBtn");
		p.Run("wait 3");

		Assert.Equal(PanelType.GateOpen, Current);
		Assert.Equal("E01-G", Data.m_strLatestMap);
		Assert.Equal("E01-G", Data.m_strProcessingGate);
		Assert.Equal(PlayerData.GateOpenState.Lock0_Enable, Data.m_GateState);
		Assert.Equal("Q01-1", Data.m_strGateQuestStage);
		// The reached time is stored with ToBinary, so FromBinary gives the moment back; it must
		// be within the last minute.
		Assert.InRange((DateTime.Now - DateTime.FromBinary(Data.m_GateReachedTime)).TotalMinutes, 0, 1);
		long seconds;
		Assert.True(Alarm(ConstantObj.AlarmType.GateAutoOpen, out seconds));
		// The auto-open alarm is one day out, less at most a minute for the time the test took.
		Assert.InRange(seconds, 24 * 3600 - 60, 24 * 3600);
	}

	// GateOpenPanel.Update: locks done, the current lock's mark and the "n left" sign by the state
	[Theory]
	[InlineData(PlayerData.GateOpenState.Lock0_Enable, "000", 0, 3)]
	[InlineData(PlayerData.GateOpenState.Lock0_Clear, "100", 1, 2)]
	[InlineData(PlayerData.GateOpenState.Lock1_Enable, "100", 1, 2)]
	[InlineData(PlayerData.GateOpenState.Lock1_Clear, "110", 2, 1)]
	[InlineData(PlayerData.GateOpenState.Lock2_Enable, "110", 2, 1)]
	[InlineData(PlayerData.GateOpenState.Lock2_Clear, "111", -1, -1)]
	public void GateLocksMarksAndLeftFollowTheState(PlayerData.GateOpenState _state, string _locks, int _mark, int _left)
	{
		string dir = Saved("E01-G");
		// Only the state is overwritten; the gate itself comes from Saved.
		Set(MapPreferences.MapPreferencesEnum.GateState, (int)_state);
		Player p = Lobby(dir);
		p.Run("click E01/G");

		Assert.Equal(PanelType.GateOpen, Current);
		for (int i = 0; i < 3; i++)
		{
			Transform lockI = GameObject.Find("GateLock" + i).transform;
			Assert.Equal(_locks[i] == '1', lockI.GetComponent<UIToggle>().value);
			Assert.Equal(i == _mark, lockI.Find("CurrentMark").gameObject.activeSelf);
			// _locks gives each lock's toggle as '1' or '0'. _mark is the lock carrying
			// CurrentMark, and _left is the only GateLeft sign shown, with -1 meaning none. For
			// Lock1_Clear this gives locks "110", the mark on lock 2, and GateLeft1.
			Assert.Equal(i + 1 == _left, Active("GateLeft" + (i + 1)));
		}
	}

	[Fact]
	public void QuestClearedAdvancesTheGateAndTheNextLockOpensAfterAnHourOrForGold()
	{
		// One gold is given for the quick unlock bought later in the test.
		Player p = Lobby(Saved("E01-G", 1));
		p.Run("click E01/G");
		p.Run("click GateQuestBtn");
		// The quest stage opens in the inventory showing the quest title (InvenQuest1) instead of
		// the normal title.
		Assert.Equal(PanelType.Inventory, Current);
		Assert.Equal("Q01-1", MapDataManager.GetInstance().m_strMapFile);
		Assert.True(Active("InvenQuest1"));
		Assert.False(Active("InvenTitle"));

		Clear(p, "50 4");
		Assert.True(Active("QuestSuccessGetItem"));
		p.Run("click QuestSuccessGetItemBtn");
		Assert.Equal(PlayerData.GateOpenState.Lock0_Clear, Data.m_GateState);
		long seconds;
		Assert.True(Alarm(ConstantObj.AlarmType.GateLockEnable, out seconds));
		// The next lock opens exactly an hour after the quest is cleared.
		Assert.Equal(3600, seconds);

		p.Run("click E01/G");
		// Viewed within the same minute, the countdown reads 00:59 plus seconds.
		Assert.Matches(new Regex("^00:59:[0-5][0-9]$"), GameObject.Find("GateQuestTimeLabel").GetComponent<UILabel>().text);
		p.Run("click GateLock1");
		Assert.Equal(PanelType.QuestImmediately, Current);
		p.Run("click QuestPurchaseBtn");
		// The single gold is spent, the next lock opens at once, the countdown empties, and the
		// hour alarm is removed.
		Assert.Equal(0, Data.PlayerGold);
		Assert.Equal(PlayerData.GateOpenState.Lock1_Enable, Data.m_GateState);
		Assert.Equal("", GameObject.Find("GateQuestTimeLabel").GetComponent<UILabel>().text);
		Assert.False(Alarm(ConstantObj.AlarmType.GateLockEnable, out seconds));

		p.Run("click GateLock1");
		Assert.Equal(PanelType.Inventory, Current);
		// The newly opened lock leads to the second quest stage.
		Assert.Equal("Q01-2", MapDataManager.GetInstance().m_strMapFile);
		Assert.True(Active("InvenQuest2"));
	}

	// QuestImmediately: 1 gold with up to 11 hours left, 2 gold above, short of gold the gold shop over it; or an ad
	[Theory]
	[InlineData(-0.5, "QuestPurchaseBtn", 1, 0, PanelType.GateOpen, PlayerData.GateOpenState.Lock1_Enable)]
	[InlineData(12, "QuestPurchaseBtn", 2, 0, PanelType.GateOpen, PlayerData.GateOpenState.Lock1_Enable)]
	[InlineData(12, "QuestPurchaseBtn", 1, 1, PanelType.QuestImmediately, PlayerData.GateOpenState.Lock0_Clear)]
	[InlineData(-0.5, "QuestPurchaseADBtn", 0, 0, PanelType.GateOpen, PlayerData.GateOpenState.Lock1_Enable)]
	public void QuestImmediatelyOpensTheNextLockNow(double _unlockedInHours, string _button, int _gold, int _goldAfter, PanelType _panel, PlayerData.GateOpenState _state)
	{
		string dir = Saved("E01-G", _gold);
		Set(MapPreferences.MapPreferencesEnum.GateState, (int)PlayerData.GateOpenState.Lock0_Clear);
		// GateLastUnlockTime is placed relative to now: -0.5 puts it half an hour back, 12 puts it
		// twelve hours ahead. With 12 hours and 1 gold the price is not met, so the panel stays,
		// gold and state are unchanged, and the gold shop opens over it.
		Set(MapPreferences.MapPreferencesEnum.GateLastUnlockTime, DateTime.Now.AddHours(_unlockedInHours).ToBinary());
		Player p = Lobby(dir);
		p.Run("click E01/G");
		p.Run("click GateQuestBtn");
		Assert.Equal(PanelType.QuestImmediately, Current);
		p.Run("click " + _button);

		Assert.Equal(_panel, Current);
		Assert.Equal(_goldAfter, Data.PlayerGold);
		Assert.Equal(_state, Data.m_GateState);
		// In these cases gold is left over only when the purchase failed, which is also the only
		// case that opens the gold shop.
		Assert.Equal(_goldAfter > 0, Active("GoldPurchasePanel"));
	}

	[Fact]
	public void ThirdQuestClearedOpensTheGateAndTheNextEpisode()
	{
		string dir = Saved("E01-G");
		Set(MapPreferences.MapPreferencesEnum.GateState, (int)PlayerData.GateOpenState.Lock2_Enable);
		// Seeds the third lock as in progress with Q01-3 as its quest.
		Set(MapPreferences.MapPreferencesEnum.GateQuest, "Q01-3");
		Player p = Lobby(dir);
		p.Run("click E01/G");
		p.Run("click GateQuestBtn");
		Assert.True(Active("InvenQuest3"));
		Clear(p, "40 4");
		p.Run("click QuestSuccessGetItemBtn");
		p.Run("wait 3");

		Assert.Equal(PanelType.NewChapter, Current);
		Assert.True(Active("Chapters/E02"));
		Assert.False(Active("Chapters/E01"));
		Assert.Equal(PlayerData.GateOpenState.Lock2_Clear, Data.m_GateState);
		Assert.True(MapDataManager.GetInstance().GetMap("E01-G").Cleared);
		Assert.True(GameObject.Find("E02/1").GetComponent<UIButton>().isEnabled);
		long seconds;
		// Once the gate is open, its one-day auto-open alarm is removed.
		Assert.False(Alarm(ConstantObj.AlarmType.GateAutoOpen, out seconds));
		p.Run("click NewchapterOKBtn");
		p.Run("wait 3");
		Assert.Equal(PanelType.Inventory, Current);
		// OK on the new-chapter panel goes straight to the first stage of E02.
		Assert.Equal("E02-1", MapDataManager.GetInstance().m_strMapFile);
	}

	[Theory]
	[InlineData(5, 0, PanelType.NewChapter)]
	[InlineData(4, 4, PanelType.GateOpen)]
	public void GateOpenBuyOpensTheGateForFiveGold(int _gold, int _goldAfter, PanelType _panel)
	{
		Player p = Lobby(Saved("E01-G", _gold));
		p.Run("click E01/G");
		p.Run("click GateOpenBuyBtn");
		p.Run("wait 3");

		Assert.Equal(_panel, Current);
		// With 5 gold, the whole price is spent and the gate opens. With 4, gold is unchanged, the
		// gold shop opens over the gate panel, and the auto-open alarm stays.
		Assert.Equal(_gold < 5, Active("GoldPurchasePanel"));
		Assert.Equal(_goldAfter, Data.PlayerGold);
		Assert.Equal(_gold >= 5, MapDataManager.GetInstance().GetMap("E01-G").Cleared);
		Assert.Equal(_gold >= 5, GameObject.Find("E02/1").GetComponent<UIButton>().isEnabled);
		long seconds;
		Assert.Equal(_gold < 5, Alarm(ConstantObj.AlarmType.GateAutoOpen, out seconds));
	}

	[Theory]
	[InlineData(25, PanelType.FairyHelped)]
	[InlineData(23, PanelType.Lobby)]
	public void FairyOpensTheGateAfterADay(int _hoursAtGate, PanelType _panel)
	{
		string dir = Saved("E01-G");
		// Backdates arrival at the gate: 25 hours is past the one-day mark, 23 is not. The fairy
		// panel comes up by itself when the lobby loads.
		Set(MapPreferences.MapPreferencesEnum.GateReachedTime, DateTime.Now.AddHours(-_hoursAtGate).ToBinary());
		Player p = Lobby(dir);

		Assert.Equal(_panel, Current);
		if (_panel != PanelType.FairyHelped)
			return;
		p.Run("click FairyBtnOk");
		p.Run("wait 3");
		Assert.Equal(PanelType.NewChapter, Current);
		Assert.True(MapDataManager.GetInstance().GetMap("E01-G").Cleared);
		Assert.True(GameObject.Find("E02/1").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void DailyBonusOpensOnTheFirstLobbyVisitOfTheDay()
	{
		// A fresh start is not stamped, so the bonus opens as the lobby is entered.
		Player p = Play.Start();
		p.Run("click StartBtnStart");
		Assert.Equal(PanelType.DailyBonus, Current);
		Assert.Equal(1, Data.DailyStampOn);
		Assert.Equal(1, Data.PlayerItems[ConstantObj.DailyBonusItem[0]]);
		Assert.Equal(1000, Data.PlayerGold);	// test server: +1000 on day 1
		Assert.Equal("30", GameObject.Find("DailyBonusLabelDayLeft").GetComponent<UILabel>().text);
		p.Run("wait 2");
		p.Run("click DailyBonusGetItemBtn");
		Assert.Equal(PanelType.Lobby, Current);

		// A second lobby visit on the same day shows no bonus and gives nothing more.
		Lobby(Application.persistentDataPath);
		Assert.Equal(PanelType.Lobby, Current);
		Assert.Equal(1, Data.DailyStampOn);
		Assert.Equal(1, Data.PlayerItems[ConstantObj.DailyBonusItem[0]]);
	}

	// the saved stamp: the day before keeps counting; past the 30-day end it starts over at day 1
	[Theory]
	[InlineData(1, 3, 29, 4, "28")]
	[InlineData(40, 11, 20, 1, "30")]
	public void DailyBonusStampFollowsTheSavedDays(int _daysAgo, int _stampOn, int _endAfter, int _dayNow, string _daysLeft)
	{
		string dir = Saved("E01-1", 0, false);
		// Worked cases. Last stamped yesterday on day 3 with the end 29 days later: today is day 4
		// and 28 days remain. Last stamped 40 days ago with the end 20 days after that: the run is
		// over and starts again at day 1 with 30 days.
		DateTime last = DateTime.Now.AddDays(-_daysAgo);
		Set(MapPreferences.MapPreferencesEnum.DailyStampYear, last.Year);
		Set(MapPreferences.MapPreferencesEnum.DailyStampDayofyear, last.DayOfYear);
		Set(MapPreferences.MapPreferencesEnum.DailyStampOn, _stampOn);
		Set(MapPreferences.MapPreferencesEnum.DailyStampEndDay, last.DayOfYear + _endAfter);
		new Player("Load", 1, dir).Run("click StartBtnStart");

		Assert.Equal(PanelType.DailyBonus, Current);
		Assert.Equal(_dayNow, Data.DailyStampOn);
		// Each day's reward is the DailyBonusItem at that day's index, starting at zero.
		Assert.Equal(1, Data.PlayerItems[ConstantObj.DailyBonusItem[_dayNow - 1]]);
		Assert.Equal(_daysLeft, GameObject.Find("DailyBonusLabelDayLeft").GetComponent<UILabel>().text);
	}

	[Theory]
	[InlineData(true, "PlaystoreBtn")]
	[InlineData(true, "PlaystoreBtnNeverShow", "PlaystoreClose")]
	[InlineData(false, "PlaystoreClose")]
	public void PlaystorePromptFromTheFourteenthMap(bool _bReviewed, params string[] _clicks)
	{
		// E02-6 opens the prompt on lobby load; E02-5 in the next test does not.
		Player p = Lobby(Saved("E02-6"));
		Assert.Equal(PanelType.PlayStore, Current);
		string printed = "";
		foreach (string name in _clicks)
			printed += p.Run("click " + name);

		Assert.Equal(PanelType.Lobby, Current);
		Assert.Equal(_bReviewed, Data.PlayStore_Reviewed);
		// Only the review button opens the store page. Both it and "never show" record the app as
		// reviewed, while a plain close does not.
		Assert.Equal(_clicks[0] == "PlaystoreBtn", printed.Contains("OpenURL market://details?id=" + ConstantObj.g_strBundleIdentifier));
	}

	[Fact]
	public void PlaystorePromptWaitsForTheFourteenthMap()
	{
		Lobby(Saved("E02-5"));
		Assert.Equal(PanelType.Lobby, Current);
	}

	// a stage started sets the Life alarm for when the stings are full again; the clear's sting releases it
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LifeAlarmFollowsTheAlarmOption(bool _bAlarm)
	{
		Player p = Lobby(Saved("E01-1"));
		if (!_bAlarm)
		{
			// Switches the alarm option off through the option panel before the stage starts.
			p.Run("click LobbyBtnOption");
			p.Run("click OptionBtnAlarm");
			p.Run("click OptionBtnClose");
		}
		p.Run("click E01/1");
		p.Run("click InvenBtnStart");
		p.Run("wait 2");
		long seconds;
		Assert.Equal(_bAlarm, Alarm(ConstantObj.AlarmType.Life, out seconds));
		if (_bAlarm)
			Assert.InRange(seconds, 1790, 1800);
		p.Run("drag 32 4");
		for (int i = 0; i < 30 && Current != PanelType.Result; i++)
			p.Run("wait 10");
		// After the clear, stings are back to 5 and the alarm is gone whichever option was set.
		Assert.Equal(5, Data.Lifes);
		Assert.False(Alarm(ConstantObj.AlarmType.Life, out seconds));
	}
}
