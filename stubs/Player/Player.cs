// Stand-in for the Unity player (Unity is not here): loads a scene layout, runs frames on the virtual clock and turns typed commands into clicks, touches and keys; show prints the screen.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class Player
{
	const float m_fCellDistance = 48.96f;	// between neighbouring tile centres (BoardCommon.GetPosition)
	const int m_iDragSteps = 4;				// frames the finger takes to move one cell

	public Player(string scene, int seed = 1, string dataDir = null)
	{
		if (dataDir != null)
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataDir);
		Engine.Reset();
		UnityEngine.Random.seed = seed;
		UICamera.hoveredObject = null;
		Engine.LoadScene(scene);
		// the loading screen's label, each time it changes
		string loading = null;
		for (int i = 0; i < 90 && !Engine.QuitRequested; i++)
		{
			GameObject label = GameObject.Find("StartLoadLabel");
			if (label != null && label.GetComponent<UILabel>().text != loading)
				Console.WriteLine("Loading " + (loading = label.GetComponent<UILabel>().text));
			Engine.Frame();
		}
		// the loader scene hands over to the main scene; wait until its panels have started
		for (int i = 0; scene == "Load" && UnityEngine.Object.FindObjectOfType(typeof(PanelManager)) == null && i < 300 && !Engine.QuitRequested; i++)
			Engine.Frame();
	}

	public string Run(string command)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			if (Execute(command.Trim()))
				Engine.Run(1f);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// runs one command; true when it was an input that the game should now get 1 s to answer
	bool Execute(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string verb = words.Length > 0 ? words[0] : "";
		string rest = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
		int index, dir;
		float seconds;
		switch (verb)
		{
		case "click":
			return Click(rest.Trim());
		case "drag":
			if (words.Length == 3 && int.TryParse(words[1], out index) && int.TryParse(words[2], out dir) && dir >= 0 && dir < (int)BoardNeighborNames.BNN_MAX)
				return Drag(index, dir);
			break;
		case "tap":
			if (words.Length == 2 && int.TryParse(words[1], out index))
				return Tap(index);
			break;
		case "type":
			if (words.Length >= 2)
			{
				int start = line.IndexOf(words[1], verb.Length) + words[1].Length;
				return TypeText(words[1], start < line.Length ? line.Substring(start + 1) : "");
			}
			break;
		case "key":
			KeyCode key;
			if (words.Length == 2 && Enum.TryParse<KeyCode>(words[1], true, out key))
			{
				Input.PressKey(key);
				return true;
			}
			break;
		case "wait":
			if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			{
				Engine.Run(seconds);
				return false;
			}
			break;
		case "show":
			Show();
			return false;
		case "quit":
			return false;
		}
		Console.WriteLine("Error: cannot run '" + line + "' (commands: click NAME, drag INDEX DIR(0-5), tap INDEX, type NAME TEXT, key escape, wait SECONDS, show, quit)");
		return false;
	}

	// NAME is an object name or "A/B" path as GameObject.Find takes it; "NAME#N" = the N-th active object of that name or path
	GameObject FindActive(string name)
	{
		int n = 0, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
			name = name.Substring(0, hash);
		string[] path = name.Split('/');
		GameObject found = n == 0 ? GameObject.Find(name) : null;
		bool exists = false;
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!PathMatches(go.transform, path))
				continue;
			exists = true;
			if (n > 0 && go.activeInHierarchy && --n == 0)
				found = go;
		}
		if (found == null)
			Console.WriteLine(exists ? "Error: " + name + " is not active" : "Error: no object " + name);
		return found;
	}

	static bool PathMatches(Transform t, string[] path)
	{
		for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || t.name != path[i])
				return false;
		}
		return true;
	}

	// an NGUI click on the widget
	bool Click(string name)
	{
		GameObject go = FindActive(name);
		if (go == null)
			return false;
		go.SendMessage("OnClick");
		return true;
	}

	bool TypeText(string name, string text)
	{
		GameObject go = FindActive(name);
		if (go == null)
			return false;
		UIInput input = go.GetComponent<UIInput>();
		UIPopupList popup = go.GetComponent<UIPopupList>();
		if (input != null)
			input.value = text;
		else if (popup != null)
			popup.value = text;
		else
		{
			Console.WriteLine("Error: " + name + " has no UIInput");
			return false;
		}
		return true;
	}

	BoardCommon Board(int index)
	{
		BoardCommon board = (BoardCommon)UnityEngine.Object.FindObjectOfType(typeof(BoardCommon));
		if (board == null || index < 0 || index >= board.GetTileCount())
		{
			Console.WriteLine("Error: no board cell " + index);
			return null;
		}
		return board;
	}

	// the widget a finger on that board index touches: the cell, or the tile where no cell is shown
	GameObject HitObject(BoardCommon board, int index)
	{
		BoardCell cell = index < board.GetCellCount() ? board.GetCell(index) : null;
		if (cell != null && NGUITools.GetActive(cell.gameObject))
			return cell.gameObject;
		BoardTile tile = board.GetTile(index);
		if (tile != null && NGUITools.GetActive(tile.gameObject))
			return tile.gameObject;
		return null;
	}

	Vector3 ScreenPoint(BoardCommon board, int index)
	{
		Vector3 pos = board.GetPosition(index);
		return new Vector3(Screen.width / 2f + pos.x, Screen.height / 2f + pos.y, 0f);
	}

	void Frame(GameObject hovered, bool down, bool up, Vector3 pos)
	{
		UICamera.hoveredObject = hovered;
		Input.SetMouse(down, up, pos);
		Engine.Frame();
	}

	// the widget under the finger at that board cell, or null (said) when there is none
	GameObject Touched(int index, out BoardCommon board)
	{
		board = Board(index);
		GameObject touched = board == null ? null : HitObject(board, index);
		if (board != null && touched == null)
			Console.WriteLine("Error: nothing to touch at board cell " + index);
		return touched;
	}

	// press on the cell, move the finger one cell toward neighbour DIR (BoardNeighborNames: 0 top, then clockwise) over a few frames, release
	bool Drag(int index, int dir)
	{
		BoardCommon board;
		GameObject touched = Touched(index, out board);
		if (touched == null)
			return false;
		int next = board.GetNeighbourIndex(index, (BoardNeighborNames)dir);
		GameObject over = next >= 0 ? HitObject(board, next) : null;
		double angle = dir * Math.PI / 3.0;
		Vector3 step = (m_fCellDistance / m_iDragSteps) * new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0f);
		Vector3 pos = ScreenPoint(board, index);
		Frame(touched, true, false, pos);
		for (int i = 1; i <= m_iDragSteps; i++)
		{
			pos = pos + step;
			Frame(2 * i > m_iDragSteps && over != null ? over : touched, false, false, pos);
		}
		Frame(over != null ? over : touched, false, true, pos);
		UICamera.hoveredObject = null;
		return true;
	}

	// press and release on the cell without moving: PlayerInput gets the touch, and NGUI sends OnClick to the touched widget
	bool Tap(int index)
	{
		BoardCommon board;
		GameObject touched = Touched(index, out board);
		if (touched == null)
			return false;
		Vector3 pos = ScreenPoint(board, index);
		Frame(touched, true, false, pos);
		Frame(touched, false, true, pos);
		if (NGUITools.GetActive(touched))
			touched.SendMessage("OnClick");
		UICamera.hoveredObject = null;
		return true;
	}

	void Show()
	{
		PanelManager panels = (PanelManager)UnityEngine.Object.FindObjectOfType(typeof(PanelManager));
		if (panels != null)
			Console.WriteLine("Panel: " + panels.PanelCurrent);
		StringBuilder toggles = new StringBuilder(), buttons = new StringBuilder();
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!NGUITools.GetActive(go))
				continue;
			UILabel label = go.GetComponent<UILabel>();
			UIToggle toggle = go.GetComponent<UIToggle>();
			UIButton button = go.GetComponent<UIButton>();
			if (label != null)
				Console.WriteLine("Label " + go.name + ": " + (label.text ?? "").Replace("\r", "").Replace("\n", "\\n"));
			if (toggle != null)
				toggles.AppendLine("Toggle " + go.name + ": " + (toggle.value ? "true" : "false"));
			if (button != null && button.isEnabled && go.GetComponent<TileCellBase>() == null)	// board tiles and cells: see the board
				buttons.AppendLine("Button " + go.name);
		}
		Console.Write(toggles.ToString());
		Console.Write(buttons.ToString());
		if (UnityEngine.Object.FindObjectOfType(typeof(GamePanel)) != null)
			ShowBoard();
	}

	void ShowBoard()
	{
		BoardCommon board = (BoardCommon)UnityEngine.Object.FindObjectOfType(typeof(BoardCommon));
		Console.WriteLine("Board: tile/cell/bomb = TileType/CellType/CellBombType numbers, - = none; index = column*9 + row; columns 0-8 left to right, row 8 first");
		for (int row = BoardCommon.m_rows - 1; row >= 0; row--)
		{
			StringBuilder line = new StringBuilder(row + ":");
			for (int col = 0; col < BoardCommon.m_cols; col++)
			{
				int index = col * BoardCommon.m_cols + row;
				BoardTile tile = board != null && index < board.GetTileCount() ? board.GetTile(index) : null;
				BoardCell cell = board != null && index < board.GetCellCount() ? board.GetCell(index) : null;
				string entry = (tile != null ? ((int)tile.m_tileType).ToString() : "-")
					+ "/" + (cell != null ? ((int)cell.m_cellType).ToString() + "/" + ((int)cell.m_bombType).ToString() : "-/-");
				line.Append(" " + entry.PadRight(8));
			}
			Console.WriteLine(line.ToString().TrimEnd());
		}
	}
}
