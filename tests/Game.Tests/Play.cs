using System;
using System.IO;
using Xunit;

// one engine, one game at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	// the player on a scene, with a PlayerPrefs folder of its own
	public static Player Start(string scene = "Load", int seed = 1)
	{
		// A fresh Guid folder per player, so prefs saved by one test never reach another.
		string data = Path.Combine(Path.GetTempPath(), "honeyday-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		return new Player(scene, seed, data);
	}

	// start -> lobby, past the daily bonus of the day's first visit
	public static Player Lobby(Player p = null)
	{
		p = p ?? Start();
		p.Run("click StartBtnStart");
		// The bonus panel only opens on the day's first visit, hence the check.
		if (PanelManager.GetInstance().PanelCurrent == PanelType.DailyBonus)
			p.Run("click DailyBonusBtnBack");
		return p;
	}
}
