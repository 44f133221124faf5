/*
 * Shown when moves run short, with three ways to get more turns. A bought Move item costs gold
 * through PlayerData.BuyMoreItem; an owned Move item adds 5 turns and is consumed; and a watched
 * ad adds 5 turns through OnAdsCompleted without spending gold or items. Init and Refresh update
 * the gold and price labels, choose between the buy and use buttons, and pick the background by
 * the same ad-exclusion check QuestImmediatelyPanel uses, here with type Ep_Fail.
 */
using UnityEngine;

public class TurnPurchasePanel : PanelBase {

    private UILabel     m_labelCoin = null;
    private UILabel     m_labelPrice = null;
    private UIButton    m_btnPurchase = null;
    private UIButton    m_btnUse = null;

    GameObject  m_BGNormal = null;
    GameObject  m_BGAd = null;
    UIButton    m_btnAd = null;

    //--------------------------------------------------------------------

    public TurnPurchasePanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.TurnPurchase);
        SetExitButton("TurnPurchaseButtonExit");

        m_btnPurchase = GameObject.Find("TurnPurchaseBtn").GetComponent<UIButton>();
        EventDelegate.Add(m_btnPurchase.onClick, OnClickedPurchase);
        m_labelPrice = m_btnPurchase.transform.FindChild("PriceLabel").GetComponent<UILabel>();

        m_btnUse = GameObject.Find("TurnUseItem").GetComponent<UIButton>();
        EventDelegate.Add(m_btnUse.onClick, OnClickedUse);

        m_labelCoin = GameObject.Find("TurnPurchaseGoldLabel").GetComponent<UILabel>();


        m_BGNormal = GameObject.Find("TurnPurchaseBG");
        m_BGAd = GameObject.Find("TurnPurchaseBG_AD");

        m_btnAd = GameObject.Find("TurnPurchaseADBtn").GetComponent<UIButton>();
        EventDelegate.Add(m_btnAd.onClick, OnClickedAd);
    }

    //--------------------------------------------------------------------

    public void OnClickedPurchase()
    {
        if(ValidPanel() == false) {
            return;
        }

        // The price is column 0 of the Move row in GoldItemPrices; with too little gold the gold
        // purchase panel opens and nothing is bought.
        if(PlayerData.GetInstance().PlayerGold < ConstantObj.GoldItemPrices[(int)ConstantObj.ItemIndexes.Move, 0])
        {
            // 구매할 돈이 없다
            PanelManager.GetInstance().OnShowGoldPurchasePanel(true, true);
            return;
        }

        PlayerData.GetInstance().BuyMoreItem(ConstantObj.ItemIndexes.Move, true);

        OnClickedExit();
    }

    //--------------------------------------------------------------------

    public void OnClickedUse()
    {
        if(ValidPanel() == false) {
            return;
        }

        // The same 5 turns are granted here and in OnAdsCompleted, but only this path consumes a
        // Move item.
        BoardController.GetInstance().AddTurn(5);
        BoardController.GetInstance().UpdateTurn();

        GameController.GetInstance().ConsumeItem((int)ConstantObj.ItemIndexes.Move);

        OnClickedExit();
    }

    public void Init()
    {
        Refresh();
    }

    public void Refresh()
    {
        m_labelCoin.text = PlayerData.GetInstance().PlayerGold.ToString();
        m_labelPrice.text = ConstantObj.GoldItemPrices[(int)ConstantObj.ItemIndexes.Move, 0].ToString();

        // The use button is shown while at least one Move item is owned; otherwise the buy button
        // is shown.
        if(GameController.GetInstance().GetItemCount((int)ConstantObj.ItemIndexes.Move) > 0) {
            m_btnPurchase.gameObject.SetActive(false);
            m_btnUse.gameObject.SetActive(true);
        }
        else {
            m_btnPurchase.gameObject.SetActive(true);
            m_btnUse.gameObject.SetActive(false);
        }

        // When the country is excluded from this ad type, the normal background is shown;
        // otherwise the ad background, which holds m_btnAd, is shown.
        if(MapDataManager.GetInstance().AdExcepted(DeviceManager.GetInstance().m_strSimCountry, MapDataManager.AdExceptionType.Ep_Fail)) {
            m_BGNormal.SetActive(true);
            m_BGAd.SetActive(false);
        }
        else {
            m_BGNormal.SetActive(false);
            m_BGAd.SetActive(true);
        }
    }

    void OnClickedAd()
    {
        // OnAdsCompleted is passed as the callback, so the turns are granted from AdManager's side
        // and not from this click.
        AdManager.GetInstance().ShowUnityAds(AdManager.AdsCallerType.Last5Turn, OnAdsCompleted);
    }

    /// <summary>
    /// The panel closes before the 5 turns are added and the turn display is updated.
    /// </summary>
    public void OnAdsCompleted()
    {
        OnClickedExit();

        BoardController.GetInstance().AddTurn(5);
        BoardController.GetInstance().UpdateTurn();
    }
}
