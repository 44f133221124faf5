/*
 * Checks that loading map E02-3 in the MapEditor scene and building the board gives each of the 81
 * positions the tile and cell type that the map's text file lists under Tiles and Cells.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BoardBuildTests
{
	[Fact]
	public void StageMapBuildsTheTilesAndCellsItsFileGives()
	{
		Play.Start("MapEditor");
		MapDataManager.GetInstance().LoadStageMap("E02-3");
		BoardController.GetInstance().CreateTileFromTiletypes();

		List<string> tiles = new List<string>(), cells = new List<string>();
		List<string> section = null;
		foreach (string line in File.ReadAllLines(Application.dataPath + "/Resources/Maps/E02-3.txt"))
		{
			string[] words = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			// A line whose first word starts with a letter opens a section; numbers after Tiles or
			// Cells are gathered in order, and numbers under any other heading are dropped.
			if (char.IsLetter(words[0][0]))
				section = words[0] == "Tiles" ? tiles : words[0] == "Cells" ? cells : null;
			else if (section != null)
				section.AddRange(words);
		}
		Assert.Equal(81, tiles.Count);
		for (int i = 0; i < 81; i++)
		{
			Assert.Equal(int.Parse(tiles[i]), (int)BoardCommon.GetInstance().GetTile(i).m_tileType);
			Assert.Equal(int.Parse(cells[i]), (int)BoardCommon.GetInstance().GetCell(i).m_cellType);
		}
	}
}
