/*
 * Holds the player's saved state in one scene object: sound and alarm settings, lives and their
 * refill timer, gold, nine item counts, a daily stamp run, map progress and a staged episode gate.
 * Access goes through GetInstance, and Awake loads every value from EncryptedPlayerPrefs once,
 * guarded by m_bInited. Each setter updates the field and writes the same key back at once, mostly
 * through SetPlayerData. Lives refill one every 1800 seconds. NextLifeUpTime and the gate times
 * are DateTime.ToBinary values, with 0 meaning none is pending. Changes to the life timer or gate
 * state re-arm or release Android local alarms through AndroidData when alarms are enabled.
 */
using UnityEngine;
using System;

public class PlayerData : MonoBehaviour
{
	/// <summary>
	/// CheckStampOfYear resets the run instead of counting once DailyStampOn has reached this
	/// value, so a run counts at most 25 stamps.
	/// </summary>
	public const int BonusDayLast = 25; // 마지막 만렙 날짜 - 연장 보너스 지급일
	/// <summary>
	/// ResetStamp puts the end day this many days after the current day of year, e.g. a reset on
	/// day 100 gives an end day of 130.
	/// </summary>
	public const int BonusDayMax = 30;
	
	
	/// <summary>
	/// Cached singleton filled lazily by GetInstance.
	/// </summary>
	private static PlayerData _instance;
	
	/// <summary>
	/// Text CheckLife hands back when lives are full and no refill is pending.
	/// </summary>
	private const string strRemainDefault = "FULL";
	
	public string SnsKey = "0";
	
	public int PlayerLevel = 1;
	public int PlayerGold = 0;
	public int[] PlayerItems = new int[9];
	
	public int Lifes = 5;
	/// <summary>
	/// Stored as DateTime.ToBinary(); 0 means no refill is pending.
	/// </summary>
	public long NextLifeUpTime = 0; // 다음에 Life를 증가시킬 시점
	/// <summary>
	/// ComputeLeftSeconds fills this with a count of seconds until lives are full, not a timestamp;
	/// it is 0 when Lifes is 5 or more.
	/// </summary>
	public long FullLifeUpTime = 0; // Life FULL 으로 채워지는 시점

	// 연장 보너스 스템프 =======================================
	// Key
	private int DailyStampYear; // UTC_NOW.Year
	private int DailyStampDayofyear; // UTC_NOW.DayOfYear
	
	// data
	public int DailyStampOn;
	/// <summary>
	/// Counted in the day numbering of DailyStampYear, so it can pass the year's length (day 350
	/// plus 30 gives 380); CheckStamp rebases it when the year rolls over.
	/// </summary>
	private int DailyStampEndDay; // UTC_NOW.DayOfYear		
	
	// System
	public bool m_bInited = false;
	
	public string m_strLatestMap = string.Empty;
	public int m_LastMapIndex = -1;
	
	public string m_strLatestEpisode = string.Empty;
	public string m_strLatestStage = string.Empty;
	
