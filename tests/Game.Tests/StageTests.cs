/*
 * Plays stages on boards set up the way the lobby sets them up. Inventory loads a map and opens
 * the Inventory panel. Stage also starts it and waits out the start animation, and Board
 * overwrites the map's cells before starting. Tests then drag or tap, wait in game seconds or step
 * frames with Until, and read cells from BoardCommon, labels and panels, and counters from
 * BoardController. Indices run from 0 to 80 as column times 9 plus row, so 0 to 8 form column 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	/// <summary>
	/// Null where a cell has been cleared and not yet refilled.
	/// </summary>
	static BoardCell Cell(int i) { return BoardCommon.GetInstance().GetCell(i); }
	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	static bool Active(string name) { return GameObject.Find(name) != null; }
	static PanelType Panel() { return PanelManager.GetInstance().PanelCurrent; }

	// the lobby's stage click: the map loaded as the lobby loads it, then the Inventory
	static Player Inventory(string map)
	{
		Player p = Play.Lobby();
		// "E01-2" splits into the episode "E01" and the stage "2", the arguments LoadStageMap
		// takes.
		string[] name = map.Split('-');
		MapDataManager.GetInstance().LoadStageMap(map, name[0], name[1]);
		// Opened directly instead of through the lobby's stage buttons.
		PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
		return p;
	}

	static Player Stage(string map)
	{
		Player p = Inventory(map);
		p.Run("click InvenBtnStart");
		// Four seconds covers the start animation; one second after the start the board is still
		// empty.
		p.Run("wait 4");
		return p;
	}

	// stage E01-1 on a board of colours with no line and no move (Color1 + (2·row + column/2) mod 5), with planted cells (index, CellType) and bombs (index, CellBombType)
	static Player Board(int[] cells, int[] bombs = null, System.Action<MapDataManager> edit = null)
	{
		Player p = Inventory("E01-1");
		MapDataManager map = MapDataManager.GetInstance();
		for (int i = 0; i < 81; i++)
			map.m_MapCells[i] = (int)CellType.Color1 + (2 * (i % 9) + i / 18) % 5;
		// Pairs of index and value overwrite the generated cells; bombs are pairs the same way.
		for (int i = 0; i < cells.Length; i += 2)
			map.m_MapCells[cells[i]] = cells[i + 1];
		for (int i = 0; bombs != null && i < bombs.Length; i += 2)
			map.m_MapBombs[bombs[i]] = bombs[i + 1];
		// Runs last, so it can override both the generated and the planted values.
		if (edit != null)
			edit(map);
		// A mission score of one million stays far above what a few swaps earn.
		BoardCommon.GetInstance().m_MissionScore = 1000000;
		p.Run("click InvenBtnStart");
		p.Run("wait 4");
		return p;
	}

	// frames until the board shows what the test waits for (at most that many seconds)
	static void Until(System.Func<bool> done, float seconds)
	{
		// Steps one frame at a time until done is true or the limit passes. A timeout is not
		// reported here; the caller's assertion fails instead.
		for (float t = 0; t < seconds && !done(); t += Engine.FrameTime)
			Engine.Frame();
	}

	/// <summary>
	/// Indices whose cell carries a Hint(Clone) child, skipping empty places.
	/// </summary>
	static List<int> Hints() { return Enumerable.Range(0, 81).Where(i => Cell(i) != null && Cell(i).transform.FindChild("Hint(Clone)") != null).ToList(); }

	/// <summary>
	/// In the given order, with null for an empty place, so lists compare object for object.
	/// </summary>
	static List<BoardCell> Cells(params int[] indexes) { return indexes.Select(Cell).ToList(); }

	// ---- jobs

	[Fact]
	public void InventoryShowsTheStageMissionScoreAndItemCounts()
	{
		Inventory("E01-2");
		GameController.GetInstance().AddItem(ConstantObj.InventoryItem[2], 3);
		// Opened again so the panel's labels pick up the added count.
		PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
		Assert.Equal("2", Label("InvenEPNumber"));
		Assert.Equal("300", Label("InvenMissionScore"));
		Assert.True(GameObject.Find("InvenMissionType").transform.GetChild((int)MapPreferences.MissionType.Web).gameObject.activeSelf);
		Assert.Equal("3", Label("InvenItemButton2/NumberLabel"));
		// An item with no count shows an empty label, not 0.
		Assert.Equal("", Label("InvenItemButton3/NumberLabel"));
	}

	[Theory]
	[InlineData(5, PanelType.Game, 4)]
	[InlineData(0, PanelType.AskLivesPurchase, 0)]
	public void StartUsesALifeOrAsksToBuyOne(int lives, PanelType opened, int left)
	{
		Player p = Inventory("E01-1");
		// Five lives start the stage and leave four; zero lives opens the purchase panel and stays
		// at zero.
		PlayerData.GetInstance().Lifes = lives;
		p.Run("click InvenBtnStart");
		p.Run("wait 1");
		Assert.Equal(opened, Panel());
		Assert.Equal(left, PlayerData.GetInstance().Lifes);
		Assert.Equal(0, BoardCommon.GetInstance().GetCellCount());	// the game-start animation plays first
		if (lives == 5)
		{
			// The next life falls due between 29 and 30 minutes from now.
			Assert.InRange((System.DateTime.FromBinary(PlayerData.GetInstance().NextLifeUpTime) - System.DateTime.Now).TotalMinutes, 29, 30);
			p.Run("wait 2");
			Assert.Equal(81, BoardCommon.GetInstance().GetCellCount());
		}
	}

	[Fact]
	public void HowToPlayShowsAndHides()
	{
		Player p = Inventory("E01-4");
		Transform popup = GameObject.Find("InvenHowtoPlayPopup").transform;
		p.Run("click InvenHowtoBtn");
		Assert.True(popup.GetChild((int)MapPreferences.MissionType.Propolis).gameObject.activeSelf);
		p.Run("click InvenHowtoplayClose");
		Assert.False(popup.GetChild((int)MapPreferences.MissionType.Propolis).gameObject.activeSelf);
		Assert.False(Active("InvenHowtoplayClose"));
	}

	// three of a colour in a line on each hex axis: the column, / and \\
	[Theory]
	[InlineData(0, 1, 3, 3)]
	[InlineData(0, 10, 29, 4)]
	[InlineData(1, 10, 28, 4)]
	public void ASwapThatMakesALineOnAnyAxisClearsItScoresAndUsesATurn(int a, int b, int q, int dir)
	{
		// Value 6 is planted at a, b and q, and dragging q completes the line. The time label
		// shows turns left, 20 at the start and 19 after one turn.
		Player p = Board(new int[] { a, 6, b, 6, q, 6 });
		List<BoardCell> line = Cells(a, b, q);
		p.Run("drag " + q + " " + dir);
		p.Run("wait 3");
		Assert.All(line, c => Assert.True(c == null));
		Assert.NotEqual("0", Label("GameLabelScore"));
		Assert.Equal("19", Label("GameLabelTime"));
	}

	[Fact]
	public void ASwapThatMakesNoLineSwapsBackWithoutATurn()
	{
		Player p = Board(new int[] { 0, 6, 1, 6, 3, 6 });
		List<BoardCell> cells = Cells(30, 31);
		p.Run("drag 30 0");
		// Same objects at 30 and 31: the swap was undone.
		Assert.Equal(cells, Cells(30, 31));
		Assert.Equal("20", Label("GameLabelTime"));
		Assert.Equal("0", Label("GameLabelScore"));
	}

	[Fact]
	public void PauseContinuesOrEndsToTheLobby()
	{
		Player p = Stage("E01-1");
		p.Run("click GameBtnPause");
		Assert.Equal(PanelType.Pause, Panel());
		// Pausing stops game time by setting timeScale to 0; Play restores it to 1.
		Assert.Equal(0f, Time.timeScale);
		p.Run("click PauseBtnPlay");
		Assert.Equal(PanelType.Game, Panel());
		Assert.Equal(1f, Time.timeScale);
		p.Run("click GameBtnPause");
		p.Run("click PauseBtnEnd");
		Assert.Equal(PanelType.Lobby, Panel());
		// Ending from the pause menu removes every cell from the board.
		Assert.Equal(0, BoardCommon.GetInstance().GetCellCount());
	}

	[Fact]
	public void ClearingTheStageShowsSuccessAndOpensTheNextStage()
	{
		Player p = Play.Lobby();
		// The lobby's real stage 1 button, with the map's own board rather than a generated one.
		p.Run("click 1");
		p.Run("click InvenBtnStart");
		p.Run("wait 4");
		p.Run("drag 32 4");
		// Up to 600 game seconds for the stage to end, checked frame by frame.
		Until(() => Panel() == PanelType.Result, 600);
		Assert.Equal(PanelType.Result, Panel());
		Assert.True(Active("ResultSuccess"));
		// Clearing the stage leaves the lives at five.
		Assert.Equal(5, PlayerData.GetInstance().Lifes);
		Assert.Equal(BoardController.GetInstance().m_totalscore, MapDataManager.GetInstance().GetMap("E01-1").UserBestScore);
		p.Run("click Chest0/button");
		p.Run("wait 2");
		p.Run("click SuccessGetItemBtn");
		p.Run("wait 3");
		Assert.True(MapDataManager.GetInstance().GetMap("E01-1").Cleared);
		Assert.Equal(PanelType.Inventory, Panel());
		Assert.Equal("2", Label("InvenEPNumber"));
	}

	[Fact]
	public void OutOfTurnsOffersTurnsThenFailsAndRetryReloadsTheStage()
	{
		Player p = Board(new int[] { 0, 6, 1, 6, 3, 6 });
		// From 20 turns this leaves one, which the swap below uses.
		BoardController.GetInstance().AddTurn(-19);
		p.Run("drag 3 3");
		p.Run("wait 5");
		Assert.Equal(PanelType.TurnPurchase, Panel());
		p.Run("click TurnPurchaseButtonExit");
		p.Run("wait 5");
		Assert.Equal(PanelType.Result, Panel());
		Assert.True(Active("ResultFail"));
		p.Run("click RetyrBtn");
		Assert.Equal(PanelType.Inventory, Panel());
		// Retry reloads the map file: cell 0 holds 9 again instead of the planted 6.
		Assert.Equal(9, MapDataManager.GetInstance().m_MapCells[0]);
	}

	[Fact]
	public void TheTimeLimitRunsOutOnTheClock()
	{
		Player p = Stage("E01-6");
		int left = int.Parse(Label("GameLabelTime"));
		p.Run("wait 30");
		// The time label counts seconds down with the clock, with no move made.
		Assert.Equal(left - 30, int.Parse(Label("GameLabelTime")));
		p.Run("wait 30");
		// The limit runs out within the next 30 seconds, which offers more time and sets
		// TimeFailBuy.
		Assert.Equal(PanelType.TimePurchase, Panel());
		Assert.Equal(BoardCommon.GameResultType.TimeFailBuy, BoardCommon.GetInstance().m_PlayingState);
	}

	[Fact]
	public void CellsAboveFallIntoTheHolesAndNewOnesDropInFromTheTop()
	{
		Player p = Board(new int[] { 0, 6, 1, 6, 3, 6 });
		List<BoardCell> old = Cells(2, 4, 5, 6, 7, 8);
		p.Run("drag 3 3");
		// Three cells of column 0 are cleared, and the six cells above move down three places to
		// indices 0 to 5.
		Assert.Equal(new int[] { 0, 1, 2, 3, 4, 5 }, old.Select(c => c.GetBoardIndex()));
		Until(() => Cells(6, 7, 8).All(c => c != null), 5);
		// The emptied top places 6 to 8 get new colour cells that were not on the board before.
		Assert.All(Cells(6, 7, 8), c => Assert.True(c != null && BoardCell.IsColor(c.m_cellType) && !old.Contains(c)));
	}

	[Fact]
	public void AHoleUnderABlockFillsBySlidingInFromTheSide()
	{
		// Block at 11, so cell 10 cannot be refilled from above and a colour cell has to slide in
		// from beside it.
		Player p = Board(new int[] { 0, 6, 10, 6, 29, 6, 11, 0 }, null, map => map.m_MapTiles[11] = (int)TileType.Block);
		BoardCell old = Cell(10);
		p.Run("drag 29 4");
		Assert.True(Cell(10) != old && BoardCell.IsColor(Cell(10).m_cellType));
	}

	[Fact]
	public void RotersTurnAndMovingBlocksMoveAfterATurn()
	{
		Player p = Board(new int[] { 0, 6, 1, 6, 3, 6, 40, 0, 60, 0 }, null, map =>
		{
			map.m_MapTiles[40] = (int)TileType.RoterClockwise;
			map.m_MapTiles[60] = (int)TileType.MovingBlock1_0;
		});
		List<BoardCell> old = Cells(41, 50, 49, 39, 31, 32, 61);
		p.Run("drag 3 3");
		p.Run("wait 2");
		// Paired by position: the cells around the roter shift one place round, 41 to 50, 50 to
		// 49, 49 to 39, 39 to 31, 31 to 32 and 32 to 41. The cell at 61 goes to 60 as the moving
		// block moves onto 61.
		Assert.Equal(old, Cells(50, 49, 39, 31, 32, 41, 60));
		Assert.Equal(TileType.MovingBlock1_0, BoardCommon.GetInstance().GetTile(61).m_tileType);
	}

	// ---- rules

	[Theory]
	[InlineData(new int[] { 0, 7, 1, 7, 3, 7, 12, 7 }, "12 4", CellBombType.LINE_BOMB)]	// 4 in a column
	[InlineData(new int[] { 0, 6, 2, 6, 3, 6, 10, 6, 18, 6 }, "0 0", CellBombType.CIRCLE_BOMB)]	// a column and a \ line crossing
	[InlineData(new int[] { 0, 6, 10, 6, 28, 6, 29, 6, 38, 6 }, "28 5", CellBombType.DOT_BOMB)]	// 5 in a / line
	public void LongerAndCrossingLinesMakeBombs(int[] cells, string drag, CellBombType bomb)
	{
		Player p = Board(cells);
		p.Run("drag " + drag);
		// Checks the whole board, since the bomb may be left at any index of the matched line.
		Assert.Contains(Cells(Enumerable.Range(0, 81).ToArray()), c => c != null && c.m_bombType == bomb);
	}

	[Theory]
	[InlineData(new int[] { 0, 6, 1, 6, 3, 6 }, new int[] { 1, (int)CellBombType.LINE_V }, "3 3", new int[] { 2, 4, 5, 6, 7, 8 })]	// the whole column
	[InlineData(new int[] { 0, 6, 1, 6, 3, 6 }, new int[] { 1, (int)CellBombType.CIRCLE_BOMB }, "3 3", new int[] { 10, 11 })]	// the cells around
	[InlineData(new int[] { 0, 6, 1, 6, 3, 6, 40, (int)CellType.DotBomb }, null, "40 0", new int[] { 6, 41, 70, 76 })]	// every cell of the colour it is swapped with
	public void BombsFireAlongTheirLineAroundOrOnAColour(int[] cells, int[] bombs, string drag, int[] hit)
	{
		Player p = Board(cells, bombs);
		// Taken before the drag, because cleared places later read as null or hold new cells.
		List<BoardCell> hitCells = Cells(hit);
		p.Run("drag " + drag);
		p.Run("wait 5");
		Assert.All(hitCells, c => Assert.True(c == null));
	}

	[Fact]
	public void NewCellsComeInBelowStartPortalsOnly()
	{
		Player p = Stage("E02-3");
		List<BoardCell> above = Cells(6, 7, 8);
		p.Run("drag 22 4");
		Until(() => Cells(2, 3, 4).All(c => c != null && BoardCell.IsColor(c.m_cellType)), 5);
		Assert.All(Cells(2, 3, 4), c => Assert.True(BoardCell.IsColor(c.m_cellType)));
		// The same objects stay at 6, 7 and 8, so nothing entered that column from the top.
		Assert.Equal(above, Cells(6, 7, 8));
	}

	[Fact]
	public void CellsLeavingAnInPortalComeOutOfItsOutPortal()
	{
		Player p = Stage("E02-2");
		BoardCell cell = Cell(0);
		p.Run("drag 68 2");
		p.Run("wait 3");
		// The cell that started at index 0 ends in column 8.
		Assert.Equal(8, cell.GetBoardColumn());
	}

	[Theory]
	[InlineData("E01-1", "32 4")]
	[InlineData("E01-2", "40 4")]
	[InlineData("E01-3", "32 4")]
	[InlineData("E01-4", "32 4")]
	[InlineData("E01-5", "33 2")]
	[InlineData("E01-7", "14 2")]
	[InlineData("E02-1", "47 3")]
	public void EachMissionCountsDownToTheClear(string map, string drag)
	{
		Player p = Stage(map);
		List<int> counts = BoardController.GetInstance().m_MissionItemCounts;
		// Only E01-1 starts with every mission count at zero.
		Assert.Equal(map == "E01-1", counts.TrueForAll(n => n == 0));
		p.Run("drag " + drag);
		// Waits up to 60 seconds for the stage to leave Playing; it must end as a turn success
		// with all counts at zero.
		Until(() => BoardCommon.GetInstance().m_PlayingState != BoardCommon.GameResultType.Playing, 60);
		Assert.True(counts.TrueForAll(n => n == 0));
		Assert.Equal(BoardCommon.GameResultType.TurnSuccess, BoardCommon.GetInstance().m_PlayingState);
	}

	[Fact]
	public void WiltSpreadsWhenNoneIsCleared()
	{
		Player p = Stage("E01-7");
		p.Run("drag 78 3");
		p.Run("wait 3");
		// With no wilt cleared by the swap, the first mission count reads 4 afterwards.
		Assert.Equal(4, BoardController.GetInstance().m_MissionItemCounts[0]);
	}

	[Fact]
	public void AHintShowsAfterTwoIdleSeconds()
	{
		Player p = Board(new int[] { 0, 6, 1, 6, 3, 6 });
		p.Run("drag 30 0");
		// A drag resets the idle time, so no hint shows right after it.
		Assert.Empty(Hints());
		p.Run("wait 1");
		Assert.NotEmpty(Hints());
	}

	[Fact]
	public void ABoardWithNoMoveShuffles()
	{
		// No planted cells, so the generated board has no move and the game must shuffle before
		// any hint appears.
		Board(new int[0]);
		Until(() => Hints().Count > 0, 60);
		Assert.NotEmpty(Hints());
		Assert.Equal(BoardCommon.GameResultType.Playing, BoardCommon.GetInstance().m_PlayingState);
	}

	[Fact]
	public void TheThirdShuffleEndsTheStage()
	{
		// Only cells 0 and 1 remain, with different values, and all other places are blocks with
		// no cell. No shuffle can make a move, so shuffles repeat until the stage ends.
		Player p = Board(new int[] { 0, 6, 1, 7 }, null, map =>
		{
			for (int i = 2; i < 81; i++)
			{
				map.m_MapTiles[i] = (int)TileType.Block;
				map.m_MapCells[i] = (int)CellType.No;
			}
		});
		p.Run("wait 5");
		Assert.Equal(BoardCommon.GameResultType.TooManyShuffle, BoardCommon.GetInstance().m_PlayingState);
		Assert.Equal(PanelType.Result, Panel());
		Assert.True(Active("ResultFail"));
	}
}
