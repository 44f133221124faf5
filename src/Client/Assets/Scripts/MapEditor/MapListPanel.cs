/*
 * Shows map files as a scrolling list of buttons and loads the one clicked. In edit mode the load
 * goes back into the editor; otherwise the panel manager switches to the inventory panel. Each
 * time the panel is enabled, the list is rebuilt from MapDataManager and scrolled once the frame
 * ends. The scroll bar callback deactivates items that lie far outside the view.
 */
using UnityEngine;
using System.Collections;

// -----------------------------------------------------------------------------------
public class MapListPanel : PanelBase
{
	private	static	MapListPanel	_instance;

    private ClickEventButton	m_MapListBtnClose;
	private	GameObject	m_objMapListContainer;
	private Transform	m_trMapListScrollView;
	private	UIPanel		m_panelScrollView;

	public	GameObject	m_pfMapListItem;
	/// <summary>
	/// Vertical spacing of the list items; Awake also uses it to work out how many items fit on a
	/// page.
	/// </summary>
	public	int		m_ItemHeight = 64;
	/// <summary>
	/// Index of the last chosen map. It is reset to 0 on every enable and picks the scroll target.
	/// </summary>
	private	int		m_idxMapList = -1;
    private int     m_itemsPerPageHalf = 1;

	// -----------------------------------------------------------------------------------
	public static MapListPanel	GetInstance()
	{
		if (_instance == null)
		{
			// new instance
			_instance = FindObjectOfType(typeof(MapListPanel)) as MapListPanel;
			if (_instance == null)
			{
				GameObject container = new GameObject("MapListPanel");
				_instance = container.AddComponent<MapListPanel>();
			}
		}
		return _instance;
	}
	
	/// <summary>
	/// In edit mode the panel always counts as valid; otherwise PanelBase decides.
	/// </summary>
	public override bool ValidPanel()
	{
		if (ConstantObj.Instance.m_bEditMode == true)
			return true;
		
		return base.ValidPanel();
	}
	
	// -----------------------------------------------------------------------------------
	void Awake()
	{
		SetPanelType(PanelType.MapList);

        m_MapListBtnClose = GameObject.Find("MapListBtnCancel").GetComponent<ClickEventButton>();
        m_MapListBtnClose.onClick += OnClickedClose;

		m_objMapListContainer = GameObject.Find("MapListContainer");
		m_trMapListScrollView = m_objMapListContainer.transform.Find("MapListScrollView");
		m_panelScrollView = m_trMapListScrollView.GetComponent<UIPanel>();

		UIScrollBar	scroolbar = m_objMapListContainer.transform.Find("MapListScrollBar").GetComponent<UIScrollBar>();
		EventDelegate.Add(scroolbar.onChange, onScrollBar_onChange);

        // For example, a container 448 high with items 64 high gives 7 items per page and a half
        // of 3.
        int itemPerPage = m_objMapListContainer.GetComponent<UIWidget>().height / m_ItemHeight;
        m_itemsPerPageHalf = itemPerPage / 2;
	}
	
	void	OnEnable()
	{
		MakeMapList();
		
		m_idxMapList = 0;

		StartCoroutine(ScrollToMyMapList());
	}

    void OnClickedClose(object _sender=null, ClickEventArgs _arg=null)
    {
		if (ValidPanel() == false)
			return;
		
		if (ConstantObj.Instance.m_bEditMode == true)
			gameObject.SetActive(false);
		else
			PanelManager.GetInstance().ShowHidePanel(m_PanelType, false);
    }
    
    void OnClickedMapList(object _sender=null, ClickEventArgs _arg=null)
    {
		if (ValidPanel() == false)
			return;
		
		// The index stored as button data when the list was built selects the file to load.
		m_idxMapList = (int)_arg.eventData;
		MapDataManager.GetInstance().LoadMapFile(m_idxMapList);
		
		if (ConstantObj.Instance.m_bEditMode == true)
		{
			MapEditorPanel.GetInstance().OnFileLoaded();
			gameObject.SetActive(false);
		}
		else
		{
			PanelManager.GetInstance().ShowHidePanel(m_PanelType, false);
			PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
		}
    }
	
	/// <summary>
	/// Keeps active only the items whose local y lies within one view height of the clip offset
	/// plus the base clip y. For example, with that sum at -200 and a height of 400, items with y
	/// strictly between -600 and 200 stay on.
	/// </summary>
	void onScrollBar_onChange()
	{
		if (ValidPanel() == false)
			return;
		
		float minX = m_panelScrollView.clipOffset.y + m_panelScrollView.baseClipRegion.y;	// x or y ?
		float maxX = minX + m_panelScrollView.GetViewSize().y;
		float minX_alive = minX - m_panelScrollView.GetViewSize().y;
		
		for (int i=0; i<MapDataManager.m_MapFileList.Count; ++i)
		{
			Transform	tr = m_trMapListScrollView.GetChild(i);
			
			tr.gameObject.SetActive(tr.localPosition.y < maxX && tr.localPosition.y > minX_alive);
		}
	}

	/// <summary>
	/// Items are placed m_ItemHeight apart going down; with 64, item 3 sits at y -192.
	/// </summary>
	void MakeMapList()
	{
		ClearList();
		
		MapDataManager.LoadMapList();
		
		for (int i=0; i<MapDataManager.m_MapFileList.Count; ++i)
		{
			GameObject	objItem = NGUITools.AddChild(m_trMapListScrollView.gameObject, m_pfMapListItem);
			ClickEventButton	btnItem = objItem.GetComponent<ClickEventButton>();
			btnItem.data = i;
			btnItem.onClick += OnClickedMapList;

			objItem.GetComponentInChildren<UILabel>().text = MapDataManager.m_MapFileList[i];
			objItem.transform.localPosition = new Vector3(0.0f, (-1 * i * m_ItemHeight), 0.0f);			// hard-corded
		}
	}
	
	void	ClearList()
	{
		for (int i=0; i<m_trMapListScrollView.childCount; ++i)
		{
			Destroy(m_trMapListScrollView.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Waits for the end of the frame so the new items exist before scrolling. The target is the
	/// chosen index or the half-page count, whichever is larger, clamped to the last item; index 0
	/// with a half of 3 springs to item 3. Only the y part of the offset is kept.
	/// </summary>
	IEnumerator ScrollToMyMapList()
	{
		yield return new WaitForEndOfFrame();

		if (m_idxMapList >= 0 && m_trMapListScrollView.childCount > m_idxMapList)
		{
			int iMid = (m_idxMapList > m_itemsPerPageHalf) ? m_idxMapList : m_itemsPerPageHalf;
			if (iMid >= m_trMapListScrollView.childCount)
				iMid = m_trMapListScrollView.childCount - 1;

			Transform	trChild = m_trMapListScrollView.GetChild(iMid);
			Vector3		offset = trChild.InverseTransformPoint(m_trMapListScrollView.position);
			offset.x = offset.z = 0;
			float		spring = 6f;

			SpringPanel.Begin(m_trMapListScrollView.gameObject, offset, spring);
		}

		yield return null;
	}
}
