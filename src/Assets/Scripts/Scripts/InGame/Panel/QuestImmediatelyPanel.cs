/*
 * Offers to skip the wait until the next stage, either for gold or by watching an ad. OnEnable
 * sets the gold price to 1 or 2 from the leading digits of the remaining-time string, and picks
 * between the normal and the ad background. OnClickedPurchase then charges that price, while the
 * ad button passes OnAdsCompleted to AdManager as its callback. On either path the panel closes
 * and NextStageTime(true) is called.
 */
using UnityEngine;

public class QuestImmediatelyPanel : PanelBase {

    GameObject  m_Gold1;
    GameObject  m_Gold2;
    /// <summary>
    /// OnEnable rewrites this and OnClickedPurchase reads it, so the price charged is the one
    /// computed when the panel was last enabled.
    /// </summary>
    int         m_iGold = 1;    // Quest 즉시 개방에 필요한 골드

    GameObject  m_BGNormal = null;
    GameObject  m_BGAd = null;
    UIButton    m_btnAd = null;

    //--------------------------------------------------------------------

    public QuestImmediatelyPanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.QuestImmediately);
        SetExitButton("QuestButtonExit");

        Transform trGold = GameObject.Find("QuestPurchaseGold").transform;
        m_Gold1 = trGold.FindChild("Gold1").gameObject;
        m_Gold2 = trGold.FindChild("Gold2").gameObject;

        UIButton btnPurchase = GameObject.Find("QuestPurchaseBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnPurchase.onClick, OnClickedPurchase);

        m_BGNormal = GameObject.Find("QuestImmediatelyBG");
        m_BGAd = GameObject.Find("QuestImmediatelyBG_AD");

        m_btnAd = GameObject.Find("QuestPurchaseADBtn").GetComponent<UIButton>();
        EventDelegate.Add(m_btnAd.onClick, OnClickedAd);
    }

    //--------------------------------------------------------------------

    void OnEnable()
    {
        // Both icons are hidden first, so a time string that matches neither branch below leaves
        // no price icon on screen.
        m_Gold1.SetActive(false);
        m_Gold2.SetActive(false);

        string strTime = PlayerData.GetInstance().NextStageTime(false);

        if(strTime.Length >= 5)
        {
            // A leading "00"–"11" costs 1 gold. The else-if then catches "12"–"19" and "20"–"23"
            // for 2 gold; for example "15:30" fails the first test and costs 2. Any other prefix,
            // or a string shorter than 5 characters, leaves m_iGold at its previous value.
            if(strTime[0] == '0' || (strTime[0] == '1' && (strTime[1] == '0' || strTime[1] == '1')))
            {
                m_Gold1.SetActive(true);
                m_Gold2.SetActive(false);
                m_iGold = 1;
            }
            else if(strTime[0] == '1' || (strTime[0] == '2' && strTime[1] >= '0' && strTime[1] <= '3'))
            {
                m_Gold1.SetActive(false);
                m_Gold2.SetActive(true);
                m_iGold = 2;
            }
        }

        // When AdExcepted reports the SIM country as excluded for this ad type, only the normal
        // background shows; otherwise only the ad background does.
        if(MapDataManager.GetInstance().AdExcepted(DeviceManager.GetInstance().m_strSimCountry, MapDataManager.AdExceptionType.quest1open)) {
            m_BGNormal.SetActive(true);
            m_BGAd.SetActive(false);
        }
        else {
            m_BGNormal.SetActive(false);
            m_BGAd.SetActive(true);
        }
    }

    void OnClickedPurchase()
    {
        if(ValidPanel() == false) {
            return;
        }

        // Too little gold opens the gold purchase panel and returns with nothing spent and this
        // panel still open.
        if(PlayerData.GetInstance().PlayerGold < m_iGold)
        {
            // 골드 부족시 골드구매 창을 보여준다
            PanelManager.GetInstance().OnShowGoldPurchasePanel(true, true);
            return;
        }

        PlayerData.GetInstance().DecreaseGold(m_iGold);

        OnClickedExit();

        // 다음 스테이지 시간을 초기화한다
        PlayerData.GetInstance().NextStageTime(true);
    }

    void OnClickedAd()
    {
        AdManager.GetInstance().ShowUnityAds(AdManager.AdsCallerType.QuestImmediately, OnAdsCompleted);
    }

    public void OnAdsCompleted()
    {
        OnClickedExit();

        // 다음 스테이지 시간을 초기화한다
        PlayerData.GetInstance().NextStageTime(true);
    }
}
