// Stand-in for the in-app billing store that DeviceManager.BuyItem calls (not rebuilt): answers unpaid unless a test sets m_bPayForTest.
using UnityEngine;

public class BillingStore
{
	private static BillingStore _instance;

	public bool m_bPayForTest = false;

	public static BillingStore GetInstance()
	{
		if (_instance == null)
		{
			_instance = new BillingStore();
		}
		return _instance;
	}

	public void Buy(int billItem, System.Action<int> onPaid)
	{
		if (m_bPayForTest == false)
		{
			Debug.Log("BillingStore Buy: " + (ConstantObj.BillItems)billItem + " unpaid");
			return;
		}
		Debug.Log("BillingStore Buy: " + (ConstantObj.BillItems)billItem + " paid");
		onPaid(billItem);
	}
}
