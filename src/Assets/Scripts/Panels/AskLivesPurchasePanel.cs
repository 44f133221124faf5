/*
 * Panel offering lives for gold in two sizes or in exchange for watching an ad. Awake finds its
 * buttons, labels and backgrounds by scene object name and wires the click handlers. Update calls
 * Refresh every frame to show gold and remaining time and to choose the background from the ad
 * exception list for the device's SIM country.
 */
using UnityEngine;

public class AskLivesPurchasePanel : PanelBase
{
    UILabel m_labelCoin;
    UILabel m_labelTime;

    GameObject m_BGNormal;
    GameObject m_BGAd;

    UIButton m_btnAd;

    void Awake ()
    {
        SetPanelType (PanelType.AskLivesPurchase);

        SetExitButton ("AskLivesPurchaseButtonExit");
        
        UIButton btnSting0 = GameObject.Find ("AskLivesPurchase1Btn").GetComponent<UIButton> ();
        EventDelegate.Add (btnSting0.onClick, OnClickedPurchase0);
        
        UIButton btnSting1 = GameObject.Find ("AskLivesPurchase2Btn").GetComponent<UIButton> ();
        EventDelegate.Add (btnSting1.onClick, OnClickedPurchase1);
        
        m_labelTime = GameObject.Find ("LifePurchaseTimeLabel").GetComponent<UILabel> ();
        m_labelCoin = GameObject.Find ("LifePurchaseGoldLabel").GetComponent<UILabel> ();

        m_BGNormal = GameObject.Find ("AskLivesPurchaseBG");
        m_BGAd = GameObject.Find ("AskLivesPurchaseBG_AD");
        
        m_btnAd = GameObject.Find ("AskstingADBtn").GetComponent<UIButton>();
        EventDelegate.Add (m_btnAd.onClick, OnClickedAd);
    }

    void OnClickedPurchase0 ()
    {
        BuySting (0);
    }

    void OnClickedPurchase1 ()
    {
        BuySting (1);
    }

    /// <summary>
    /// _size picks the column of the Life price in GoldItemPrices. When gold is short, the gold
    /// purchase panel opens and this one stays. Otherwise this panel closes before the purchase.
    /// </summary>
    void BuySting (int _size)
    {
        if (!ValidPanel ()) {
            return;
        }
        if (PlayerData.GetInstance ().PlayerGold < ConstantObj.GoldItemPrices [(int)ConstantObj.ItemIndexes.Life, _size]) {
            PanelManager.GetInstance ().OnShowGoldPurchasePanel (true, true);
        }
        else {
            OnClickedExit ();
            PlayerData.GetInstance ().BuyGoldItem ((int)ConstantObj.ItemIndexes.Life, _size);
        }
    }

    void Update ()
    {
        Refresh ();
    }

    /// <summary>
    /// A country listed under Sting_purchase gets the normal background; every other country gets
    /// the ad background.
    /// </summary>
    public void Refresh ()
    {
        m_labelCoin.text = PlayerData.GetInstance ().PlayerGold.ToString ();
        m_labelTime.text = PlayerData.GetInstance ().ComputeRemainedTime ();
        
        // Purchase => Ad 대체
        if (MapDataManager.GetInstance().AdExcepted(DeviceManager.GetInstance().m_strSimCountry, MapDataManager.AdExceptionType.Sting_purchase))
        {
            m_BGNormal.SetActive(true);
            m_BGAd.SetActive(false);
        }
        else
        {
            m_BGNormal.SetActive(false);
            m_BGAd.SetActive(true);
        }
    }

    void OnClickedAd ()
    {
        AdManager.GetInstance().ShowUnityAds (AdManager.AdsCallerType.AddLife, OnAdsCompleted);
    }

    /// <summary>
    /// Passed to ShowUnityAds as its completion callback; closes the panel and grants one life.
    /// </summary>
    public void OnAdsCompleted ()
    {
        OnClickedExit ();
        PlayerData.GetInstance().AddLives(1);        
    }
}
