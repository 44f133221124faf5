/*
 * Drives the daily bonus screen. Awake caches scene objects by name and wires the collect button
 * to the inherited exit handler, so it must run before Init. Init hides both reward visuals,
 * stamps earlier day slots, shows the remaining days, grants today's reward at once and starts
 * StampAni. StampAni moves the stamp onto today's slot, waits for its animation and then reveals
 * the item's icon.
 */
using UnityEngine;
using System.Collections;

public class DailyBonusPanel : PanelBase
{
    GameObject m_DailyBonusGetItem;
    GameObject m_DailyBonusStamping;
    UILabel m_DailyBonusLabelDayLeft;
    Transform m_DailyBonusDays;



	void Awake ()
    {
        SetPanelType(PanelType.DailyBonus);
        SetExitButton("DailyBonusBtnBack");


        m_DailyBonusGetItem = GameObject.Find("DailyBonusGetItem");
        m_DailyBonusStamping = GameObject.Find("DailyBonusStamping");
        m_DailyBonusLabelDayLeft = GameObject.Find("DailyBonusLabelDayLeft").GetComponent<UILabel>();
        m_DailyBonusDays = GameObject.Find("DailyBonusDays").transform;

        UIButton BtnDailyBonusGetItem = m_DailyBonusGetItem.transform.FindChild("DailyBonusGetItemBtn").GetComponent<UIButton>();
        EventDelegate.Add(BtnDailyBonusGetItem.onClick, OnClickedExit);
    }

    public void Init () 
    {
        m_DailyBonusGetItem.SetActive(false);
        m_DailyBonusStamping.SetActive(false);

        // DailyStampOn counts from 1 and names today, so only earlier days are stamped here: with
        // DailyStampOn 3, children 0 and 1 get a stamp, and the loop stops early if there are
        // fewer slots.
        for (int i = 0; i < m_DailyBonusDays.childCount && i < PlayerData.GetInstance().DailyStampOn-1; ++i )
        {
            NGUITools.AddChild(m_DailyBonusDays.GetChild(i).gameObject, ConstantObj.Instance.m_pfStampOn);
        }

        m_DailyBonusLabelDayLeft.text = PlayerData.GetInstance().GetRemainedDay().ToString();

        // Today's reward id. DailyStampOn must be at least 1 and within the table, or this index
        // fails.
        int BonusItem = ConstantObj.DailyBonusItem[PlayerData.GetInstance().DailyStampOn - 1];

        switch (BonusItem)
        {
            case 11://キャッシュは現在、使わない
                PlayerData.GetInstance().AddGold(1);
                break;
            default:
                GameController.GetInstance().AddItem(BonusItem, 1);
                break;
        }

        if (!ConstantObj.g_bRealServer && PlayerData.GetInstance().DailyStampOn == 1)
            PlayerData.GetInstance().AddGold(1000);

        StartCoroutine(StampAni(BonusItem));
    }

    IEnumerator StampAni(int DailyBonusItem)
    {
        yield return new WaitForSeconds(1);

        m_DailyBonusStamping.transform.parent = m_DailyBonusDays.GetChild(PlayerData.GetInstance().DailyStampOn-1).transform;
        m_DailyBonusStamping.transform.localPosition = Vector3.zero;
        m_DailyBonusStamping.SetActive(true);
        m_DailyBonusStamping.GetComponent<UITweener>().ResetToBeginning();

        // Polls every 0.2 seconds with no timeout, so the item shows only once the stamp animation
        // reports its end.
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            if (m_DailyBonusStamping.GetComponent<AnimationEvent>().IsAnimationEnd())
                break;

        }

        m_DailyBonusGetItem.SetActive(true);
        m_DailyBonusGetItem.transform.FindChild("Aura").GetComponent<UITweener>().ResetToBeginning();
        m_DailyBonusGetItem.transform.FindChild("ItemIcon").GetComponent<UISprite>().spriteName = PanelManager.GetInstance().m_InventoryItemIcon[DailyBonusItem].spriteName;

        yield return null;

    }

}
