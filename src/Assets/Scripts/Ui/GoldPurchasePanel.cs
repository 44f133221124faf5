/*
 * Sells gold packs. Awake walks the children of GoldPurchaseButtons, wires each child's
 * PurchaseOneButton to one shared handler and stores its price label in a slot chosen from the
 * child's name. On a click, the same name mapping picks the bill item passed to
 * DeviceManager.BuyItem. Init picks the normal or the not-enough-gold message and fills in prices
 * from ConstantObj.BillItemPrices.
 */
using UnityEngine;

public class GoldPurchasePanel : PanelBase {
	private GameObject m_objNormal;
	private GameObject m_objLack;

	[HideInInspector]
	public int iBillitem {
		set;
		get;
	}

	/// <summary>
	/// One slot per pack, indexed by what Name2BillItemsIndex returns.
	/// </summary>
	private UILabel[] m_PriceLabels = new UILabel[6];

	//------------------------------------------------------------------
	//	공용 함수(Public Functions)
	//------------------------------------------------------------------
	void Awake()
	{
		SetPanelType(PanelType.GoldPurchase);
		SetExitButton("GoldPurchaseButtonExit");

		Transform purchaseItems = GameObject.Find("GoldPurchaseButtons").transform;
		
		for (int i=0; i<purchaseItems.childCount; i++) {
			Transform item = purchaseItems.GetChild(i);
			if (item == null) continue;

			UIButton clickBtn = item.FindChild("PurchaseOneButton").GetComponent<UIButton>();
			if (clickBtn == null) continue;

			EventDelegate.Add(clickBtn.onClick, OnClickedPurchase);

			// A child whose name is not a known amount gets -1: its button stays wired, but no
			// price label is stored.
			int billItemIndex = Name2BillItemsIndex(item.name);
			if (billItemIndex >= 0 && billItemIndex <= 6)
				m_PriceLabels[billItemIndex] = clickBtn.transform.FindChild("PriceLabel").GetComponent<UILabel>();
		}

		m_objNormal = GameObject.Find("GoldPurchaseMsgNormal");
		m_objLack = GameObject.Find("GoldPurchaseMsgGold");
	}

	/// <summary>
	/// Exact string match, so "300" maps to 3 and "1000" to 5; any other name, including one with
	/// other spacing, returns -1.
	/// </summary>
	int Name2BillItemsIndex(string _str) {
		if (_str == "10") 		return 0;
		else if (_str == "50") 	return 1;
		else if (_str == "100") return 2;
		else if (_str == "300") return 3;
		else if (_str == "500") return 4;
		else if (_str == "1000") return 5;

		return -1;
	}
	
	void OnClickedPurchase ()
	{
		if (!ValidPanel()) return;

		// UIButton.current is the button being clicked, and its parent is the pack object. A
		// parent named "50" buys index 1; an unknown name buys nothing, but the panel still
		// closes.
		int billItemIndex = Name2BillItemsIndex(UIButton.current.transform.parent.name);
		if (billItemIndex >= 0) {
			DeviceManager.GetInstance().BuyItem(billItemIndex);
		}

		OnClickedExit();
	}

	public void Init(bool _bGoldLack = false) {
		if (_bGoldLack) {
			m_objNormal.SetActive(false);
			m_objLack.SetActive(true);
		}
		else {
			m_objNormal.SetActive(true);
			m_objLack.SetActive(false);
		}

		FillItemPrice();
	}

	public void FillItemPrice() {
		// A pack whose label was not found in Awake is logged by its ConstantObj.BillItems name
		// instead of being filled.
		for (int i=0 ; i<6 ; i++) {
			if (m_PriceLabels[i] != null)
				m_PriceLabels[i].text = ConstantObj.BillItemPrices[i];
			else
				DeviceManager.GetInstance().Log("PriceLabels not found : " + (ConstantObj.BillItems)i, false);
		}
	}
}
