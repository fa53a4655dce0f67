// Stand-in for the maker's shop popup script and for the store's billing. The shop lists the
// three InApp items (GlobalDefine.InApp_Item_Sku_0..2), each with a PurchasePriceSetter price
// label; a purchase asks BillingStandIn, which answers unpaid unless a test set it paid.
using System.Collections.Generic;
using UnityEngine;

// The store's billing: every purchase is unpaid unless a test sets Paid.
public static class BillingStandIn
{
	// Test hook: true makes purchases paid.
	public static bool Paid;

	public static bool Purchase(string sku)
	{
		System.Console.WriteLine("BILLING " + sku + (Paid ? " paid" : " unpaid"));
		return Paid;
	}
}

// Children: "Item_0".."Item_2", each with "Price" (UILabel + PurchasePriceSetter) and "Button_Buy"
// (PopupButton); "Button_Close" closes the shop. A result shows as a "PopupOk" in the shop.
public class ScriptPopupShopLite : MonoBehaviour
{
	// Gems given by a paid purchase of each item (stand-in amounts).
	private static readonly int[] s_gems = { 100, 500, 1000 };

	private GameObject m_flyTarget;
	private bool m_isBuilt;

	// A shop opened without Link_Label still lists its items.
	private void Start()
	{
		Link_Label(m_flyTarget);
	}

	// target: the object bought items fly to (the gem counter).
	public void Link_Label(GameObject target)
	{
		m_flyTarget = target;
		if (m_isBuilt)
		{
			return;
		}
		m_isBuilt = true;
		string[] skus = { GlobalDefine.InApp_Item_Sku_0, GlobalDefine.InApp_Item_Sku_1, GlobalDefine.InApp_Item_Sku_2 };
		for (int i = 0; i < skus.Length; i++)
		{
			GameObject item = new GameObject("Item_" + i);
			item.transform.SetParent(transform, false);
			FrameworkUi.AddLabel(item.transform, "Name", skus[i] + " (" + s_gems[i] + ")");
			UILabel price = FrameworkUi.AddLabel(item.transform, "Price", string.Empty);
			price.gameObject.AddComponent<PurchasePriceSetter>().Id = i;
			PopupButton buy = FrameworkUi.AddButton(item, "Button_Buy", "Buy", null, null, null);
			buy.m_popup = null;
			string sku = skus[i];
			int gems = s_gems[i];
			buy.m_action = () => Buy(sku, gems);
		}
		FrameworkUi.AddButton(gameObject, "Button_Close", "Close", null, null, null);
	}

	private void Buy(string sku, int gems)
	{
		if (!BillingStandIn.Purchase(sku))
		{
			STM.I.PopupOk(this, transform, "Shop", "Payment not completed");
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("gem", (Net_ST.I.INVEN_GEM + gems).ToString());
		StartCoroutine(Net_ST.I.OFF_Save(data));
		STM.I.PopupOk(this, transform, "Shop", "+" + gems);
	}
}
