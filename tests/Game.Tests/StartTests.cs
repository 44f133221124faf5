using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: the player stand-in loads the scene layouts and the game and the map editor start.
public class StartTests
{
	// as the README's game command: the loading label rises to 100%, show prints the Start panel, quit ends with 0
	[Fact]
	public void TheGameCommandLoadsToTheStartPanel()
	{
		string data = Path.Combine(Path.GetTempPath(), "honeyday-test-" + Guid.NewGuid().ToString("N"));
		// The real console is kept here and restored in finally, even if Main throws, so later
		// tests keep it.
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter screen = new StringWriter();
		// Scripted input: one show, then quit.
		Console.SetIn(new StringReader("show\nquit\n"));
		Console.SetOut(screen);
		int exit;
		try
		{
			exit = Program.Main(new string[] { "Load", "--data", data });
		}
		finally
		{
			Console.SetIn(input);
			Console.SetOut(output);
		}

		string text = screen.ToString();
		Assert.Equal(0, exit);
		// Starts at -1 so that a first reading of 0% still counts as rising.
		int percent = -1;
		foreach (string line in text.Split('\n'))
		{
			if (line.StartsWith("Loading ") && line.Trim().EndsWith("%"))
			{
				// "Loading " is 8 characters, so "Loading 40%" gives 40.
				int next = int.Parse(line.Trim().Substring(8).TrimEnd('%'));
				// Each reading must be higher than the one before.
				Assert.True(next > percent);
				percent = next;
			}
		}
		Assert.Equal(100, percent);
		Assert.Contains("> show\nPanel: Start\n", text);
		Assert.Contains("Button StartBtnStart\n", text);
		Assert.Equal(PanelType.Start, PanelManager.GetInstance().PanelCurrent);
	}

	[Fact]
	public void TheMapEditorStartsOnTheOverViewTab()
	{
		Player player = Play.Start("MapEditor");

		Assert.Contains("Toggle TabOverView: true\nToggle TabMapTile: false\nToggle TabStartCell: false\n", player.Run("show"));
		Transform panels = GameObject.Find("_MapTabPanels").transform;
		Assert.True(panels.Find("OverView").gameObject.activeSelf);
		Assert.False(panels.Find("MapTile").gameObject.activeSelf);
		Assert.False(panels.Find("StartCell").gameObject.activeSelf);
		Assert.True(ConstantObj.Instance.m_bEditMode);
	}
}
