/*
 * Exercises in-game items, gold purchases and lives. Stage opens a stage the way the inventory
 * does, after granting items, and StageEnd plays one until the buy-more offer appears. The tests
 * then click panel buttons and check counts in PlayerData, in the saved preferences read by Saved,
 * and on the board. Every test begins from Play.Lobby, and expected gold is written as 1000 minus
 * a ConstantObj price. Items are addressed by number as the tests use them: 1 to 3 bombs, 4
 * butterfly, 5 switch, 6 hammer, 7 extra moves, 8 extra time, and row 0 of the price tables for
 * stings.
 */
using System;
using UnityEngine;
using Xunit;

// items, gold and lives: played through the lobby, the game panel and the purchase panels
public class ItemTests
{
	// a stage opened as the lobby opens it (stages after E01-1 are locked), with items given beforehand
	static Player Stage(string map, int item = 0, int count = 0)
	{
		Player p = Play.Lobby();
		if (count > 0)
			GameController.GetInstance().AddItem(item, count);
		string[] name = map.Split('-');
		// The stage is loaded directly, without lobby clicks, so that a locked stage can be opened
		// too. The wait lets the board settle before the first command.
		MapDataManager.GetInstance().LoadStageMap(map, name[0], name[1]);
		PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
		p.Run("click InvenBtnStart");
		p.Run("wait 4");
		return p;
	}

	// the offer of 10 seconds (E01-6, 60 s) or 5 turns (E01-2, webs left after the last turn)
	static Player StageEnd(bool time, int items = 0)
	{
		Player p = Stage(time ? "E01-6" : "E01-2", time ? 8 : 7, items);
		if (time)
			p.Run("wait 55");
		else
		{
			// Takes 19 turns off, so the one drag below can use up the remaining turns.
			BoardController.GetInstance().AddTurn(-19);
			p.Run("drag 14 5");
		}
		PanelType offer = time ? PanelType.TimePurchase : PanelType.TurnPurchase;
		// After the 55-second wait or the drag, it waits at most 20 more single steps for the
		// offer.
		for (int i = 0; i < 20 && Panel != offer; i++)
			p.Run("wait 1");
		Assert.Equal(offer, Panel);
		return p;
	}

	static int Items(int item) { return PlayerData.GetInstance().PlayerItems[item]; }
	/// <summary>
	/// Reads the stored count at key Item0 plus the item number, 0 if never stored. This checks
	/// that a use or purchase reached storage, not just memory.
	/// </summary>
	static int Saved(int item) { return EncryptedPlayerPrefs.GetInt(MapPreferences.MapPreferencesString[(int)MapPreferences.MapPreferencesEnum.Item0 + item], 0); }
	static int Gold { get { return PlayerData.GetInstance().PlayerGold; } }
	static PanelType Panel { get { return PanelManager.GetInstance().PanelCurrent; } }
	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	static bool Active(string name) { return GameObject.Find(name) != null; }
	static BoardCell Cell(int index) { return BoardCommon.GetInstance().GetCell(index); }

	[Theory]
	[InlineData(1, "GameItemCircleBomb", "Color2/CIRCLE_BOMB")]
	[InlineData(2, "GameItemLineBomb", "Color2/LINE_BOMB")]
	[InlineData(3, "GameItemColorBomb", "DotBomb/DOT_BOMB")]
	public void BombItemTurnsTheTappedColourCellIntoThatBomb(int item, string button, string bomb)
	{
		Player p = Stage("E01-1", item, 2);
		int before = Items(item);
		p.Run("click " + button);
		p.Run("tap 40");
		// Compared as "celltype/bombtype"; the colour bomb turns the cell into DotBomb/DOT_BOMB.
		Assert.Equal(bomb, Cell(40).m_cellType + "/" + Cell(40).m_bombType);
		Assert.Equal(before - 1, Items(item));
		Assert.Equal(before - 1, Saved(item));
	}

