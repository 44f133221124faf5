/*
 * Drives the map editor scene through a scripted Player and checks what each action leaves behind:
 * the map lists in MapDataManager, the board in BoardCommon, the state of UI controls, and the
 * files written. EditorDataFolder mirrors the data folder into a temporary copy and points
 * UNITY_DATA_PATH at it. The save test expects its file in that copy's Resources/Maps. Most tests
 * begin with NewMap and then send click, type and tap commands in the order a user would. Each
 * command is handled before the next, so the selected tab and palette entry decide what a later
 * tap changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// the map editor writes its maps under Application.dataPath: these tests run on a copy of src/Assets
public class EditorDataFolder : IDisposable
{
	/// <summary>
	/// Path of the copied Assets folder. It sits inside a temporary directory named with a new
	/// GUID, so each fixture gets its own folder. Dispose deletes the parent of this path.
	/// </summary>
	public readonly string m_Assets;

	public EditorDataFolder()
	{
		// The folder whose whole tree is mirrored into the copy.
		string source = Application.dataPath;
		m_Assets = Path.Combine(Path.GetTempPath(), "honeyday-editor-" + Guid.NewGuid().ToString("N"), "Assets");
		// Directories are created before any file is copied, and AllDirectories includes every
		// level, so each File.Copy below finds its target folder already present. Paths are mapped
		// by replacing the source prefix: source/Resources/Maps becomes m_Assets/Resources/Maps.
		foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(dir.Replace(source, m_Assets));
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			File.Copy(file, file.Replace(source, m_Assets));
		// The variable is set only after the copy is complete, so the copy is finished before
		// anything is pointed at it.
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", m_Assets);
	}

	public void Dispose()
	{
		// Clears the variable before the delete. The delete is recursive and targets the GUID
		// directory, so the copy and its parent both go.
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
		Directory.Delete(Path.GetDirectoryName(m_Assets), true);
	}
}

/// <summary>
/// As an IClassFixture, one EditorDataFolder is shared by every test in the class. Maps saved by
/// one test therefore stay in m_Maps for later ones, and the list test counts files rather than
/// assuming a fixed number.
/// </summary>
public class EditorTests : IClassFixture<EditorDataFolder>
{
	readonly string m_Maps;

	public EditorTests(EditorDataFolder data)
	{
		// Where saved maps are expected: <copy>/Resources/Maps.
		m_Maps = Path.Combine(data.m_Assets, "Resources", "Maps");
	}

	/// <summary>
	/// Looked up on each use, so it always refers to the instance of the scene started most
	/// recently.
	/// </summary>
	static MapDataManager Map { get { return MapDataManager.GetInstance(); } }

	/// <summary>
	/// MessageLabel is where Remake, save and test play report problems and results. An empty text
	/// after Remake is taken as success.
	/// </summary>
	static string Message()
	{
		return GameObject.Find("MessageLabel").GetComponent<UILabel>().text;
	}

	static string Input(string name)
	{
		return GameObject.Find(name).GetComponent<UIInput>().value;
	}

	// the editor with a blank map made from the OverView inputs
	static Player NewMap(string name)
	{
		// Only the file name is typed. Every other OverView input keeps the value the scene starts
		// with, and Remake builds the map from those inputs.
		Player player = Play.Start("MapEditor");
		player.Run("type MapFileName " + name);
		player.Run("click MapBtnRemake");
		return player;
	}

	[Fact]
	public void RemakeMakesABlankMap()
	{
		NewMap("blank");
		Assert.Equal("", Message());
		// 81 tiles is the 9x9 default board (the save test reads "Cols 9" and "Rows 9" in the file
		// header). Index 40 is its centre: row 4 times 9 plus column 4.
		Assert.Equal(81, Map.m_MapTiles.Count);
		Assert.All(Map.m_MapTiles, t => Assert.Equal((int)TileType.Normal, t));
		Assert.All(Map.m_MapCells, c => Assert.Equal((int)CellType.Random, c));
		Assert.All(Map.m_MapPortals, p => Assert.Equal((int)PortalType.None, p));
		Assert.Equal(TileType.Normal, BoardCommon.GetInstance().GetTile(40).m_tileType);
		Assert.True(GameObject.Find("MapBtnSave").GetComponent<UIButton>().isEnabled);
	}

	[Theory]
	[InlineData("MapFileName", "", "MapFileName is null")]
	[InlineData("MapInputColors", "five", "MapInputColors Error")]
	[InlineData("ColorClearInputColor2", "", "MapMissionColors Error")]
	public void RemakeReportsABadInputAndMakesNothing(string input, string value, string message)
	{
		Player player = Play.Start("MapEditor");
		player.Run("type MapFileName bad");
		// Switches the ColorClear mission on before the value is typed. With it on, the third
		// case's empty ColorClearInputColor2 is what Remake reports.
		player.Run("click ColorClear");
		player.Run("type " + input + " " + value);
		player.Run("click MapBtnRemake");
		Assert.Equal(message, Message());
		// A refused Remake builds nothing: the tile list stays empty and test play stays disabled.
		Assert.Empty(Map.m_MapTiles);
		Assert.False(GameObject.Find("TestBtnPlay").GetComponent<UIButton>().isEnabled);
	}

	[Theory]
	[InlineData("TabMapTile", 1)]
	[InlineData("TabStartCell", 2)]
	[InlineData("TabOverView", 0)]
	public void TabsSwitchThePanels(string tab, int shown)
	{
		Player player = NewMap("tabs");
		// StartCell is opened first, so the OverView case checks a switch back rather than the
		// scene's starting tab.
		player.Run("click TabStartCell");
		player.Run("click " + tab);
		Transform panels = GameObject.Find("_MapTabPanels").transform;
		// Exactly one of the three child panels is active, and it sits at the index the tab maps
		// to: OverView 0, MapTile 1, StartCell 2.
		for (int i = 0; i < 3; i++)
			Assert.Equal(i == shown, panels.GetChild(i).gameObject.activeSelf);
	}

	[Fact]
	public void PaletteTileAndPortalChangeTheClickedTile()
	{
		Player player = NewMap("tiles");
		player.Run("click TabMapTile");
		player.Run("click TileBlock");
		// Tile 10 is row 1, column 1. A Block tile also sets that cell to CellType.No. Tapping 20
		// with a portal selected changes only the portal list; its tile stays Normal.
		player.Run("tap 10");
		player.Run("click PortalStart");
		player.Run("tap 20");
		// Both the editor's lists and the built board are checked, since a tap must update both.
		Assert.Equal((int)TileType.Block, Map.m_MapTiles[10]);
		Assert.Equal((int)CellType.No, Map.m_MapCells[10]);
		Assert.Equal(TileType.Block, BoardCommon.GetInstance().GetTile(10).m_tileType);
		Assert.Equal((int)PortalType.Start, Map.m_MapPortals[20]);
		Assert.Equal((int)TileType.Normal, Map.m_MapTiles[20]);
	}

	// a bomb keeps the cell; a line bomb's cell is a LINE_BOMB with the chosen directions
	[Theory]
	[InlineData("CellColor3", CellType.Color3, CellBombType.NONE, CellBombType.NONE)]
	[InlineData("BombLINE_V", CellType.Random, CellBombType.LINE_V, CellBombType.LINE_BOMB)]
	[InlineData("BombCIRCLE_BOMB", CellType.Random, CellBombType.CIRCLE_BOMB, CellBombType.CIRCLE_BOMB)]
	public void PaletteCellOrBombChangesTheClickedCell(string palette, CellType cell, CellBombType bomb, CellBombType shown)
	{
		Player player = NewMap("cells");
		player.Run("click TabStartCell");
		player.Run("click " + palette);
		// Index 30 is row 3, column 3. For a line bomb, the stored bomb is the direction while the
		// board cell shows LINE_BOMB, so the two are checked separately.
		player.Run("tap 30");
		Assert.Equal((int)cell, Map.m_MapCells[30]);
		Assert.Equal((int)bomb, Map.m_MapBombs[30]);
		Assert.Equal(cell, BoardCommon.GetInstance().GetCell(30).m_cellType);
		Assert.Equal(shown, BoardCommon.GetInstance().GetCell(30).m_bombType);
	}

	[Fact]
	public void SavedMapLoadsBackEqualFromTheList()
	{
		Player player = Play.Start("MapEditor");
		player.Run("type MapFileName EditorSaved");
		// These inputs are set before Remake so that they are written into the saved file and can
		// be compared after loading.
		player.Run("type MapInputColors 5");
		player.Run("type Score0 1200");
		player.Run("type MapLimitType Time");
		player.Run("click ColorClear");
		player.Run("type ColorClearInputColor2 12");
		player.Run("click MapBtnRemake");
		foreach (string command in new string[] { "click TabMapTile", "click TileJail1", "tap 12", "click PortalIn1", "tap 4", "click PortalOut1", "tap 60", "click TabStartCell", "click CellColor2", "tap 40", "click TabOverView", "click MapBtnSave" })
			player.Run(command);
		string file = Path.Combine(m_Maps, "EditorSaved.txt");
		// The file header uses CRLF line ends.
		Assert.StartsWith("Cols 9\r\nRows 9\r\nColors 5\r\n", File.ReadAllText(file));
		// Copies are taken because the same MapDataManager lists are overwritten when the map is
		// loaded back.
		List<int> tiles = new List<int>(Map.m_MapTiles), portals = new List<int>(Map.m_MapPortals), cells = new List<int>(Map.m_MapCells);
		Assert.Equal((int)TileType.Jail1, tiles[12]);

		player = Play.Start("MapEditor");
		player.Run("click MapBtnLoad");
		List<string> entries = new List<string>();
		foreach (GameObject go in Engine.AllObjects())
		{
			if (go.name == "MapListItem(Clone)" && go.activeInHierarchy)
				entries.Add(go.GetComponent<UILabel>().text);
		}
		// The load list shows one entry per .txt file in Maps, including maps other tests in this
		// class have saved into the shared copy.
		Assert.Equal(Directory.GetFiles(m_Maps, "*.txt").Length, entries.Count);
		Assert.Contains("Maps/EditorSaved", entries);
		// The suffix picks one of several same-named clones. IndexOf is zero-based, so one is
		// added.
		player.Run("click MapListItem(Clone)#" + (entries.IndexOf("Maps/EditorSaved") + 1));
		Assert.Equal(tiles, Map.m_MapTiles);
		Assert.Equal(portals, Map.m_MapPortals);
		Assert.Equal(cells, Map.m_MapCells);
		Assert.Equal(CellType.Color2, BoardCommon.GetInstance().GetCell(40).m_cellType);
		Assert.Equal("EditorSaved", Input("MapFileName"));
		Assert.Equal("5", Input("MapInputColors"));
		Assert.Equal("1200", Input("Score0"));
		Assert.Equal("Time", GameObject.Find("MapLimitType").GetComponent<UIPopupList>().value);
		Assert.True(GameObject.Find("ColorClear").GetComponent<UIToggle>().value);
		Assert.Equal("12", Input("ColorClearInputColor2"));
		// The count typed into ColorClearInputColor2 (12) appears at index 1 of the board's
		// mission items.
		Assert.Equal(12, BoardCommon.GetInstance().m_MissionItems[1]);
		// Choosing an entry also closes the list panel.
		Assert.False(MapListPanel.GetInstance().gameObject.activeSelf);
	}

	// the save and test-play checks: nothing saved, no play, the reason in MessageLabel
	[Theory]
	[InlineData("PortalStart", "9 10", "Start 포탈")]
	[InlineData("PortalIn1", "30", "In Out포탈의 수가 맞지 않습니다 : 1 번")]
	[InlineData("TileMovingBlock2H_0", "60", "Head-Tail MovingBlock")]
	public void SaveAndPlayRefuseABadMap(string palette, string taps, string message)
	{
		// Each case places a layout the editor refuses: two Start portals, an In portal with no
		// matching Out, or a single part of a two-tile moving block.
		Player player = NewMap("EditorBad");
		player.Run("click TabMapTile");
		player.Run("click " + palette);
		// The taps are space-separated so that one case can tap several tiles.
		foreach (string index in taps.Split(' '))
			player.Run("tap " + index);
		player.Run("click TabOverView");
		player.Run("click MapBtnSave");
		Assert.Contains(message, Message());
		// A refused save writes no file.
		Assert.False(File.Exists(Path.Combine(m_Maps, "EditorBad.txt")));
		// Clears the message so that the next assert proves test play wrote the reason again,
		// rather than seeing the one left by the save.
		MapEditorPanel.GetInstance().SetMessage("");
		player.Run("click TestBtnPlay");
		Assert.Contains(message, Message());
		// None means test play never started.
		Assert.Equal(BoardCommon.GameResultType.None, BoardCommon.GetInstance().m_PlayingState);
	}

	[Fact]
	public void TestPlayEndsBackInTheEditorWithTheClearFigures()
	{
		Player player = Play.Start("MapEditor");
		player.Run("type MapFileName play");
		// Only two moves are allowed and no move is made, so Engine.Run lets the play end on its
		// own.
		player.Run("type MapInputLimit 2");
		player.Run("type Score0 100");
		player.Run("click MapBtnRemake");
		player.Run("click TestBtnPlay");
		Assert.Equal(BoardCommon.GameResultType.Playing, BoardCommon.GetInstance().m_PlayingState);
		Assert.True(GameObject.Find("TestBtnStop").GetComponent<UIButton>().isEnabled);
		Engine.Run(20);
		Assert.Equal(BoardCommon.GameResultType.None, BoardCommon.GetInstance().m_PlayingState);
		// The end report is written to MessageLabel, starting with the turn figure and the Clear
		// figures.
		Assert.StartsWith("TimeTurn[0]\r\nClear[", Message());
		// After play, cell 40 shows the editor's Random again rather than the colour it had during
		// play.
		Assert.Equal(CellType.Random, BoardCommon.GetInstance().GetCell(40).m_cellType);
		Assert.True(GameObject.Find("TestBtnPlay").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void TestStopReturnsToEditing()
	{
		Player player = NewMap("stop");
		// The score target is out of reach, so play cannot end by clearing before Stop is clicked.
		player.Run("type Score0 999999");
		player.Run("click TestBtnPlay");
		// During play the centre cell holds a real colour, drawn from the map's Random.
		Assert.True(BoardCell.IsColor(BoardCommon.GetInstance().GetCell(40).m_cellType));
		player.Run("click TestBtnStop");
		Assert.Equal(BoardCommon.GameResultType.None, BoardCommon.GetInstance().m_PlayingState);
		Assert.Equal(CellType.Random, BoardCommon.GetInstance().GetCell(40).m_cellType);
		Assert.True(GameObject.Find("MapBtnRemake").GetComponent<UIButton>().isEnabled);
	}

	[Theory]
	[InlineData("OptionBtnBgm", "OptionBtnBgmDisable", true)]
	[InlineData("OptionBtnSound", "OptionBtnSoundDisable", false)]
	public void SoundButtonsFlipTheSettings(string button, string disabled, bool bgm)
	{
		Player player = Play.Start("MapEditor");
		player.Run("click " + button);
		// The bgm flag picks which mute setting the case expects: music for the Bgm button,
		// effects for the Sound button.
		Assert.True(bgm ? PlayerData.GetInstance().m_bBgmMute : PlayerData.GetInstance().m_bEffectMute);
		// GameObject.Find returns only active objects, so null means the button hid itself in
		// favour of its Disable twin. Clicking the twin restores both the setting and the button.
		Assert.Null(GameObject.Find(button));
		player.Run("click " + disabled);
		Assert.False(bgm ? PlayerData.GetInstance().m_bBgmMute : PlayerData.GetInstance().m_bEffectMute);
		Assert.NotNull(GameObject.Find(button));
	}

	[Fact]
	public void ScreenShotWritesAPngIntoTheDataFolder()
	{
		Player player = NewMap("shot");
		player.Run("click MapBtnScreenShot");
		// The screenshot is named after the map ("shot") and written to persistentDataPath.
		// Exactly one such file is expected.
		string[] shots = Directory.GetFiles(Application.persistentDataPath, "shot*.png");
		Assert.Single(shots);
		Assert.True(new FileInfo(shots[0]).Length > 0);
	}

	[Fact]
	public void FolderButtonOpensTheMapFolder()
	{
		Player player = Play.Start("MapEditor");
		string printed = player.Run("click MapBtnFolder");
		Assert.Contains("OpenURL file://" + m_Maps + "/", printed);
		Assert.DoesNotContain("[Error]", printed);
	}

	[Fact]
	public void CloseQuits()
	{
		Player player = Play.Start("MapEditor");
		player.Run("click MapBtnClose");
		// Close only raises the engine's quit request.
		Assert.True(Engine.QuitRequested);
	}
}
