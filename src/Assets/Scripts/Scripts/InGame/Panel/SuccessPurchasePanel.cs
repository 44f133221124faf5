/*
 * Confirms a purchase by showing the bought item's icon and name. Both named buttons close the
 * panel, and Init picks the item to display.
 */
using UnityEngine;

public class SuccessPurchasePanel : PanelBase {

    private UISprite m_Icon = null;

    // 선물 아이템 이름 리스트
    private Transform m_trItemNames = null;

    //--------------------------------------------------------------------

    public SuccessPurchasePanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.SuccessPurchase);
        SetExitButton("SuccessPurchaseButtonExit");
        SetExitButton("SuccessPurchase1Btn");

        m_Icon = GameObject.Find("SuccessPurchaseItemIcon").GetComponent<UISprite>();
        m_trItemNames = m_Icon.transform.FindChild("SuccessPurchaseItemNames").transform;
    }

    /// <summary>
    /// _item indexes both m_InventoryItemIcon and the name children; for example, _item 3 copies
    /// icon 3's sprite name and leaves only name child 3 active.
    /// </summary>
    public void Init(int _item)
    {
        m_Icon.spriteName = PanelManager.GetInstance().m_InventoryItemIcon[_item].spriteName;

        for(int i=0; i<m_trItemNames.childCount; i++)
        {            
            m_trItemNames.GetChild(i).gameObject.SetActive(i == _item);
        }
    }
}
