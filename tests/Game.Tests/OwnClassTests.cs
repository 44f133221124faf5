using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The project's own classes, each through the game code that uses it.
public class OwnClassTests
{
	// the map editor with a map from its list (MapBtnLoad, then the list entry), then the given commands
	static Player Editor(string map, params string[] commands)
	{
		Player player = Play.Start("MapEditor");
		player.Run("click MapBtnLoad");
		// The "#n" suffix counts list entries from 1 and IndexOf counts from 0, hence the +1. A
		// map missing from m_MapFileList gives -1 here, and so "#0".
		player.Run("click MapListItem(Clone)#" + (MapDataManager.m_MapFileList.IndexOf("Maps/" + map) + 1));
		foreach (string command in commands)
			player.Run(command);
		return player;
	}

	static BoardTile Tile(int index)
	{
		return BoardCommon.GetInstance().GetTile(index);
	}

	static BoardCell Cell(int index)
	{
		return BoardCommon.GetInstance().GetCell(index);
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	// BoardTile.IsDraggable: tile 49 set from the palette with a Color1 cell; cells 39, 40 and 58 Color3, so that 40 dragged onto 49 (or 49 onto 40) would line up 39-49-58
	[Theory]
	[InlineData("TileJail1", "drag 40 2", false)]
	[InlineData("TilePropolis1", "drag 40 2", true)]
	[InlineData("TileNormal", "drag 49 5", true)]
	public void ADragSwapsCellsOnlyOnDraggableTiles(string tile, string drag, bool swaps)
	{
		Player player = Editor("E01-5", "click TabMapTile", "click " + tile, "tap 49", "click TabStartCell", "click CellColor1", "tap 49", "click CellColor3", "tap 39", "tap 40", "tap 58", "click TestBtnPlay");
		// Read after TestBtnPlay, so this is the tile the play board shows. The no-swap case
		// compares against it after the drag.
		TileType placed = Tile(49).m_tileType;

		player.Run(drag);

		// A non-zero score is the sign that the drag made a line, so the swap happened.
		Assert.Equal(swaps, Label("GameLabelScore") != "0");
		if (!swaps)
		{
			Assert.Equal(placed, Tile(49).m_tileType);
			// Cell 40 still holding its planted Color3 shows the two cells were never exchanged.
			Assert.Equal(CellType.Color3, Cell(40).m_cellType);
		}
	}

	// BoardTile.IsBombEffectable: the hammer breaks what it reaches and waits on what it does not
	[Theory]
	[InlineData("TileJail1", true)]
	[InlineData("TileWeb1", true)]
	[InlineData("TileBlock", false)]
	[InlineData("TileEmpty", false)]
	public void TheHammerBreaksOnlyTilesABombReaches(string tile, bool reached)
	{
		Player player = Editor("E01-1", "click TabMapTile", "click " + tile, "tap 40", "click TestBtnPlay", "click GameItemHammer");
		// Read before the hammer lands, so an unreached tile can be checked as unchanged.
		TileType placed = Tile(40).m_tileType;

		player.Run("tap 40");

		// A broken tile turns into Normal.
		Assert.Equal(reached ? TileType.Normal : placed, Tile(40).m_tileType);
		Assert.Equal(reached, Label("GameLabelScore") != "0");
	}

	// BoardTile.NotDropDown: the hammer empties 40; the cell above tile 41 falls through it or stays put
	[Theory]
	[InlineData("TileBlock", false)]
	[InlineData("TileEmpty", true)]
	[InlineData("TilePropolis1", true)]
	public void CellsFallThroughATileOnlyWhenItLetsThemDrop(string tile, bool falls)
	{
		Player player = Editor("E01-1", "click TabMapTile", "click " + tile, "tap 41", "click TestBtnPlay", "click GameItemHammer");
		// Holds the cell object itself. The != below compares identity, so a different object at
		// 42 means the old one fell.
		BoardCell above = Cell(42);

		player.Run("tap 40");
		// Gives the fall two seconds to finish before 42 is inspected.
		Engine.Run(2f);

		Assert.Equal(falls, Cell(42) != above);
		// Cell 40 is filled again in every case, whether or not 42 fell through 41.
		Assert.NotNull(Cell(40));
	}

	// EncryptedPlayerPrefs: the day-1 bonus saves 1000 gold; a stored value altered outside the game reads as PlayerData's default (0)
	[Theory]
	[InlineData(null, 1000)]
	[InlineData("one character changed", 0)]
	[InlineData("DailyStampOn's value", 0)]
	[InlineData("5000", 0)]
	public void AnAlteredSavedValueReadsAsTheDefault(string alteration, int gold)
	{
		Player player = Play.Start();
		player.Run("click StartBtnStart");
		Assert.Equal(1000, PlayerData.GetInstance().PlayerGold);
		// The "one character changed" case needs at least five characters here. The fifth is
		// swapped between 'A' and 'B', so it always differs from before.
		string stored = PlayerPrefs.GetString("Gold");
		if (alteration == "one character changed")
			PlayerPrefs.SetString("Gold", stored.Substring(0, 4) + (stored[4] == 'A' ? "B" : "A") + stored.Substring(5));
		else if (alteration == "DailyStampOn's value")
			PlayerPrefs.SetString("Gold", PlayerPrefs.GetString("DailyStampOn"));
		else if (alteration != null)
			PlayerPrefs.SetString("Gold", alteration);

		// A fresh player on the same data folder loads the saved prefs again, as a restart would.
		new Player("Load", 1, Application.persistentDataPath);

		Assert.Equal(gold, PlayerData.GetInstance().PlayerGold);
		// DailyStampOn stays 1 in every case, so only the altered key falls back to its default.
		Assert.Equal(1, PlayerData.GetInstance().DailyStampOn);
	}

	// ClickEventButton: the list entry's data (its index) reaches MapListPanel, which loads that map
	[Fact]
	public void AClickOnAMapListEntryLoadsThatMap()
	{
		Player player = Play.Start("MapEditor");
		player.Run("click MapBtnLoad");
		Assert.True(MapListPanel.GetInstance().gameObject.activeSelf);
		// ElementAt(9) is the tenth entry, the one "#10" clicks below.
		Assert.Equal("Maps/E02-3", Engine.AllObjects().Where(o => o.name == "MapListItem(Clone)").ElementAt(9).GetComponentInChildren<UILabel>().text);

		player.Run("click MapListItem(Clone)#10");

		Assert.Equal("E02-3", MapDataManager.GetInstance().m_strMapFile);
		Assert.False(MapListPanel.GetInstance().gameObject.activeSelf);
		Assert.Equal(TileType.Jail1, Tile(2).m_tileType);
		Assert.True(GameObject.Find("MapMissionJail").GetComponent<UIToggle>().value);
	}

	// AnimationEvent: the stage starts only when the sting-use animation has ended
	[Fact]
	public void TheStageStartsWhenTheStingUseAnimationEnds()
	{
		Player player = Play.Lobby();
		player.Run("click E01/1");
		// Lengthened to 3 s so the stage is still on Inventory 1.5 s after the click.
		Engine.AllObjects().First(o => o.name == "StingUseAni").GetComponent<Animation>().length = 3f;

		player.Run("click InvenBtnStart");
		Engine.Run(1.5f);
		Assert.Equal(PanelType.Inventory, PanelManager.GetInstance().PanelCurrent);
		Assert.NotNull(GameObject.Find("StingUseEffect"));

		Engine.Run(1f);
		Assert.Equal(PanelType.Game, PanelManager.GetInstance().PanelCurrent);
		Assert.Null(GameObject.Find("StingUseEffect"));
	}

	// AnimationEvent DestroyThis: the score popups of a broken jail go away when their animation ends
	[Fact]
	public void ScorePopupsRemoveThemselvesWhenTheirAnimationEnds()
	{
		Player player = Editor("E02-3", "click TestBtnPlay", "click GameItemHammer");
		player.Run("tap 3");
		// Collected right after the tap, before any popup has had time to remove itself.
		GameObject[] popups = Engine.AllObjects().Where(o => o.name == "CellScore(Clone)").ToArray();
		Assert.NotEmpty(popups);

		Engine.Run(1f);

		// Unity's == reports a destroyed object as null. A plain null check on the reference would
		// not.
		Assert.All(popups, popup => Assert.True(popup == null));
	}

	// BoardTile.UnInfectable: E01-7's last wilt (30) with blocks on five of its neighbours and floor on the sixth (39); a turn that clears no wilt spreads it onto the floor only
	[Fact]
	public void WiltSpreadsOntoFloorButNotOntoTilesItCannotInfect()
	{
		// Blocks go on five of 30's neighbours; 39 is left as floor.
		Player player = Editor("E01-7", "click TabMapTile", "click TileBlock", "tap 20", "tap 21", "tap 29", "tap 31", "tap 38", "click TestBtnPlay");

		// This move clears no wilt, so the turn ends with a spread.
		player.Run("drag 78 3");
		player.Run("wait 3");

		Assert.All(new[] { 20, 21, 29, 31, 38 }, i => Assert.Equal(TileType.Block, Tile(i).m_tileType));
		Assert.Equal(TileType.Wilt, Tile(39).m_tileType);
	}

	// BoardTile.TransitionBounding / TransitionRotateAmount: after a turn a clockwise roter at 40 stands turned by -60 degrees (300) and the tile moved onto 41 (from 32) rests at 41's place
	[Fact]
	public void ARoterTurnsAndTheTilesItMovesRestInTheirNewPlaces()
	{
		Player player = Editor("E01-1", "click TabMapTile", "click TileRoterClockwise", "tap 40", "click TestBtnPlay");
		BoardTile top = Tile(41);

		player.Run("drag 19 5");
		player.Run("wait 2");

		// The turn moves a different tile object onto 41.
		Assert.NotEqual(top, Tile(41));
		Assert.Equal(0f, Tile(41).transform.localPosition.x, 2);
		// 58.96 is the local y of position 41, where the tile must rest once the move has ended.
		Assert.Equal(58.96f, Tile(41).transform.localPosition.y, 2);
		// eulerAngles returns 0..360, so a turn of -60 degrees reads as 300.
		Assert.Equal(300f, Tile(40).transform.rotation.eulerAngles.z, 2);
	}
}
