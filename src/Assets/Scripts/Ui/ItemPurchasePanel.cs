/*
 * Sells one inventory item for gold in three sizes. Awake wires three buttons to one handler with
 * sizes 0 to 2 and keeps each button's count and price labels. Init stores the item index, and
 * Refresh fills the labels from that item's row in ConstantObj.GoldItemCounts and GoldItemPrices,
 * sets the icon from PanelManager.m_InventoryItemIcon and shows the matching name. Buying checks
 * gold against the price and either opens the gold panel or closes this panel and calls
 * PlayerData.BuyGoldItem.
 */
using UnityEngine;

public class ItemPurchasePanel : PanelBase {
	/// <summary>
	/// Number of sizes per item; it is the column count used with the GoldItemCounts and
	/// GoldItemPrices tables.
	/// </summary>
	public const int PurchaseSizeType = 3;
	private UILabel[] m_labelCounts = new UILabel[PurchaseSizeType];
	private UILabel[] m_labelPrice = new UILabel[PurchaseSizeType];
	private UILabel m_labelCoin;
	private UISprite m_sprIcon;
	private Transform m_trItemNames;

	/// <summary>
	/// Row into the price and count tables and index into the icon list; it stays 0 until Init sets
	/// it.
	/// </summary>
	private int m_Item = 0;

	//------------------------------------------------------------------
	//	공용 함수(Public Functions)
	//------------------------------------------------------------------
	void Awake()
	{
		SetPanelType(PanelType.ItemPurchase);
		SetExitButton("ItemPurchaseButtonExit");

		UIButton purchase1 = GameObject.Find("ItemPurchase1Btn").GetComponent<UIButton>();
		EventDelegate.Add(purchase1.onClick, OnClickedPurchase1);
		m_labelCounts[0] = purchase1.transform.FindChild("NumberLabel").GetComponent<UILabel>();
		m_labelPrice[0] = purchase1.transform.FindChild("PriceLabel").GetComponent<UILabel>();

		UIButton purchase2 = GameObject.Find("ItemPurchase2Btn").GetComponent<UIButton>();
		EventDelegate.Add(purchase2.onClick, OnClickedPurchase2);
		m_labelCounts[1] = purchase2.transform.FindChild("NumberLabel").GetComponent<UILabel>();
		m_labelPrice[1] = purchase2.transform.FindChild("PriceLabel").GetComponent<UILabel>();

		UIButton purchase3 = GameObject.Find("ItemPurchase3Btn").GetComponent<UIButton>();
		EventDelegate.Add(purchase3.onClick, OnClickedPurchase3);
		m_labelCounts[2] = purchase3.transform.FindChild("NumberLabel").GetComponent<UILabel>();
		m_labelPrice[2] = purchase3.transform.FindChild("PriceLabel").GetComponent<UILabel>();

		m_labelCoin = GameObject.Find("ItemPurchaseGoldLabel").GetComponent<UILabel>();
		m_sprIcon = GameObject.Find("ItemPurchaseIcon").GetComponent<UISprite>();
		m_trItemNames = GameObject.Find("ItemPurchaseNames").transform;
	}

	void OnClickedPurchase1()
	{
		OnClickedPurchase(0);
	}

	void OnClickedPurchase2()
	{
		OnClickedPurchase(1);
	}
	
	void OnClickedPurchase3()
	{
		OnClickedPurchase(2);
	}
	
	/// <summary>
	/// _size picks the column of m_Item's row. If the price is 50, a player with 40 gold gets the
	/// gold panel and this panel stays open; a player with 60 sees this panel close before
	/// BuyGoldItem runs.
	/// </summary>
	void OnClickedPurchase(int _size)
	{
		if (!ValidPanel()) return;

		if (PlayerData.GetInstance().PlayerGold < ConstantObj.GoldItemPrices[m_Item, _size]) {
			PanelManager.GetInstance().OnShowGoldPurchasePanel(true, true);
			return;
		}

		OnClickedExit();

		PlayerData.GetInstance().BuyGoldItem(m_Item, _size);
	}

	public void Init(int _item)
	{
		m_Item = _item;
		Refresh();
	}

	public void Refresh()
	{
		// The gold shown is read when Refresh runs and only changes when Refresh is called again.
		m_labelCoin.text = PlayerData.GetInstance().PlayerGold.ToString();
		m_sprIcon.spriteName = PanelManager.GetInstance().m_InventoryItemIcon[m_Item].spriteName;

		for (int i=0 ; i<PurchaseSizeType ; i++) {
			m_labelCounts[i].text = ConstantObj.GoldItemCounts[m_Item, i].ToString();
			m_labelPrice[i].text = ConstantObj.GoldItemPrices[m_Item, i].ToString();
		}

		// Only the name child whose index equals m_Item is shown.
		for (int i=0 ; i<m_trItemNames.childCount ; i++) {
			m_trItemNames.GetChild(i).gameObject.SetActive(i == m_Item);
		}
	}
}
