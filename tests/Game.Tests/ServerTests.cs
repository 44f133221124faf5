using System;
using UnityEngine;
using Xunit;

// The game server and billing stand-ins (issue 4), reached through the game's own HttpSocket, GameController and DeviceManager.
public class ServerTests
{
	// a server on a free loopback port; the game finds it through GAME_SERVER_URL, read when HttpSocket is created
	static void WithServer(string version, Action play)
	{
		GameServer server = new GameServer(0, version);
		server.Start();
		try
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + server.Port);
			play();
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		}
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheGameLogsInSavesItsPlayDataAndReadsItsItemsBack()
	{
		WithServer("1.0.0", () =>
		{
			Player player = Play.Start();
			player.Run("click StartBtnStart");
			player.Run("click DailyBonusBtnBack");
			player.Run("click E01/1");
			string log = player.Run("click InvenBtnStart") + player.Run("wait 1");

			Assert.Contains("LOGIN2 Ok!", log);
			Assert.True(HttpSocket.GetInstance().Loggined);
			string key = HttpSocket.GetInstance().GetPlayerKey();
			Assert.Contains("a='" + key + "'", log);
			Assert.Contains("SAVE_DATA2 Ok!", log);
			Assert.Contains("episode='1' stage='1'", log);
			GameController.GetInstance().SaveRewordCounts("2", "3");
			Engine.Run(0.5f);

			// the next session on this device logs in as the same player and reads the items back
			new Player("Load", 1, Application.persistentDataPath);
			Assert.Equal(0, HttpSocket.GetInstance().m_Items[2]);
			GameController.GetInstance().CallLoginPacket();
			Engine.Run(0.5f);
			GameController.GetInstance().GetItems();
			Engine.Run(0.5f);

			Assert.Equal(key, HttpSocket.GetInstance().GetPlayerKey());
			Assert.Equal(3, HttpSocket.GetInstance().m_Items[2]);
		});
	}

	[Theory]
	[InlineData("1.0.1", PanelType.Update)]
	[InlineData("1.0.0", PanelType.Start)]
	public void ANewerServerVersionShowsTheUpdatePanelAtStart(string version, PanelType panel)
	{
		WithServer(version, () =>
		{
			Play.Start();

			Assert.Equal(version, HttpSocket.GetInstance().GetVersionString());
			Assert.Equal(panel, PanelManager.GetInstance().PanelCurrent);
		});
	}

	// the billing stand-in answers unpaid; only when a test makes it pay does PlayerData.PurchaseOk add the pack's gold
	[Theory]
	[InlineData("50", 55)]
	[InlineData("1000", 1500)]
	public void BuyingGoldAddsItOnlyWhenTheStorePays(string pack, int gold)
	{
		Player player = Play.Start();
		player.Run("click StartBtnStart");
		player.Run("click DailyBonusBtnBack");
		player.Run("click LobbyBtnGoldPlus");
		player.Run("click " + pack + "/PurchaseOneButton");
		Assert.Equal(1000, PlayerData.GetInstance().PlayerGold);

		BillingStore.GetInstance().m_bPayForTest = true;
		try
		{
			player.Run("click LobbyBtnGoldPlus");
			player.Run("click " + pack + "/PurchaseOneButton");
		}
		finally
		{
			BillingStore.GetInstance().m_bPayForTest = false;
		}

		Assert.Equal(1000 + gold, PlayerData.GetInstance().PlayerGold);
		Assert.Equal((1000 + gold).ToString(), Label("LobbyGoldLabel"));
	}
}