	/// <summary>
	/// Reuses a PlayerData already in the scene, or creates a new GameObject for it; a new
	/// component runs Awake, which loads the saved data.
	/// </summary>
	public static PlayerData GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(PlayerData)) as PlayerData;
			
			if (_instance == null)
			{
				_instance = new GameObject("PlayerData").AddComponent<PlayerData>();
			}
		}
		
		return _instance;  
	}
	
	public bool m_bBgmMute
	{
		get; private set;
	}
	
	public bool m_bEffectMute
	{
		get; private set;
	}

	public bool m_bAlarmEnable
	{
		get; private set;
	}

	public bool PlayStore_Reviewed
	{
		get; private set;
	}

	private void Awake()
	{
		this.GetPlayerData();
	}

	public void GetPlayerData()
	{
		// Loading runs only once, even though both Awake and outside callers can invoke it.
		if (m_bInited) return;
		
		// Flags are stored as 1 or 0; the music mute is pushed to SoundManager at once so playback
		// matches the saved setting.
		m_bBgmMute = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.BgmMute], 0) == 1;
		SoundManager.GetInstance().BgmMute(m_bBgmMute);
        
        
		m_bEffectMute = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.EffectMute], 0) == 1;

		// Alarms default to on (1) while both mutes default to off (0).
		m_bAlarmEnable = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.AlarmEnable], 1) == 1;

		Lifes = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.Lifes], Lifes);
		// The long timer is stored as a string; long.Parse throws a FormatException if the stored
		// text is not a number.
		NextLifeUpTime = long.Parse(EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.LifeUpTime], NextLifeUpTime.ToString()));
		// Needs Lifes and NextLifeUpTime loaded first, because the alarm is computed from them.
		this.CheckAlarmLife();

		this.PlayerGold = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.Gold], this.PlayerGold);
		
		// Relies on Item0 to Item8 being consecutive enum values, so Item0 + i selects the key of
		// slot i.
		for (int i=0; i<9; i++)
		{
			this.PlayerItems[i] = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.Item0+i], 0);
		}		
		
		// 보너스 스템프
		this.DailyStampYear = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.DailyStampYear], this.DailyStampYear);
		this.DailyStampDayofyear = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.DailyStampDayofyear], this.DailyStampDayofyear);
		this.DailyStampOn = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.DailyStampOn], this.DailyStampOn);
		this.DailyStampEndDay = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.DailyStampEndDay], this.DailyStampEndDay);

		this.PlayStore_Reviewed = EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.PlayStore_Reviewed], 0) == 1;

		// gate
		this.GetGateData();

		// In edit mode the editor's sound buttons are refreshed, after the mute flags above have
		// been loaded.
		if (ConstantObj.Instance.m_bEditMode)
		{
			MapEditorPanel.GetInstance().UpdateSoundsButtons();
		}
		
		// Set only at the end, so if a load step throws, the next call runs the whole load again.
		this.m_bInited = true;
	}
	
	/// <summary>
	/// Writes one value to EncryptedPlayerPrefs and mirrors it into the matching field. _o must box
	/// exactly the type the key uses: a long for LifeUpTime, an int for the other listed keys.
	/// </summary>
	public void SetPlayerData(MapPreferences.MapPreferencesEnum _e, object _o)
	{
		switch (_e)
		{
		case MapPreferences.MapPreferencesEnum.LifeUpTime:
			// The long timer is saved as text, matching the long.Parse in GetPlayerData.
			EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)_e], _o.ToString());
			
			if (_e == MapPreferences.MapPreferencesEnum.LifeUpTime) this.NextLifeUpTime = (long)_o;
			
			break;
		case MapPreferences.MapPreferencesEnum.Lifes:
		case MapPreferences.MapPreferencesEnum.Gold:
		case MapPreferences.MapPreferencesEnum.Item0:
		case MapPreferences.MapPreferencesEnum.Item1:
		case MapPreferences.MapPreferencesEnum.Item2:
		case MapPreferences.MapPreferencesEnum.Item3:
		case MapPreferences.MapPreferencesEnum.Item4:
		case MapPreferences.MapPreferencesEnum.Item5:
		case MapPreferences.MapPreferencesEnum.Item6:
		case MapPreferences.MapPreferencesEnum.Item7:
		case MapPreferences.MapPreferencesEnum.Item8:
		case MapPreferences.MapPreferencesEnum.DailyStampYear:
		case MapPreferences.MapPreferencesEnum.DailyStampDayofyear:
		case MapPreferences.MapPreferencesEnum.DailyStampOn:
		case MapPreferences.MapPreferencesEnum.DailyStampEndDay:
			// Unboxing with (int)_o throws InvalidCastException unless _o holds a boxed int.
			EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)_e], (int)_o);
			
			if (_e == MapPreferences.MapPreferencesEnum.Lifes) this.Lifes = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Gold) this.PlayerGold = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item0) this.PlayerItems[0] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item1) this.PlayerItems[1] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item2) this.PlayerItems[2] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item3) this.PlayerItems[3] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item4) this.PlayerItems[4] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item5) this.PlayerItems[5] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item6) this.PlayerItems[6] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item7) this.PlayerItems[7] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.Item8) this.PlayerItems[8] = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.DailyStampYear) this.DailyStampYear = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.DailyStampDayofyear) this.DailyStampDayofyear = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.DailyStampOn) this.DailyStampOn = (int)_o;
			else if (_e == MapPreferences.MapPreferencesEnum.DailyStampEndDay) this.DailyStampEndDay = (int)_o;

			break;
		default:
			// Keys without a case are logged as errors and still stored as strings, but no field
			// is updated.
			Debug.LogError("SetPlayerData() has no case : " + MapPreferences.MapPreferencesString[(int)_e]);
			EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)_e], _o.ToString());
			break;
		}
	}
	
	/// <summary>
	/// Updates the flag, applies it to SoundManager right away, and saves it as 1 or 0.
	/// </summary>
	public void SetBgmMute(bool _bVal)
	{
		this.m_bBgmMute = _bVal;
		SoundManager.GetInstance().BgmMute(this.m_bBgmMute);
        
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.BgmMute], this.m_bBgmMute ? 1 : 0);
	}
	
	public void SetEffectMute(bool _bVal)
	{
		this.m_bEffectMute = _bVal;
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.EffectMute], this.m_bEffectMute ? 1 : 0);
	}
	
	public void SetAlarmEnable(bool _bVal)
	{
		this.m_bAlarmEnable = _bVal;
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.AlarmEnable], this.m_bAlarmEnable ? 1 : 0);
	}

	public void SetPlayStore_Reviewed(bool _bVal)
	{
		this.PlayStore_Reviewed = _bVal;
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.PlayStore_Reviewed], this.PlayStore_Reviewed ? 1 : 0);
	}

	/// <summary>
	/// Stamps at most once per new day and reports whether a stamp was processed. A run lasts until
	/// its end day or 25 stamps, whichever comes first, and then starts again at 1.
	/// </summary>
	public bool CheckStamp()
	{
		DateTime utc_now = DateTime.Now;
		
		// Only a later year or a later day of year than the last stamp counts as a new day.
		if (utc_now.Year > DailyStampYear 
		    || utc_now.DayOfYear > DailyStampDayofyear)
		{
			// An end day of 0 is the initial value and means no run has started, so a fresh run
			// begins.
			if (this.DailyStampEndDay == 0)
			{
				ResetStamp(utc_now);
				
				return true;
			}
			else if (this.DailyStampEndDay > 0)
			{
				// If the last stamp was in the previous year, the end day is rebased into this
				// year's numbering, e.g. 380 after a 365-day year becomes 15.
				if (utc_now.Year == DailyStampYear+1)
				{
					DailyStampEndDay -= (System.DateTime.IsLeapYear(DailyStampYear) ? 366 : 365);
					CheckStampOfYear(utc_now);
				}
				else if (utc_now.Year > DailyStampYear)
				{
					// A gap of more than one year ends the run.
					ResetStamp(utc_now);
				}
				else
				{
					CheckStampOfYear(utc_now);
				}
				
				return true;
			}
		}
		
		// A second call on the same day returns false and changes nothing.
		return false;		
	}
	
	/// <summary>
	/// Expects DailyStampEndDay in the numbering of the current year. It restarts the run when the
	/// end day has passed or the stamp limit is reached, and otherwise adds one stamp and saves all
	/// four values.
	/// </summary>
	private void CheckStampOfYear(DateTime now)
	{
		// e.g. today is day 131 and the end day is 130: 131 - 130 > 0, so the run expired and
		// restarts.
		if (now.DayOfYear - this.DailyStampEndDay > 0)
		{
			ResetStamp(now);
		}
		else if (this.DailyStampOn >= PlayerData.BonusDayLast)
		{
			// error
			DeviceManager.GetInstance().Log("DailyStampOn > PlayerData.BonusDayLast", false);
			
			ResetStamp(now);
		}
		else
		{
			// save
			DailyStampYear = now.Year;
			DailyStampDayofyear = now.DayOfYear;
			// Only this branch extends a run; the end day stays fixed, so the run's length does
			// not grow with stamps.
			DailyStampOn++;
			
			SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampYear, this.DailyStampYear);
			SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampDayofyear, this.DailyStampDayofyear);
			SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampOn, this.DailyStampOn);
			SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampEndDay, this.DailyStampEndDay);
		}
	}
	
	/// <summary>
	/// Starts a new run with today as stamp 1 and an end day BonusDayMax days ahead, then saves all
	/// four values.
	/// </summary>
	private void ResetStamp(DateTime now)
	{
		DailyStampYear = now.Year;
		DailyStampDayofyear = now.DayOfYear;
		DailyStampOn = 1;
		DailyStampEndDay = now.DayOfYear + PlayerData.BonusDayMax;
		
		SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampYear, this.DailyStampYear);
		SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampDayofyear, this.DailyStampDayofyear);
		SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampOn, this.DailyStampOn);
		SetPlayerData(MapPreferences.MapPreferencesEnum.DailyStampEndDay, this.DailyStampEndDay);
	}
	
	/// <summary>
	/// Days from the last stamp to the end day, e.g. stamped on day 100 after a reset: 130 - 100 =
	/// 30.
	/// </summary>
	public int GetRemainedDay()
	{
		return (DailyStampEndDay - DailyStampDayofyear);
	}
	
	/// <summary>
	/// Gold is clamped at 0 rather than going negative, then saved.
	/// </summary>
	public void DecreaseGold(int _cnt)
	{
		this.PlayerGold -= _cnt;
		if (this.PlayerGold < 0) this.PlayerGold = 0;
		
		SetPlayerData(MapPreferences.MapPreferencesEnum.Gold, this.PlayerGold);	
	}
	
	public void AddGold(int _cnt)
	{
		this.PlayerGold += _cnt;
		
		SetPlayerData(MapPreferences.MapPreferencesEnum.Gold, this.PlayerGold);	
	}
	
	/// <summary>
	/// Charges the price at [_item, _sizeIndex] and grants the count at the same index. Life packs
	/// go to AddLives with no success panel; other items go through GameController and show the
	/// success panel.
	/// </summary>
	public void BuyGoldItem(int _item, int _sizeIndex)
	{
		DecreaseGold(ConstantObj.GoldItemPrices[_item, _sizeIndex]);
		
		if (_item == (int)ConstantObj.ItemIndexes.Life)
		{
			AddLives(ConstantObj.GoldItemCounts[_item, _sizeIndex]);
		}
		else
		{
			GameController.GetInstance().AddItem(_item, ConstantObj.GoldItemCounts[_item, _sizeIndex]);
			
			// Success UI
			PanelManager.GetInstance().OnShowSuccessPurchasePanel(true, _item);
		}
	}
	
	/// <summary>
	/// Charges the first-size price unless _bDecreaseGold is false. Time adds 10 to the board and
	/// Move adds 5 turns; other values fall through the switch with only the gold charge.
	/// </summary>
	public void BuyMoreItem(ConstantObj.ItemIndexes _item, bool _bDecreaseGold = true)
	{
		if (_bDecreaseGold)
		{
			DecreaseGold(ConstantObj.GoldItemPrices[(int)_item, 0]);
		}
		
		switch (_item)
		{
		case ConstantObj.ItemIndexes.Time:
			BoardController.GetInstance().AddTime(10);
			break;
		case ConstantObj.ItemIndexes.Move:
			BoardController.GetInstance().AddTurn(5);
			break;
		}
	}
	
	/// <summary>
	/// Turns a billing item id into gold; larger packs credit more than their name, e.g. gold300
	/// credits 390. Ids with no case add nothing.
	/// </summary>
	public void PurchaseOk(int _BillItemID)
	{
		ConstantObj.BillItems _item = (ConstantObj.BillItems)_BillItemID;
		
		switch (_item)
		{
		case ConstantObj.BillItems.gold10:
			AddGold(10);
			break;
		case ConstantObj.BillItems.gold50:
			AddGold(55);
			break;
		case ConstantObj.BillItems.gold100:
			AddGold(120);
			break;
		case ConstantObj.BillItems.gold300:
			AddGold(390);
			break;
		case ConstantObj.BillItems.gold500:
			AddGold(700);
			break;
		case ConstantObj.BillItems.gold1000:
			AddGold(1500);
			break;
		}
	}
	
	/// <summary>
	/// Seconds until lives are full: the time left on the current refill plus 1800 for each further
	/// life still missing.
	/// </summary>
	public void ComputeLeftSeconds()
	{
		if (this.Lifes < 5)
		{
			DateTime currentTime = DateTime.Now;
			DateTime heartUpTime = DateTime.FromBinary(this.NextLifeUpTime);
			
			TimeSpan diffTime = heartUpTime - currentTime;
			long nTotalHeartSeconds = (long)diffTime.TotalSeconds;
			
			if (nTotalHeartSeconds > 0)
			{
				// e.g. 2 lives with the next refill 600 s away gives 600 + 1800 * (5 - 2 - 1) =
				// 4200.
				nTotalHeartSeconds += 1800 * (5 - this.Lifes - 1);
			}
			else if (nTotalHeartSeconds <= 0)
			{
				// #_# 30분이 정확히 지난 시간 에러 해결
				nTotalHeartSeconds = 1800 * (5 - this.Lifes);
			}
			
			this.FullLifeUpTime = nTotalHeartSeconds;
		}
		else
		{
			this.FullLifeUpTime = 0;
		}
	}
	
	/// <summary>
	/// Spends one life if any remain, saves the count and the timer, refreshes the alarm and sends
	/// play data; it returns false without changes at 0 lives.
	/// </summary>
	public bool DecreaseLives()
	{
		if (0 < this.Lifes)
		{
			this.Lifes--;
			
			// The timer starts only when dropping from full (5 to 4); at lower counts the refill
			// already running is kept.
			if (this.Lifes == 4)
			{
				DateTime currentTime = DateTime.Now;
				currentTime = currentTime.AddSeconds(1800);
				this.NextLifeUpTime = currentTime.ToBinary();
			}
			
			SetPlayerData(MapPreferences.MapPreferencesEnum.Lifes, this.Lifes);
			SetPlayerData(MapPreferences.MapPreferencesEnum.LifeUpTime, this.NextLifeUpTime);
            
			this.CheckAlarmLife();
			
			GameController.GetInstance().SendPlayData2(true);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Adds lives without capping at 5. Both the count and the timer are saved, and the alarm is
	/// refreshed.
	/// </summary>
	public void AddLives(int _cnt)
	{
		this.Lifes += _cnt;
		
		if (this.Lifes >= 5)
		{
			NextLifeUpTime = 0; // #_# - 0 세팅이 아니면, CheckLife에서 다시 증가시킴
		}
		
		SetPlayerData(MapPreferences.MapPreferencesEnum.Lifes, this.Lifes);
		SetPlayerData(MapPreferences.MapPreferencesEnum.LifeUpTime, this.NextLifeUpTime);
		
		this.CheckAlarmLife();
	}
	
	// return isChanged
	public bool CheckLife(ref string _strRemain)
	{
		// Applies every refill that has come due and reports the countdown through _strRemain. It
		// returns true when Lifes or NextLifeUpTime changed, but saves nothing itself;
		// ComputeRemainedTime persists the result.
		if (NextLifeUpTime == 0)
		{
			if (this.Lifes < 5)
			{
				DateTime newlifeTime = DateTime.Now;
				newlifeTime = newlifeTime.AddSeconds(1800);
				NextLifeUpTime = newlifeTime.ToBinary();
				
				_strRemain = GetRemainedTimeString(DateTime.FromBinary(NextLifeUpTime), DateTime.Now);

				return true;
			}
			
			_strRemain = strRemainDefault;
			return false;
		}
		
		DateTime nowTime = DateTime.Now;
		DateTime nextLifeUpTime = DateTime.FromBinary(NextLifeUpTime);
		
		// Several refills can be due at once, e.g. 1 life with the timer due 70 minutes ago adds
		// lives at 0, 30 and 60 minutes, leaving 4 lives and the next refill 20 minutes ahead.
		if (nowTime >= nextLifeUpTime)
		{
			// LOOP : nowTime >= lifeUpTime - Multi Life Increase
			while (nowTime >= nextLifeUpTime && this.Lifes < 5)
			{
				this.Lifes++;
				nextLifeUpTime = nextLifeUpTime.AddSeconds(1800);
			}
			
			// At full, the timer is cleared to 0 so later calls return "FULL" until a life is
			// spent.
			if (this.Lifes >= 5)
			{
				NextLifeUpTime = 0;
				_strRemain = strRemainDefault;
			}
			else
			{
				NextLifeUpTime = nextLifeUpTime.ToBinary();
				_strRemain = GetRemainedTimeString(nextLifeUpTime, nowTime);
			}
			
			return true;
		}
		
		_strRemain = GetRemainedTimeString(nextLifeUpTime, nowTime);
		
		return false;
	}
	
	/// <summary>
	/// Recomputes FullLifeUpTime and touches the Android alarm only when the value changed: 0
	/// releases the life alarm, any other value sets it that many seconds ahead.
	/// </summary>
	public void CheckAlarmLife()
	{
		long oldVal = this.FullLifeUpTime;
		
		this.ComputeLeftSeconds();
		
		if (ConstantObj.g_bLifeFullAlarm 
			&& m_bAlarmEnable
			&& oldVal != this.FullLifeUpTime)
		{
			if (this.FullLifeUpTime == 0)
			{
				if (AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.Life);
			}
			else
			{
				if (AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().SetAlarm(FullLifeUpTime, ConstantObj.AlarmType.Life);
			}
		}
	}
	
	/// <summary>
	/// Runs CheckLife and saves lives and timer only when it reports a change; returns the
	/// countdown or "FULL".
	/// </summary>
	public string ComputeRemainedTime()
	{
		string retStr = string.Empty;
		
		if (CheckLife(ref retStr))
		{
			SetPlayerData(MapPreferences.MapPreferencesEnum.Lifes, this.Lifes);
			SetPlayerData(MapPreferences.MapPreferencesEnum.LifeUpTime, this.NextLifeUpTime);
		}
		
		return retStr;
	}
	
	/// <summary>
	/// Formats the time left as minutes:seconds, truncating to whole seconds.
	/// </summary>
	private string GetRemainedTimeString(DateTime lifeUpTime, DateTime now)
	{
		TimeSpan diffTime = lifeUpTime - now;
		double diffSecond = diffTime.TotalSeconds;
		// The cast applies before the division, e.g. 754.6 s becomes 754, giving 12 minutes and 34
		// seconds, shown as "12:34".
		int nMin = (int)diffSecond / 60;
		int nSec = (int)diffSecond % 60;
		
		return (nMin.ToString("0") + ":" + nSec.ToString("00"));
	}

	// EpisodePanel ===============================
	public string GetLastMap()
	{
		// Loads the furthest map reached; a name unknown to MapDataManager (index -1) falls back
		// to its current map file.
		m_strLatestMap = EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.LastMap], string.Empty);
		m_LastMapIndex = MapDataManager.GetInstance().GetMapIndex(m_strLatestMap);

		// error
		if (m_LastMapIndex == -1)
		{
			m_strLatestMap = MapDataManager.GetInstance().m_strMapFile; // maps/Episode1-1
			m_LastMapIndex = MapDataManager.GetInstance().GetMapIndex(m_strLatestMap);
		}
		
		// Splits on "-", e.g. "maps/Episode1-1" gives episode "maps/Episode1" and stage "1"; any
		// other number of parts leaves the previous episode and stage unchanged.
		var tempList = m_strLatestMap.Split(new string[] {"-"}, StringSplitOptions.RemoveEmptyEntries);
		if (tempList.Length == 2)
		{
			m_strLatestEpisode = tempList[0];
			m_strLatestStage = tempList[1];
		}

		return m_strLatestMap;
	}

	// MapEditorPanel
	public string GetCurrentMap()
	{
		return EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.CurrentMap], string.Empty);
	}

	// MapEditorPanel
	public void SaveCurrentMap(string _strMap, string _strEp, string _strStage)
	{
		// Always saves the current map, but advances LastMap only for a higher map index. Without
		// a prior GetLastMap call m_LastMapIndex is still -1, so any known map counts as progress.
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.CurrentMap], _strMap);

		int current = MapDataManager.GetInstance().GetMapIndex(_strMap);
		if (current > m_LastMapIndex)
		{
			m_strLatestMap = _strMap;
			EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.LastMap], m_strLatestMap);
			m_LastMapIndex = MapDataManager.GetInstance().GetMapIndex(m_strLatestMap);

			m_strLatestEpisode = _strEp;
			m_strLatestStage = _strStage;
            
			GameController.GetInstance().SendPlayData2(false);
		}
	}

	// Episode Gate ===================
	private static int GateAutoOpenHours = 24;
	/// <summary>
	/// Wait in hours after a lock is cleared before the next lock becomes available (3600 s for the
	/// alarm); GateAutoOpenHours above gives 24 hours from reaching the gate.
	/// </summary>
	private static int GateLockEnableHours = 1;
	/// <summary>
	/// Each lock has an Enable state followed by a Clear state, numbered 0 to 5; the code moves
	/// forward by adding 1, so this order must be kept.
	/// </summary>
	public enum GateOpenState : int
	{
		Lock0_Enable = 0, Lock0_Clear, 
		Lock1_Enable, Lock1_Clear, 
		Lock2_Enable, Lock2_Clear, 
	}
	
	public string m_strProcessingGate = string.Empty; // today's
	public string m_strGateQuestStage = string.Empty;
	
	/// <summary>
	/// Both times are ToBinary values, with 0 meaning not set.
	/// </summary>
	public long m_GateReachedTime = 0;
	public long m_GateLastUnlockTime = 0;
	public GateOpenState m_GateState = GateOpenState.Lock0_Enable;

	/// <summary>
	/// Re-applies the life alarm from the current FullLifeUpTime, without recomputing it and
	/// without checking whether it changed.
	/// </summary>
	public void CheckAlarmGate()
	{
		if (ConstantObj.g_bLifeFullAlarm 
			&& m_bAlarmEnable)
		{
			if (this.FullLifeUpTime == 0)
			{
				if (AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.Life);
			}
			else
			{
				if (AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().SetAlarm(FullLifeUpTime, ConstantObj.AlarmType.Life);
			}
		}
	}

	/// <summary>
	/// Starts the gate for the current map at Lock0_Enable unless that same gate is already in
	/// progress. Either way it re-arms the auto-open alarm for the time left until 24 hours after
	/// the gate was reached.
	/// </summary>
	public void SetGateStart()
	{
		if (m_strProcessingGate == MapDataManager.GetInstance().m_strMapFile
		    && m_GateReachedTime != 0)
		{
			// already processing
		}
		else
		{
			m_strProcessingGate = MapDataManager.GetInstance().m_strMapFile;
			
			m_GateReachedTime = DateTime.Now.ToBinary();
			DeviceManager.GetInstance().Log("SetGateStart - GateOpenState.Lock0_Enable", false);
			SetGateState(GateOpenState.Lock0_Enable);
		}
		
		// local notify
		if (ConstantObj.g_bLifeFullAlarm 
			&& m_bAlarmEnable
			&& AndroidData.GetInstance().IsInited())
		{
			// e.g. a gate reached 10 hours ago sets the alarm 14 * 3600 = 50400 s ahead.
			DateTime gateTime = DateTime.FromBinary(m_GateReachedTime);
			gateTime = gateTime.AddHours(GateAutoOpenHours);
			
			TimeSpan diffTime = gateTime - DateTime.Now;
			
			AndroidData.GetInstance().SetAlarm((long)diffTime.TotalSeconds, ConstantObj.AlarmType.GateAutoOpen);
		}
	}
	
	public void SetGateClear()
	{
		SetGateState(GateOpenState.Lock2_Clear);
	}
	
	/// <summary>
	/// Moves an Enable state to its Clear state when a stage is cleared during a gate. It returns
	/// false when no gate is in progress or a lock is already cleared.
	/// </summary>
	public bool NextStateOnStageCleared()
	{
		if (m_strProcessingGate == string.Empty) return false; // normal case
		
		switch (m_GateState)
		{
		case GateOpenState.Lock0_Clear:
		case GateOpenState.Lock1_Clear:
		case GateOpenState.Lock2_Clear:
			return false;
		default:
			// An Enable value plus 1 is always its own Clear state.
			SetGateState(m_GateState+1);
			return true;
		}
	}
	
	/// <summary>
	/// Applies the side effects of the new state and then saves all gate data.
	/// </summary>
	private void SetGateState(GateOpenState _GateState)
	{		
		m_GateState = _GateState;
		
		// local notify
		switch (m_GateState)
		{
		case GateOpenState.Lock0_Enable:
			m_GateLastUnlockTime = 0;
			// The map's Quest entries 0 to 2 give the stage each lock asks for, so the gate map
			// needs at least three.
			m_strGateQuestStage = MapDataManager.GetInstance().GetMap(m_strProcessingGate).Quest[0];
			if (ConstantObj.g_bLifeFullAlarm 
			    && m_bAlarmEnable 
			    && AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.GateLockEnable);
			break;
		case GateOpenState.Lock1_Enable:
			m_GateLastUnlockTime = 0;
			m_strGateQuestStage = MapDataManager.GetInstance().GetMap(m_strProcessingGate).Quest[1];
			if (ConstantObj.g_bLifeFullAlarm 
			    && m_bAlarmEnable 
			    && AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.GateLockEnable);
			break;
		case GateOpenState.Lock2_Enable:
			m_GateLastUnlockTime = 0;
			m_strGateQuestStage = MapDataManager.GetInstance().GetMap(m_strProcessingGate).Quest[2];
			if (ConstantObj.g_bLifeFullAlarm 
			    && m_bAlarmEnable 
			    && AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.GateLockEnable);
			break;
		case GateOpenState.Lock0_Clear:
		case GateOpenState.Lock1_Clear:
			// The unlock time starts the one-hour wait that NextStageTime counts down; the alarm
			// is set 3600 s ahead.
			m_GateLastUnlockTime = DateTime.Now.ToBinary();
			m_strGateQuestStage = string.Empty;
			if (ConstantObj.g_bLifeFullAlarm 
			    && m_bAlarmEnable 
			    && AndroidData.GetInstance().IsInited()) AndroidData.GetInstance().SetAlarm(GateLockEnableHours*60*60, ConstantObj.AlarmType.GateLockEnable);
			break;
		case GateOpenState.Lock2_Clear:
			// The gate is finished, so both timers and both alarms are cleared;
			// m_strProcessingGate keeps the gate's name.
			m_GateReachedTime = 0;
			m_GateLastUnlockTime = 0;
			m_strGateQuestStage = string.Empty;
			if (ConstantObj.g_bLifeFullAlarm 
				&& m_bAlarmEnable 
				&& AndroidData.GetInstance().IsInited()) // just android
			{
				AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.GateLockEnable);
				AndroidData.GetInstance().ReleaseAlarm(ConstantObj.AlarmType.GateAutoOpen);
			}
			break;
		}
		
		SetGateData();
	}
	
	/// <summary>
	/// Saves all five gate values, with the times written as text.
	/// </summary>
	private void SetGateData()
	{
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.ProcessingGate], m_strProcessingGate);
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateQuest], m_strGateQuestStage);
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateReachedTime], m_GateReachedTime.ToString());
		EncryptedPlayerPrefs.SetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateLastUnlockTime], m_GateLastUnlockTime.ToString());
		EncryptedPlayerPrefs.SetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateState], (int)m_GateState);
	}
	
	/// <summary>
	/// Missing times load as "0" and a missing state loads as 0, which is Lock0_Enable.
	/// </summary>
	public void GetGateData()
	{
		m_strProcessingGate = EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.ProcessingGate], m_strProcessingGate);
		m_strGateQuestStage = EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateQuest], m_strGateQuestStage);
		m_GateReachedTime = long.Parse(EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateReachedTime], "0"));
		m_GateLastUnlockTime = long.Parse(EncryptedPlayerPrefs.GetString(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateLastUnlockTime], "0"));
		m_GateState = (GateOpenState)EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.GateState], 0);
	}
	
	/// <summary>
	/// During the wait after a Clear state, returns the time left as HH:MM:SS. When the hour is
	/// over or _bForce is set, it advances to the next state and returns empty. It also returns
	/// empty when no wait is running.
	/// </summary>
	public string NextStageTime(bool _bForce = false)
	{
		// if enable or not started
		if (m_GateLastUnlockTime == 0) return string.Empty;			
		
		switch (m_GateState)
		{
		case GateOpenState.Lock0_Enable:
		case GateOpenState.Lock1_Enable:
		case GateOpenState.Lock2_Enable:
			return string.Empty;
		}
		
		DateTime end = DateTime.Now;
		DateTime start = DateTime.FromBinary(m_GateLastUnlockTime);
		start = start.AddHours(GateLockEnableHours);
		
		// next state - clean up and exit
		if (_bForce || start < end)
		{
			// From Lock0_Clear or Lock1_Clear, adding 1 opens the next lock's Enable state.
			SetGateState(m_GateState+1);
			return string.Empty;
		}
		
		TimeSpan diffTime = start - end;
		
		// e.g. unlocked 20 min 5 s ago leaves 39 min 55 s, shown as "00:39:55".
		return (diffTime.Hours.ToString("00") + ":" + diffTime.Minutes.ToString("00") + ":" + diffTime.Seconds.ToString("00"));
	}
	
	/// <summary>
	/// True once 24 hours or more have passed since the gate was reached; false if no gate time is
	/// set.
	/// </summary>
	public bool IsGateAutoOpenTimePassed()
	{
		if (m_GateReachedTime == 0) return false;
		
		DateTime end = DateTime.Now;
		DateTime start = DateTime.FromBinary(m_GateReachedTime);
		
		TimeSpan diffTime = end - start;
		if (diffTime.TotalHours < GateAutoOpenHours) return false;
		
		return true;		
	}
}