	[Fact]
	public void ButterflyDestroysCellsByItself()
	{
		Player p = Stage("E01-1", 4, 1);
		// The butterfly needs no tap; a non-zero score after the wait shows it destroyed cells.
		p.Run("click GameItemButterfly");
		p.Run("wait 2");
		Assert.NotEqual("0", Label("GameLabelScore"));
		Assert.Equal(0, Saved(4));
	}

	[Fact]
	public void SwitchSwapsTheTwoTappedCells()
	{
		Player p = Stage("E01-1", 5, 1);
		BoardCell first = Cell(0), second = Cell(80);
		p.Run("click GameItemSwitch");
		p.Run("tap 0");
		p.Run("tap 80");
		// Cells 0 and 80 are opposite corners of the 9x9 board. Same checks that the two cell
		// objects themselves traded places.
		Assert.Same(first, Cell(80));
		Assert.Same(second, Cell(0));
		Assert.Equal(0, Saved(5));
	}

	[Fact]
	public void HammerBreaksTheTappedCell()
	{
		Player p = Stage("E01-1", 6, 1);
		BoardCell cell = Cell(40);
		p.Run("click GameItemHammer");
		p.Run("tap 40");
		p.Run("wait 1");
		// Unity's == reports a destroyed object as null, so this checks that the cell was
		// destroyed.
		Assert.True(cell == null);
		Assert.Equal(0, Saved(6));
	}

	[Fact]
	public void MoveAddsFiveTurnsAfterOk()
	{
		Player p = Stage("E01-1", 7, 1);
		p.Run("click GameItemMoveTime");
		// The click alone adds nothing; the five turns are added only on GameItemOk.
		Assert.Equal("20", Label("GameLabelTime"));
		p.Run("click GameItemOk");
		Assert.Equal("25", Label("GameLabelTime"));
		Assert.Equal(0, Saved(7));
	}

	[Fact]
	public void TimeAddsTenSecondsOnATimeMap()
	{
		Player p = Stage("E01-6", 8, 1);
		int before = int.Parse(Label("GameLabelTime"));
		p.Run("click GameItemMoveTime");
		// The range allows for play time passing between the two label reads.
		Assert.InRange(int.Parse(Label("GameLabelTime")) - before, 8, 10);	// 10 s given, 1 s played
		Assert.Equal(0, Saved(8));
	}

	[Fact]
	public void CancelStopsTheItemWithoutUsingIt()
	{
		Player p = Stage("E01-1", 6, 1);
		BoardCell cell = Cell(40);
		p.Run("click GameItemHammer");
		p.Run("click GameItemCancel");
		p.Run("tap 40");
		Assert.Same(cell, Cell(40));
		// Cancel hides itself and leaves both the tapped cell and the item count untouched.
		Assert.False(Active("GameItemCancel"));
		Assert.Equal(1, Saved(6));
	}

