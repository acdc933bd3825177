/*
 * Fills the static text fields when Initailize runs, using Korean strings when
 * Application.systemLanguage reports Korean and English for any other value. Until that call,
 * every field is null.
 */
using UnityEngine;

/// <summary>
/// The game's texts in the device's language: Korean on a Korean device, English elsewhere.
/// </summary>
public static class LocalizationString
{
	public static string yes;
	public static string no;
	public static string restore;
	public static string confirm;
	public static string pay;
	public static string haveItem;
	public static string moreSoul;
	public static string adLimit;
	public static string boughtItem;
	public static string save;
	public static string load;
	/// <summary>
	/// The slot number follows it.
	/// </summary>
	public static string slot;
	public static string slotExplain;
	public static string slotSoulLack;

	/// <summary>
	/// Must run before any field is read; a second call only assigns the same strings again.
	/// </summary>
	public static void Initailize()
	{
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			yes = "예";
			no = "아니오";
			restore = "구매 복원";
			confirm = "확인";
			pay = "모든 아이템을 구매하시겠습니까?";
			haveItem = "모든 아이템을 이미 가지고 있습니다.";
			moreSoul = "상자를 열려면 소울 10개가 필요합니다.";
			adLimit = "광고는 하루에 12번까지 볼 수 있습니다.";
			boughtItem = "모든 아이템을 이미 구매했습니다.";
			save = "저장";
			load = "불러오기";
			slot = "슬롯 ";
			slotExplain = "소울 100개로 이 슬롯을 여시겠습니까?";
			slotSoulLack = "슬롯을 열려면 소울 100개가 필요합니다.";
		}
		else
		{
			yes = "Yes";
			no = "No";
			restore = "Restore purchase";
			confirm = "OK";
			pay = "Buy all items?";
			haveItem = "You already have every item.";
			// The counts 10, 12 and 100 in these texts are literal, written into each string
			// rather than taken from any variable.
			moreSoul = "You need 10 souls to open a box.";
			adLimit = "You can watch up to 12 ads a day.";
			boughtItem = "You have already bought all items.";
			save = "Save";
			load = "Load";
			// The trailing space separates the word from the appended number, giving "Slot 2".
			slot = "Slot ";
			slotExplain = "Unlock this slot for 100 souls?";
			slotSoulLack = "You need 100 souls to unlock a slot.";
		}
	}
}
