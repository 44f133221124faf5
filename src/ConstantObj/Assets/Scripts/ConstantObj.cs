/*
 * Holds the game's shared tables and the scene's asset references. Static fields carry store
 * flags, item indices, gold prices and counts, bill prices, daily and episode bonus tables and
 * combo steps, which any code can read without a scene object. Instance fields are filled in the
 * inspector with CSVs, map texts, prefabs and effects, and are reached through Instance.
 * GetEpisodeBonusItem makes a weighted draw over EpisodeClearBonus.
 */
using UnityEngine;

// 씬에 하나 있는 상수/테이블 오브젝트 : 프리팹, TextAsset 은 인스펙터(씬)에서 넣는다.
public class ConstantObj : MonoBehaviour
{
	/// <summary>
	/// Set by Awake or by the first Instance lookup that finds an object, whichever runs first.
	/// </summary>
	private static ConstantObj _instance;

	public static ConstantObj Instance
	{
		get
		{
			// While no ConstantObj is in the scene, every get repeats the search and returns null.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ConstantObj)) as ConstantObj;
			}
			return _instance;
		}
	}

	// 서버 / 스토어
	public static bool g_bRealServer = false;
	public static bool g_bLifeFullAlarm = true;
	public static string g_strBundleIdentifier = "com.example.honeyday2";
	/// <summary>
	/// Built once at static init, so assigning g_strBundleIdentifier later leaves this URL on the
	/// old identifier.
	/// </summary>
	public static string g_strGoogleStoreApp = "market://details?id=" + g_strBundleIdentifier;

	// 아이템 : 0 = 생명, 1..6 = 게임 아이템, 7 = Move, 8 = Time
	public const int ITEM_COUNT = 8;

	/// <summary>
	/// Values run Life 0 to Time 8, then Gold3 9 and Gold5 10; the gold tables below have rows only
	/// for 0..8.
	/// </summary>
	public enum ItemIndexes
	{
		Life = 0,
		CircleBomb,
		LineBomb,
		ColorBomb,
		Butterfly,
		Switch,
		Hammer,
		Move,
		Time,

		Gold3,		// 보상 전용
		Gold5,
	}

	public enum BillItems
	{
		gold10 = 0,
		gold50,
		gold100,
		gold300,
		gold500,
		gold1000,
	}

	/// <summary>
	/// Numbering starts at 1, so GateAutoOpen is 2 and GateLockEnable is 3.
	/// </summary>
	public enum AlarmType
	{
		Life = 1,
		GateAutoOpen,
		GateLockEnable,
	}

	// 로비 인벤토리 버튼 0..4 에 보이는 아이템 (7 = Move/Time 버튼)
	public static int[] InventoryItem = { 1, 2, 3, 6, 7 };

	// [아이템, 크기] 골드 가격 / 개수 (생명은 크기 0..1 만 쓴다)
	public static int[,] GoldItemPrices =
	{
		{ 2, 9, 16 },	// Life
		{ 3, 8, 12 },	// CircleBomb
		{ 3, 8, 12 },	// LineBomb
		{ 3, 8, 12 },	// ColorBomb
		{ 3, 8, 12 },	// Butterfly
		{ 3, 8, 12 },	// Switch
		{ 3, 8, 12 },	// Hammer
		{ 3, 8, 12 },	// Move (+5 turns)
		{ 3, 8, 12 },	// Time (+10 seconds)
	};
	/// <summary>
	/// Rows and columns match GoldItemPrices: size 2 of LineBomb gives 5 for 12 gold, size 0 of
	/// Life gives 1 for 2 gold.
	/// </summary>
	public static int[,] GoldItemCounts =
	{
		{ 1, 5, 10 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
		{ 1, 3, 5 },
	};

	// BillItems 순서
	public static string[] BillItemPrices = { "$0.99", "$4.99", "$9.99", "$29.99", "$49.99", "$99.99" };

	// 출석 보상 (25일) : 아이템 번호 1..8 (11 = 캐시, 지금은 안 쓴다)
	public static int[] DailyBonusItem =
	{
		1, 2, 3, 4, 5, 6, 7, 8,
		1, 2, 3, 4, 5, 6, 7, 8,
		1, 2, 3, 4, 5, 6, 7, 8,
		3,
	};

	// 에피소드 클리어 상자 : { ItemIndexes, 확률 가중치 }
	public static int[,] EpisodeClearBonus =
	{
		{ (int)ItemIndexes.Life,		20 },
		{ (int)ItemIndexes.Gold3,		20 },
		{ (int)ItemIndexes.Gold5,		10 },
		{ (int)ItemIndexes.CircleBomb,	10 },
		{ (int)ItemIndexes.LineBomb,	10 },
		{ (int)ItemIndexes.ColorBomb,	10 },
		{ (int)ItemIndexes.Switch,		10 },
		{ (int)ItemIndexes.Hammer,		10 },
	};

	// 콤보
	public static int[] Bonus_Combos = { 5, 8, 10 };
	public static int[] ComboLevelSteps = { 5, 8, 10 };
	/// <summary>
	/// There are four weights against three steps; 100 means x1, so 150 scores one and a half
	/// times.
	/// </summary>
	public static int[] ComboLevelWeights = { 100, 120, 150, 200 };	// 100 = x1

	// 폭탄 표시 / 점수 이펙트 위치
	public static Vector3 m_vLineBomb = new Vector3(0f, 0f, 0f);
	public static Vector3 m_vCircleBomb = new Vector3(0f, 0f, 0f);
	public static Vector3 m_vScoreEffect = new Vector3(0f, 12f, 0f);

	// Inspector
	public bool m_bEditMode = false;
	public bool m_AllStageEnable = false;
	public int m_LobbyEpisodeItemHeight = 400;
	public float m_PropolisFlyDivide = 600f;

	public TextAsset EpisodeCSV;
	public TextAsset FacebookPostCSV;
	public TextAsset AdException;
	public TextAsset[] m_Maps;

	public GameObject[] m_pfCellPrefab;
	public GameObject[] m_pfTilePrefab;
	public GameObject[] m_pfPortalPrefab;
	public GameObject[] m_PrefabOutline;
	public GameObject[] m_pfSound;

	public GameObject m_NormalTileSprite;
	public GameObject m_pfDirPrefab;
	public GameObject m_pfCirclePrefab;
	public GameObject m_pfBombScore;
	public GameObject m_pfCellScore;
	public GameObject m_pfLobbyUserIcon;
	public GameObject m_pfStampOn;

	// Effects
	public GameObject m_EffectSelected;
	public GameObject m_EffectUseHammer;
	public GameObject m_EffectToLineBomb;
	public GameObject m_EffectToCircleBomb;
	public GameObject m_EffectWebDie;
	public GameObject m_EffectPropolisDie;
	public GameObject m_EffectPropolisFlyToMission;
	public GameObject m_EffectJailDie1;
	public GameObject m_EffectJailDie23;
	public GameObject m_EffectWiltDie;
	public GameObject m_EffectCellDie;
	public GameObject m_EffectLineDie;
	public GameObject m_EffectCircleDie;
	public GameObject m_EffectCircle2Die;
	public GameObject m_EffectHint;
	public GameObject m_EffectClearDie;
	public GameObject m_EffectEatRoyalJelly;
	public GameObject m_EffectRemainedTurnFly;
	public GameObject m_EffectButterfly;
	public GameObject m_EffectInfect;

	void Awake()
	{
		// A ConstantObj that awakes later replaces the one found earlier as Instance.
		_instance = this;
	}

	// EpisodeClearBonus 의 행 하나를 가중치대로 뽑는다.
	public int GetEpisodeBonusItem()
	{
		int total = 0;
		for (int i = 0; i < EpisodeClearBonus.GetLength(0); i++)
		{
			total += EpisodeClearBonus[i, 1];
		}

		// The int Range excludes its max: with the shown weights, total is 100 and pick is 0..99.
		int pick = Random.Range(0, total);
		for (int i = 0; i < EpisodeClearBonus.GetLength(0); i++)
		{
			// For pick 45: minus 20 is 25, minus 20 is 5, minus 10 is -5, so row 2 (Gold5) is
			// returned; the caller gets a row index and reads the item from column 0.
			pick -= EpisodeClearBonus[i, 1];
			if (pick < 0)
			{
				return i;
			}
		}
		// Reached only when the weights sum to 0: Range(0, 0) gives 0, no subtraction goes below
		// 0, and row 0 is returned.
		return 0;
	}
}