	[Fact]
	public void WithNoneTheItemButtonBuysItAndThenUsesIt()
	{
		Player p = Stage("E01-1");
		p.Run("click GameItemLineBomb");
		Assert.Equal(PanelType.ItemPurchase, Panel);
		// With none owned, the item button opens the purchase panel. After the confirm, the bought
		// bomb is already armed, so the tap uses it and the stored count falls back to 0.
		p.Run("click ItemPurchase1Btn");
		p.Run("click SuccessPurchase1Btn");
		p.Run("tap 40");
		Assert.Equal(CellBombType.LINE_BOMB, Cell(40).m_bombType);
		Assert.Equal(1000 - ConstantObj.GoldItemPrices[2, 0], Gold);
		Assert.Equal(0, Saved(2));
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(4, 1)]
	public void InventoryButtonBuysASizeWithGold(int button, int size)
	{
		Player p = Play.Lobby();
		// InventoryButton maps the button number to the item number; size picks
		// ItemPurchase{size+1}Btn and the price and count columns.
		int item = ConstantObj.InventoryItem[button], before = Items(item);
		p.Run("click 1");
		p.Run("click InvenItemButton" + button);
		p.Run("click ItemPurchase" + (size + 1) + "Btn");
		Assert.Equal(1000 - ConstantObj.GoldItemPrices[item, size], Gold);
		Assert.Equal(before + ConstantObj.GoldItemCounts[item, size], Saved(item));
		Assert.True(GameObject.Find("SuccessPurchaseItemNames").transform.GetChild(item).gameObject.activeSelf);
		p.Run("click SuccessPurchase1Btn");
		// After the confirm, the inventory button's number shows the new stored count.
		Assert.Equal(Saved(item).ToString(), GameObject.Find("InvenItemButton" + button).transform.FindChild("NumberLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void InGamePurchaseButtonBuysWithoutUsing()
	{
		Player p = Stage("E01-1");
		p.Run("click GameItemSwitch/PurchaseButton");
		p.Run("click ItemPurchase2Btn");
		p.Run("click SuccessPurchase1Btn");
		// The second size is bought from the game panel. The count label rises, and no item is
		// armed, since the cancel button is absent.
		Assert.Equal(1000 - ConstantObj.GoldItemPrices[5, 1], Gold);
		Assert.Equal("3", Label("GameItemSwitch/ItemCount"));
		Assert.False(Active("GameItemCancel"));
	}

	[Fact]
	public void TooLittleGoldOpensGoldPurchaseInItsLackView()
	{
		Player p = Play.Lobby();
		// Leaves exactly 2 gold, which the purchase cannot cover. It opens the gold shop in its
		// lack view and changes neither gold nor the count.
		PlayerData.GetInstance().DecreaseGold(Gold - 2);
		p.Run("click 1");
		p.Run("click InvenItemButton0");
		p.Run("click ItemPurchase1Btn");
		Assert.True(Active("GoldPurchaseMsgGold"));
		Assert.False(Active("GoldPurchaseMsgNormal"));
		Assert.Equal(2, Gold);
		Assert.Equal(1, Saved(1));
	}

	[Theory]
	[InlineData(1)]
	public void StingSizesTakeGoldAndAddLives(int size)
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnStingPlus");
		p.Run("click AskLivesPurchase" + (size + 1) + "Btn");
		// Stings use row 0 of the gold tables.
		Assert.Equal(5 + ConstantObj.GoldItemCounts[0, size], PlayerData.GetInstance().Lifes);
		Assert.Equal(1000 - ConstantObj.GoldItemPrices[0, size], Gold);
	}

	[Fact]
	public void LivesPanelShowsGoldAndTimerAndTheAdAddsALife()
	{
		Player p = Play.Lobby();
		// One sting below full, so the refill timer runs. It starts at 30:00 and may already read
		// 29:5x.
		PlayerData.GetInstance().DecreaseLives();
		p.Run("click LobbyBtnStingPlus");
		Assert.Equal("1000", Label("LifePurchaseGoldLabel"));
		Assert.Matches("^(29:5[0-9]|30:00)$", Label("LifePurchaseTimeLabel"));
		p.Run("click AskstingADBtn");
		Assert.Equal(5, PlayerData.GetInstance().Lifes);
		Assert.Equal(PanelType.Lobby, Panel);
	}

	[Theory]
	[InlineData(null, true, null)]	// KR
	[InlineData("JP", false, null)]
	[InlineData("US", true, null)]	// excepted from the quit ad only
	[InlineData("JP", false, "Type,Name,Countries\r\n2,Sting_purchase,JP\r\n")]	// saved with Windows line ends
	public void LivesPanelShowsTheAdViewUnlessTheCountryIsExcepted(string country, bool ad, string csv)
	{
		string before = Environment.GetEnvironmentVariable("GAME_SIM_COUNTRY");
		// The country is set through the environment and restored in finally, even when an assert
		// fails, so later tests see the earlier value. null leaves the country unset.
		Environment.SetEnvironmentVariable("GAME_SIM_COUNTRY", country);
		try
		{
			Player p = Play.Lobby();
			if (csv != null)
			{
				// Replaces the ad-exception table and reloads it; the case covers CRLF line ends
				// in it.
				ConstantObj.Instance.AdException = new TextAsset(csv);
				MapDataManager.GetInstance().LoadAdException();
			}
			p.Run("click LobbyBtnStingPlus");
			Assert.Equal(ad, Active("AskstingADBtn"));
			// The ad view and the purchase view are exclusive.
			Assert.Equal(!ad, Active("AskLivesPurchaseBG"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SIM_COUNTRY", before);
		}
	}

	[Theory]
	[InlineData("10", 0, 10)]
	[InlineData("50", 1, 55)]
	[InlineData("100", 2, 120)]
	[InlineData("300", 3, 390)]
	[InlineData("500", 4, 700)]
	[InlineData("1000", 5, 1500)]
	public void GoldPackIsPaidOnlyWhenTheStorePays(string pack, int billItem, int gold)
	{
		Player p = Play.Lobby();
		p.Run("click LobbyBtnGoldPlus");
		Assert.Equal(ConstantObj.BillItemPrices[billItem], Label(pack + "/PurchaseOneButton/PriceLabel"));
		// Without the store paying, the first click adds nothing.
		p.Run("click " + pack + "/PurchaseOneButton");
		Assert.Equal(1000, Gold);
		// Lets the store pay for this purchase only; finally turns it off again even if the click
		// throws.
		BillingStore.GetInstance().m_bPayForTest = true;
		try
		{
			p.Run("click LobbyBtnGoldPlus");
			p.Run("click " + pack + "/PurchaseOneButton");
		}
		finally
		{
			BillingStore.GetInstance().m_bPayForTest = false;
		}
		Assert.Equal(1000 + gold, Gold);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void BuyingMoreAtTheEndWithGoldPlaysOn(bool time)
	{
		Player p = StageEnd(time);
		p.Run(time ? "click TimePurchase1Btn" : "click TurnPurchaseBtn");
		Assert.Equal(1000 - ConstantObj.GoldItemPrices[time ? 8 : 7, 0], Gold);
		// After the purchase, play goes on in the game panel with its buttons enabled.
		Assert.Equal(PanelType.Game, Panel);
		Assert.True(BoardController.GetInstance().IsUIButtonEnable());
		p.Run("wait 3");
		// play goes on as Playing: the bought seconds count down, the last-moves warning shows
		Assert.Equal(BoardCommon.GameResultType.Playing, BoardCommon.GetInstance().m_PlayingState);
		Assert.Equal(time ? "6" : "5", Label("GameLabelTime"));
		Assert.Equal(!time, Active("GameTurnHighlight"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnOwnedItemIsUsedInsteadOfGold(bool time)
	{
		Player p = StageEnd(time, 1);
		// With an item owned, the offer shows the use-item button instead of the gold button, and
		// using it costs no gold.
		Assert.False(Active(time ? "TimePurchase1Btn" : "TurnPurchaseBtn"));
		p.Run(time ? "click TimeUseItem" : "click TurnUseItem");
		Assert.Equal(1000, Gold);
		Assert.Equal(0, Saved(time ? 8 : 7));
		Assert.True(BoardController.GetInstance().IsUIButtonEnable());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NotEnoughGoldAtTheEndOpensGoldPurchase(bool time)
	{
		Player p = StageEnd(time);
		PlayerData.GetInstance().DecreaseGold(Gold - 2);
		p.Run(time ? "click TimePurchase1Btn" : "click TurnPurchaseBtn");
		Assert.True(Active("GoldPurchaseMsgGold"));
		// Short of gold, the offer stays open and the gold shop opens over it in its lack view.
		Assert.Equal(time ? PanelType.TimePurchase : PanelType.TurnPurchase, Panel);
		Assert.Equal(2, Gold);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ClosingTheOfferEndsTheStage(bool time)
	{
		Player p = StageEnd(time);
		// Closing the offer ends the stage, and the result panel follows after the wait.
		p.Run(time ? "click TimePurchaseButtonExit" : "click TurnPurchaseButtonExit");
		p.Run("wait 3");
		Assert.Equal(PanelType.Result, Panel);
	}
}
