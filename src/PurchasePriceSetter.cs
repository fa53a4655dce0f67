/*
 * Shows a purchase price on the attached UILabel when Start runs. Prices come from a bundled JSON
 * file, loaded once into a static list shared by every instance, then picked by Id and formatted
 * by language.
 */
using UnityEngine;
using System.Collections.Generic;

// 결제 상품 가격 표시
public class PurchasePriceSetter : MonoBehaviour
{
	protected static List<PriceBox> PriceList = null;
	protected static List<string> PriceList_iOS = null;

	/// <summary>
	/// Row index into PriceList; it must be set to a valid index before Start runs, since -1 is out
	/// of range.
	/// </summary>
	public int Id = -1;

	protected class PriceBox
	{
		public string KRW = string.Empty;
		public string USD = string.Empty;
		public string TAX = string.Empty;
		public string JPE = string.Empty;
	}

	// 패키지 내장 json 파일 읽어들이기
	protected static void LoadPriceInfo()
	{
		SimpleJSON.JSONNode articleInfo = SimpleJSON.JSONNode.Parse(FileIOManager.ReadTextFile("InAppPrice", ".json"));
		var listCount = articleInfo.Count;
		PriceList = new List<PriceBox>(listCount);
		// Entries are added in file order, so an item's position in the JSON array is its Id.
		for (var i=0; i<listCount; ++i)
		{
			PriceList.Add(
				new PriceBox() {
					KRW = articleInfo[i]["Price_KRW"].Value,
					USD = articleInfo[i]["Price_USD"].Value,
					TAX = articleInfo[i]["Price_TAX"].Value,
					JPE = articleInfo[i]["Price_JPE"].Value
				});
		}
	}

	void Start()
	{
		if (PriceList == null)
		{
			LoadPriceInfo();
		}
		string szPrice = string.Empty;

		// Lang_X 0 shows won, 2 shows yen, and any other value falls back to dollars.
		switch (STM.I.Lang_X)
		{
		case 0:
				szPrice = PriceList[Id].KRW + "원";
			break;
		case 2:
				szPrice = PriceList[Id].JPE + " 円";
			break;
		default:
				szPrice = "$ " + PriceList[Id].USD;
			break;
		}

		GetComponent<UILabel>().text = szPrice;
	}
}
