/*
 * Shown when time runs short. Init and Refresh show the player's gold and the Time item's price,
 * and offer either a buy button or a use button depending on whether a Time item is owned. Buying
 * spends gold through PlayerData.BuyMoreItem and closes the panel. Using adds time to the board,
 * consumes one item and closes the panel.
 */
using UnityEngine;

public class TimePurchasePanel : PanelBase {

    private UILabel     m_labelCoin = null;
    private UILabel     m_labelPrice = null;
    private UIButton    m_btnPurchase = null;
    private UIButton    m_btnUse = null;

    //--------------------------------------------------------------------

    public TimePurchasePanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.TimePurchase);
        SetExitButton("TimePurchaseButtonExit");

        m_btnPurchase = GameObject.Find("TimePurchase1Btn").GetComponent<UIButton>();
        EventDelegate.Add(m_btnPurchase.onClick, OnClickedPurchase);
        m_labelPrice = m_btnPurchase.transform.FindChild("PriceLabel").GetComponent<UILabel>();

        m_btnUse = GameObject.Find("TimeUseItem").GetComponent<UIButton>();
        EventDelegate.Add(m_btnUse.onClick, OnClickedUse);

        m_labelCoin = GameObject.Find("TimePurchaseGoldLabel").GetComponent<UILabel>();
    }

    //--------------------------------------------------------------------

    void OnClickedPurchase()
    {
        if(ValidPanel() == false) {
            return;
        }

        // The price is column 0 of the Time row in GoldItemPrices, the same value Refresh shows;
        // too little gold opens the gold purchase panel and keeps this panel open.
        if(PlayerData.GetInstance().PlayerGold < ConstantObj.GoldItemPrices[(int)ConstantObj.ItemIndexes.Time, 0])
        {
            // 구매할 돈이 없다
            PanelManager.GetInstance().OnShowGoldPurchasePanel(true, true);
            return;
        }

        PlayerData.GetInstance().BuyMoreItem(ConstantObj.ItemIndexes.Time, true);

        OnClickedExit();
    }

    //--------------------------------------------------------------------

    public void OnClickedUse()
    {
        if(ValidPanel() == false) {
            return;
        }

        // The 10 units are added before UpdateTime refreshes the board's time, and one Time item
        // is consumed afterwards.
        BoardController.GetInstance().AddTime(10);
        BoardController.GetInstance().UpdateTime();

        GameController.GetInstance().ConsumeItem((int)ConstantObj.ItemIndexes.Time);

        OnClickedExit();
    }

    public void Init()
    {
        Refresh();
    }

    public void Refresh()
    {
        m_labelCoin.text = PlayerData.GetInstance().PlayerGold.ToString();
        m_labelPrice.text = ConstantObj.GoldItemPrices[(int)ConstantObj.ItemIndexes.Time, 0].ToString();

        // Exactly one of the two buttons is visible: use while at least one Time item is owned,
        // otherwise buy.
        if(GameController.GetInstance().GetItemCount((int)ConstantObj.ItemIndexes.Time) > 0) {
            m_btnPurchase.gameObject.SetActive(false);
            m_btnUse.gameObject.SetActive(true);
        }
        else {
            m_btnPurchase.gameObject.SetActive(true);
            m_btnUse.gameObject.SetActive(false);
        }
    }

}
