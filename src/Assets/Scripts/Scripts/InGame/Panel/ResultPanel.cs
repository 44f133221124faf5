/*
 * Shows the end-of-stage result: a success view with selectable treasure chests, a quest-success
 * view, or a fail view with a mission-specific detail. Awake looks up every sub-view by name,
 * wires the buttons and hides the reward and fail-detail views. Init must then be called for each
 * result to reset the chests and choose the view from BoardCommon's playing state. Opening a chest
 * runs Coroutine_WaitChestOpen, which plays the animation, grants a bonus item and shows the
 * matching reward view. The close, retry and next buttons all leave through
 * PanelManager.OnGotoLobby, each with different follow-up steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultPanel : PanelBase {

    /// <summary>
    /// -1 means no chest opened yet. OnClickedChest sets it and only Init clears it, so one chest
    /// can be opened per result.
    /// </summary>
    int         m_iChestSelected = -1;

    Transform   m_trSuccess = null;
    Transform   m_trChest = null;
    GameObject  m_NoChest = null;

    Transform   m_trFail = null;
    Transform   m_trResultFailDetail = null;

    Transform   m_trSuccessGet = null;
    Transform   m_trQuestSuccessGet = null;

    GameObject  m_ResultCloseBtn = null;

    //--------------------------------------------------------------------

    public ResultPanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.Result);

        m_ResultCloseBtn= GameObject.Find("ResultCloseBtn");
        EventDelegate.Add(m_ResultCloseBtn.GetComponent<UIButton>().onClick, OnClickedExitCustom);

        GameObject resultPannel = GameObject.Find("ResultAnimationPanel");

        // Success
        m_trSuccess = resultPannel.transform.FindChild("ResultSuccess");

        m_trChest = m_trSuccess.FindChild("Chest");
        // Every chest button shares OnClickedChest, which finds the clicked chest through
        // UIButton.current, so a chest's index is its child order under Chest.
        for(int i=0; i<m_trChest.childCount; i++)
        {
            UIButton btnChest = m_trChest.GetChild(i).FindChild("button").GetComponent<UIButton>();
            EventDelegate.Add(btnChest.onClick, OnClickedChest);
        }

        m_NoChest = m_trSuccess.FindChild("NoChest").gameObject;



        // Fail
        m_trFail = resultPannel.transform.FindChild("ResultFail");

        UIButton btnRetry = m_trFail.FindChild("RetyrBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnRetry.onClick, OnClickedRetry);

        m_trResultFailDetail = m_trFail.FindChild("FailDetail");
        // All fail details start hidden; Init later activates the one that matches the mission
        // type.
        for(int i=0; i<m_trResultFailDetail.childCount; i++)
        {
            m_trResultFailDetail.GetChild(i).gameObject.SetActive(false);
        }



        // Success Get
        m_trSuccessGet = resultPannel.transform.FindChild("SuccessGetItem");

        UIButton btnNext = m_trSuccessGet.FindChild("SuccessGetItemBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnNext.onClick, OnClickedNext);

        UIButton btnShare = m_trSuccessGet.FindChild("SuccessShareBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnShare.onClick, OnClickedShare);

        m_trSuccessGet.gameObject.SetActive(false);

        m_trQuestSuccessGet = resultPannel.transform.FindChild("QuestSuccessGetItem");
        // The quest reward view reuses OnClickedNext for its button, so both reward views leave
        // the same way.
        btnNext = m_trQuestSuccessGet.FindChild("QuestSuccessGetItemBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnNext.onClick, OnClickedNext);
        m_trQuestSuccessGet.gameObject.SetActive(false);
    }

    /// <summary>
    /// _bClearedAlready replaces the chests with the NoChest view on the normal success path; it
    /// has no effect on the quest or fail views.
    /// </summary>
    public void Init(bool _bClearedAlready)
    {
        m_iChestSelected = -1;
        // 보물상자를 닫힌 상태로 되돌린다
        for(int i=0; i<m_trChest.childCount; i++)
        {
            m_trChest.GetChild(i).FindChild("button").gameObject.SetActive(true);
            // Child 1 of each chest holds the opening animation that Coroutine_WaitChestOpen
            // plays, so it is turned off here to show closed chests.
            m_trChest.GetChild(i).GetChild(1).gameObject.SetActive(false);
        }

        // Only TimeSuccess and TurnSuccess count as success. Every other state falls into the
        // default fail branch.
        switch(BoardCommon.GetInstance().m_PlayingState)
        {
            case BoardCommon.GameResultType.TimeSuccess:
            case BoardCommon.GameResultType.TurnSuccess:
            {
                // When the loaded map file is the gate quest stage, the quest reward view replaces
                // the chests and the close button is hidden, so its next button is the only exit.
                if(MapDataManager.GetInstance().m_strMapFile == PlayerData.GetInstance().m_strGateQuestStage) {
                    // 이벤트 성공
                    m_trSuccess.gameObject.SetActive(false);
                    m_trFail.gameObject.SetActive(false);
                    m_trSuccessGet.gameObject.SetActive(false);
                    m_trQuestSuccessGet.gameObject.SetActive(true);

                    m_ResultCloseBtn.SetActive(false);
                }
                else {
                    // Result - Success
                    m_trSuccess.gameObject.SetActive(true);
                    m_trFail.gameObject.SetActive(false);
                    m_trSuccessGet.gameObject.SetActive(false);
                    m_trQuestSuccessGet.gameObject.SetActive(false);

                    m_ResultCloseBtn.SetActive(true);

                    if(_bClearedAlready) {
                        m_NoChest.SetActive(true);
                        m_trChest.gameObject.SetActive(false);
                    }
                    else {
                        m_NoChest.SetActive(false);
                        m_trChest.gameObject.SetActive(true);
                    }
                }

                // 스테이지 클리어하면 LIFE 하나 충전
                PlayerData.GetInstance().AddLives(1);
                break;
            }

            default:
            {
                // Case Fail
                m_trSuccessGet.gameObject.SetActive(false);
                m_trSuccess.gameObject.SetActive(false);
                m_trFail.gameObject.SetActive(true);
                m_trQuestSuccessGet.gameObject.SetActive(false);

                m_ResultCloseBtn.SetActive(true);

                // Only the child whose index equals the mission type's integer value stays active;
                // for example, a mission type of 2 shows child 2 and hides the rest.
                for(int i=0; i<m_trResultFailDetail.childCount; i++)
                {
                    m_trResultFailDetail.GetChild(i).gameObject.SetActive(i == (int)BoardCommon.GetInstance().m_MissionType);
                }
                break;
            }
        }
    }

    //--------------------------------------------------------------------

    void OnClickedExitCustom()
    {
        if(ValidPanel() == false) {
            return;
        }

        if(SoundManager.GetInstance())
            SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);

        // OnGotoLobby(false) runs before SetNextOpen(None) on the lobby script it exposes.
        PanelManager.GetInstance().OnGotoLobby(false);
        PanelManager.GetInstance().m_LobbyScript.SetNextOpen(LobbyPanelVer3.OpenPanelType.None);
    }

    //--------------------------------------------------------------------

    void OnClickedRetry()
    {
        if(ValidPanel() == false) {
            return;
        }

        if(SoundManager.GetInstance())
            SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);

        // Retry goes back to the lobby, opens the Inventory panel and then reloads the current
        // map.
        PanelManager.GetInstance().OnGotoLobby(false);
        PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);

        // 맵을 새로 로딩한다
        MapDataManager.GetInstance().ReloadMap();
    }

    //--------------------------------------------------------------------

    void OnClickedNext()
    {
        if(ValidPanel() == false) {
            return;
        }

        if(SoundManager.GetInstance())
            SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);

        PanelManager.GetInstance().OnGotoLobby(true);
    }

    //--------------------------------------------------------------------

    void OnClickedShare()
    {
        if(ValidPanel() == false) {
            return;
        }

        if(SoundManager.GetInstance())
            SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);

        // Without an open Facebook session this only starts the login and returns, so the player
        // has to press share again once logged in.
        if(FacebookManager.GetInstance().SessionOpened == false) {
            FacebookManager.GetInstance().LoginFacebook();
            return;
        }

        FacebookPostMsg Msg = MapDataManager.GetInstance().GetFacebookPost(false);

        // The app title is fixed here; the post's title, message and picture come from
        // MapDataManager.GetFacebookPost(false).
        FacebookManager.GetInstance().RequestBrag("HoneyDay Blitz 2", Msg.Title, Msg.Msg, Msg.Picture);
    }

    //--------------------------------------------------------------------

    void OnClickedChest()
    {
        if(ValidPanel() == false) {
            return;
        }

        // Clicks after the first chest is chosen are ignored until Init resets the selection.
        if(m_iChestSelected >= 0) {
            // 이미 오픈했당
            return ;
        }

        for(int i=0; i<m_trChest.childCount; i++) {
            if(UIButton.current == m_trChest.GetChild(i).FindChild("button").GetComponent<UIButton>()) {
                m_iChestSelected = i;
                break ;
            }
        }

        // If the clicked button belongs to no chest, the selection stays -1 and nothing opens.
        if(m_iChestSelected < 0) {
            return;
        }

        StartCoroutine(Coroutine_WaitChestOpen());
    }

    /// <summary>
    /// Hides the chosen chest's button, plays its opening animation, then grants the bonus item and
    /// shows the reward view.
    /// </summary>
    IEnumerator Coroutine_WaitChestOpen()
    {
        m_trChest.GetChild(m_iChestSelected).FindChild("button").gameObject.SetActive(false);

        AnimationEvent  aniOpen = m_trChest.GetChild(m_iChestSelected).GetChild(1).GetComponent<AnimationEvent>();
        aniOpen.gameObject.SetActive(true);
        aniOpen.RestartAnimation();

        // The wait lasts at least 1 second, after which the end of the animation is polled every
        // 0.2 seconds; an animation ending at 1.1 s is noticed at 1.2 s.
        yield return new WaitForSeconds(1f);

        while(aniOpen.IsAnimationEnd() == false) {
            yield return new WaitForSeconds(0.2f);
        }

        aniOpen.gameObject.SetActive(false);
        {
            // Item Get
            int bonusIndex = ConstantObj.Instance.GetEpisodeBonusItem();
            // The bonus index picks a row of EpisodeClearBonus, and column 0 of that row is the
            // item id granted below.
            int item = ConstantObj.EpisodeClearBonus[bonusIndex, 0];
            switch((ConstantObj.ItemIndexes)item) {
            case ConstantObj.ItemIndexes.Life:
                PlayerData.GetInstance().AddLives(1);
                break;

            case ConstantObj.ItemIndexes.Gold3:
                PlayerData.GetInstance().AddGold(3);
                break;

            case ConstantObj.ItemIndexes.Gold5:
                PlayerData.GetInstance().AddGold(5);
                break;

            // Item ids other than Life, Gold3 and Gold5 go into the inventory as one unit through
            // GameController.AddItem.
            default:
                GameController.GetInstance().AddItem(item, 1);
                break;
            }

            m_trSuccessGet.gameObject.SetActive(true);

            Transform trItem = m_trSuccessGet.FindChild("SuccessGetItem");
            for(int i=0; i<trItem.childCount; i++)
            {
                // The reward icon is chosen by bonusIndex, not by the item id, so the children of
                // SuccessGetItem follow the row order of EpisodeClearBonus.
                trItem.GetChild(i).gameObject.SetActive(bonusIndex == i);
            }

			// The button comes back, but m_iChestSelected stays set, so further clicks still
			// return early.
			m_trChest.GetChild(m_iChestSelected).FindChild("button").gameObject.SetActive(true);
        }

        yield return null;
    }
}
