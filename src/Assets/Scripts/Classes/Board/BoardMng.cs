/*
 * Declares the board's shared enums and holds no logic. Members after the first take consecutive
 * values, so inserting or removing one shifts every later value and any stored or indexed number
 * that depends on it.
 */
using UnityEngine;
using System;

public enum BombDirections
{
	Vertical = 0,
	Slash,
	BackSlash,
	Circle,
	Clock,
	
	/// <summary>
	/// BombDirections_MAX equals 5, the count of real directions before it.
	/// </summary>
	BombDirections_MAX,
};

public enum CellMoveType
{
	None = 0,
	Drop,
	Move,
	Scale,
	Hide,
	Rotate,
};


public enum BoardNeighborNames
{
	BNN_NONE = -1,

	BNN_TOP = 0,		
	BNN_TOP_RIGHT,
	BNN_BOTTOM_RIGHT,
	BNN_BOTTOM,
	BNN_BOTTOM_LEFT,	
	BNN_TOP_LEFT,		//5
	
	/// <summary>
	/// BNN_MAX equals 6, one past BNN_TOP_LEFT, so the six neighbour directions run from 0 to 5.
	/// </summary>
	BNN_MAX
};


public enum CellType
{
	None = -1,

	No = 0,
	NoFirst,	//1
	Random,	//2
	ClockBomb,
	DotBomb,   
	ClearBomb,
	Color1,
	Color2,
	Color3,
    Color4,
    Color5,     //10
    Color6,
    Color7,
    Color8,
    Color9,
    Color10, //   15
    Color11,
	Color12,
	Color13,
	Color14,
    /// <summary>
    /// RandC1 is 20, so each RandCn sits 14 above Colorn: Color1 is 6 and RandC1 is 20, Color14 is
    /// 19 and RandC14 is 33.
    /// </summary>
    RandC1,
	RandC2,
	RandC3,
    RandC4,
    RandC5,	//  24
    RandC6,
    RandC7,
    RandC8,
    RandC9,
    RandC10,
    RandC11,
	RandC12,	//   31
	RandC13,	//   32
	RandC14,	//   33
	RoyalJelly,
	RoyalJelly_Cleard,
		
	
};

public enum CellBombType
{
	NONE = 0,
	LINE_BOMB,
	CIRCLE_BOMB,
	CLOCK_BOMB,
	DOT_BOMB,
	CLEAR_BOMB,
	LINE_V,
	LINE_S,
	LINE_B,
	/// <summary>
	/// These are plain values, not bit flags: LINE_VS is 9, not a combination of LINE_V (6) and
	/// LINE_S (7).
	/// </summary>
	LINE_VS,
	LINE_VB,
	LINE_SB,
	LINE_VSB,
	CIRCLE_BOMB2,
};

public enum PortalType
{
	None = 0,
	No1,
	No2,
	SOut,
	Start,
	End,
	In1,
	In2,
	In3,
	In4,
	In5,
	In6,
	In7,
	In8,
	In9,
	In10,
	In11,
	In12,
	In13,
	In14,
	In15,
	In16,
	/// <summary>
	/// Out1 is 22 and In1 is 6, so each Outn sits 16 above its matching Inn.
	/// </summary>
	Out1,
	Out2,
	Out3,
	Out4,
	Out5,
	Out6,
	Out7,
	Out8,
	Out9,
	Out10,
	Out11,
	Out12,
	Out13,
	Out14,
	Out15,
	Out16,
	GoToRight,		// direction portals: label shown only in edit mode
	GoToDownRight,
};
//----------*-*--

public enum SoundType
{
	Sounds_None = -1,

	/// <summary>
	/// Sounds_BG_game is 0, so each sound's value equals its index in the sound prefab array;
	/// Sounds_None at -1 is filtered out before indexing.
	/// </summary>
	Sounds_BG_game = 0,
	Sounds_BG_lobby,
	Sounds_BG_Ending,

	Sounds_Cell_Combo01,
	Sounds_Cell_Combo02,
	Sounds_Cell_Combo03,                                
	Sounds_Cell_Combo04,
	Sounds_Cell_Combo05,
	Sounds_Cell_Combo06,
	Sounds_Cell_Combo07,
	Sounds_Cell_Combo08,
	Sounds_Cell_Combo09,
	Sounds_Cell_Combo10,
	Sounds_Cell_Bomb,
	Sounds_Cell_Bounding,
	Sounds_Cell_Drop,
	Sounds_Cell_Ending,
	Sounds_Cell_Line,
	Sounds_Cell_matching,
	Sounds_Cell_moving,
	Sounds_Cell_touching,

	Sounds_Cell_popup,
	Sounds_Cell_scene,
	Sounds_Cell_ui,
	Sounds_Cell_Plus5,
	Sounds_Ending_Bonus_Bomb,
	Sounds_Shuffle,
	Sounds_Wheel,
	Sounds_Stamp,
	Sounds_UI_Basic,

	Sounds_Jail,
	Sounds_RoyalJelly,
	Sounds_EpisodeFail,
	Sounds_EpisodeClearBonus,
	Sounds_Purchase,
	Sounds_EpisodeSuccess,
	Sounds_Propolis,
	Sounds_DipperS,
	Sounds_DipperB,
	Sounds_Wilting,
	Sounds_WiltDie,
	Sounds_WebDie,
};

public enum TileType
{
	None = -1,

	No = 0,
	Normal,
	Empty,
	Block,
	SlideLeft,
	SlideRight,
	NoFirst,	//6

	Web1,
	Web2,
	Web3,
	Propolis1,
	Propolis2,
	Propolis3,
	Jail1,
	Jail2,
	Jail3,
	Wilt,//16
	Web1Propolis1,
	Jail1Propolis1,
	RoterClockwise,
	RoterCounterClockwise,//20
	/// <summary>
	/// Each moving-block group has six members, so MovingBlock1_0 is 21, MovingBlock2H_0 is 27 and
	/// MovingBlock2T_0 is 33.
	/// </summary>
	MovingBlock1_0,//21
	MovingBlock1_2,
	MovingBlock1_4,
	MovingBlock1_6,
	MovingBlock1_8,
	MovingBlock1_10,//26
	MovingBlock2H_0,
	MovingBlock2H_2,
	MovingBlock2H_4,
	MovingBlock2H_6,
	MovingBlock2H_8,
	MovingBlock2H_10,//32
	MovingBlock2T_0,
	MovingBlock2T_2,
	MovingBlock2T_4,
	MovingBlock2T_6,
	MovingBlock2T_8,
	MovingBlock2T_10,//38
	ArrowDown,		// arrow tiles share m_pfTilePrefab[ArrowDown], turned -60 deg per step
	ArrowTopLeft,


};

public enum PanelType
{
	None = -1,
	Game = 0,
	Lobby,
	Expire,
	Start,
	Pause,
	Result,
	Option,
	Quit,
	Inventory,
	MapList,
	ItemPurchase,
	AskLivesPurchase,
	GoldPurchase,
	SuccessPurchase,
	TimePurchase,
	TurnPurchase,
	DailyBonus,
	GateOpen,
	QuestImmediately,
	FairyHelped,
	Update,
	PlayStore,
	NewChapter,
	Ending,

};
