/*
 * Tests that play the game by feeding text commands to a GameScene, then check its rendered text
 * screen and the values it saved in PlayerPrefs. Start builds a scene and runs one frame. Play
 * sends commands in order and returns the screen after the last one. Owned counts ownership flags,
 * which are stored as the category name plus an index, set to 1. PlayerPrefs is shared by every
 * test, so each test wipes it first, and later starts inside a test deliberately read what earlier
 * starts saved.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The jobs of the game, played through the example's scene as a player taps them. One class,
/// so the tests run one after another on the engine stand-in's one scene.
/// </summary>
public class GameTests
{
	/// <summary>
	/// The outfit line a fresh start shows, in category order. Later tests reuse it as the outfit a
	/// slot load restores, and, renamed to RightOutfit, as the worn outfit shown beside a random
	/// one.
	/// </summary>
	private const string WORN_AT_FIRST = "Character: Hand none Top Top00 Bottom Bottom00 Horn Horn00 Hair Hair00 Face Face00 Eye none Shoes Shoes00 Leg none Skin Skin00 Wing Wing00";

	/// <summary>
	/// A start of the game; a fresh one forgets what earlier starts saved.
	/// </summary>
	private static GameScene Start(bool fresh)
	{
		// Without the wipe, keys left by earlier tests would carry over and the scene would skip
		// its defaults.
		if (fresh)
		{
			PlayerPrefs.DeleteAll();
		}
		GameScene scene = new GameScene();
		// The first frame runs before any command; the points test relies on it to apply one
		// overdue refill.
		scene.Frame();
		return scene;
	}

	/// <summary>
	/// With no lines this just returns the current screen.
	/// </summary>
	private static string Play(GameScene scene, params string[] lines)
	{
		foreach (string line in lines)
		{
			scene.Do(line);
		}
		return scene.Screen();
	}

	private static int Owned(string category)
	{
		// Scans indices 0 to 49; a missing key reads as 0, so only keys set to exactly 1 count.
		return Enumerable.Range(0, 50).Count(j => PlayerPrefs.GetInt(category + j, 0) == 1);
	}

	private static int Owned()
	{
		// On a fresh start this is 2 + 10×4 + 2 = 44, the baseline the box, ad and purchase tests
		// compare against.
		return GameScene.categories.Sum(c => Owned(c));
	}

	private static void OwnAll()
	{
		foreach (string category in GameScene.categories)
		{
			// Indices 0 to 40 give 41 per category, all inside the 0 to 49 range that Owned scans.
			for (int j = 0; j < 41; j++)
			{
				PlayerPrefs.SetInt(category + j, 1);
			}
		}
	}

	/// <summary>
	/// Whether the item the box dialog reveals is now owned.
	/// </summary>
	private static bool RevealedIsOwned(string screen)
	{
		// The item name splits into a non-digit category and a number, so "GachaItem Top05" gives
		// "Top" and 5. int.Parse drops the leading zero, which yields the key "Top5".
		Match item = Regex.Match(screen, @"GachaItem (\D+)(\d+)");
		return PlayerPrefs.GetInt(item.Groups[1].Value + int.Parse(item.Groups[2].Value), 0) == 1;
	}

	[Fact]
	public void FirstStartSetsDefaultsAndLaterStartFindsWhatWasSaved()
	{
		string screen = Start(true).Screen();
		Assert.Contains(WORN_AT_FIRST, screen);
		Assert.Contains("MainBack: Back00", screen);
		Assert.Equal(new[] { 2, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 2 }, GameScene.categories.Select(c => Owned(c)));
		Assert.Equal(1, PlayerPrefs.GetInt("hasSlot1", 0));
		Assert.Equal(20, PlayerPrefs.GetInt("soulsToTap", 0));
		// Starting without a wipe keeps what the first start saved, so only the dialog text is
		// checked here.
		Assert.Contains("PayText \"Buy all items?\" [PayYes Yes] [PayNo No] [Restore Restore purchase]", Play(Start(false), "Pay"));

		// Values written before a restart are read by the scene: 7 souls, Top03 and Hand01 worn.
		// Wearing Hand01 does not change the Hand ownership count of 2.
		PlayerPrefs.SetInt("souls", 7);
		PlayerPrefs.SetInt("Top", 3);
		PlayerPrefs.SetInt("Hand", 1);
		screen = Start(false).Screen();
		Assert.Contains("Souls \"7\"", screen);
		Assert.Contains("Hand Hand01 Top Top03", screen);
		Assert.Equal(2, Owned("Hand"));
	}

	[Fact]
	public void DressUpListsOwnedItemsWearsAndTakesOffAndKeepsIt()
	{
		GameScene scene = Start(true);
		// Entry 0 is "none" and the dimmed Top04 is unowned. Tapping it (item 5) leaves Top00 on.
		Assert.Contains("Items: 0:none 1:Top00 2:Top01 3:Top02 4:Top03 5:Top04(dimmed)", Play(scene, "menu 1"));
		Assert.Contains("Hand none Top Top00 ", Play(scene, "item 5"));
		Assert.Contains("Hand none Top Top02 ", Play(scene, "item 3"));
		Assert.Contains("Hand none Top none ", Play(scene, "item 0"));
		// Face has no "none" entry, so index 0 is an item.
		Assert.Contains("Items: 0:Face00 1:Face01", Play(scene, "menu 5"));
		Assert.Contains("Items: 0:Back00 1:Back01 2:Back02(dimmed)", Play(scene, "menu 11"));
		// A new start still shows the bare top, so the change was saved.
		Assert.Contains("Hand none Top none ", Start(false).Screen());
	}

	[Fact]
	public void FlipIsKeptAndHideTogglesMenusAndButtons()
	{
		// The flip survives a restart and a second Reverse undoes it.
		Assert.Contains("Character (flipped):", Play(Start(true), "Reverse"));
		GameScene scene = Start(false);
		Assert.Contains("Character (flipped):", scene.Screen());
		Assert.Contains("Character:", Play(scene, "Reverse"));

		string hidden = Play(scene, "Hide");
		// Hiding leaves only the Hide button and removes the menus; a second Hide restores both.
		Assert.Contains("MainBack: Back00 [Hide]" + Environment.NewLine, hidden);
		Assert.DoesNotContain("Menus:", hidden);
		Assert.Contains("[Hide] [Reverse] [ToPoints] [Box] [Ads] [Pay] [Slot1] [Slot2] [Slot3]", Play(scene, "Hide"));
		Assert.Contains("Menus: 0:00Hand", scene.Screen());
	}

	[Fact]
	public void PointsAreTappedAndRefill()
	{
		GameScene scene = Start(true);
		string screen = Play(scene, "ToPoints");
		Assert.Contains("PointBack: points to tap: 20 [ToMain]", screen);
		screen = Play(scene, "soul", "soul");
		Assert.Contains("Souls \"2\"", screen);
		// Each tap adds one soul and removes one from the pool of 20; the countdown reads 39 or 40
		// depending on when the second ticks.
		Assert.Matches("points to tap: 18 TimeRemain \"(39|40)\"", screen);

		// Two refill periods overdue: one point on the first frame, one tappable on the open screen.
		PlayerPrefs.SetString("lastSoulTime", DateTime.Now.AddSeconds(-81).Ticks + string.Empty);
		scene = Start(false);
		// The first frame refills one point, taking the pool from 18 to 19.
		Assert.Equal(19, PlayerPrefs.GetInt("soulsToTap", 0));
		// Opening the point screen adds the second overdue point, fills the pool and sets
		// isSoulFull.
		Assert.Contains("points to tap: 20 [ToMain]", Play(scene, "ToPoints"));
		Assert.Equal(1, PlayerPrefs.GetInt("isSoulFull", 0));
		// Starting from 2 souls, 20 taps give 22 and empty the pool.
		Assert.Contains("Souls \"22\"", Play(scene, Enumerable.Repeat("soul", 20).ToArray()));
		Assert.Contains("points to tap: 0 ", scene.Screen());

		// A refill time in the future resets the pool to full.
		PlayerPrefs.SetString("lastSoulTime", DateTime.Now.AddHours(1).Ticks + string.Empty);
		Assert.Contains("points to tap: 20 ", Play(Start(false), "ToPoints"));
	}

	[Fact]
	public void BackKeyLeavesThePointScreenAndQuitsOnTheMainScreen()
	{
		GameScene scene = Start(true);
		// Back on the point screen returns to the main screen; only back on the main screen sets
		// quit.
		Assert.Contains("MainBack:", Play(scene, "ToPoints", "back"));
		Assert.False(scene.quit);
		Assert.Contains("MainBack:", Play(scene, "ToPoints", "ToMain"));
		Play(scene, "back");
		Assert.True(scene.quit);
	}

	[Fact]
	public void BoxBuysAnUnownedItemForTenPoints()
	{
		// The wipe comes before setting souls, so the start must not wipe again, or the 19 souls
		// would be lost.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("souls", 19);
		GameScene scene = Start(false);
		string screen = Play(scene, "Box");
		Assert.Contains("GachaBack: GachaCloset" + Environment.NewLine, screen);
		// One box costs 10 souls (19 to 9) and adds one owned item (44 to 45).
		Assert.Contains("Souls \"9\"", screen);
		Assert.Equal(45, Owned());
		screen = Play(scene, "wait 1");
		Assert.Contains("GachaBack: GachaItem", screen);
		Assert.True(RevealedIsOwned(screen));

		// With 9 souls a second box is refused and ownership stays at 45.
		Assert.Contains("GachaText \"You need 10 souls to open a box.\" [BoxConfirm OK]", Play(scene, "BoxConfirm", "Box"));
		Assert.Equal(45, Owned());
		Assert.DoesNotContain("GachaBack", Play(scene, "BoxConfirm"));
	}

	[Fact]
	public void BoxAndAdWithEverythingOwnedShowARandomOutfitBesideTheWornOne()
	{
		Start(true);
		OwnAll();
		PlayerPrefs.SetInt("souls", 10);
		GameScene scene = Start(false);
		foreach (string button in new[] { "Box", "Ads" })
		{
			string screen = Play(scene, button);
			Assert.Contains("RandomBack: RandomExplain \"You already have every item.\" [RandomConfirm OK]" + Environment.NewLine, screen);
			Assert.Contains("LeftOutfit: Hand", screen);
			Assert.Contains(WORN_AT_FIRST.Replace("Character", "RightOutfit") + " Back Back00", screen);
			Assert.DoesNotContain("RandomBack", Play(scene, "RandomConfirm"));
		}
		// With everything owned, neither path charges souls or counts an ad.
		Assert.Equal(10, PlayerPrefs.GetInt("souls", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("adsCount", 0));
	}

	[Fact]
	public void FinishedAdGivesAFreeItemUpToTwelveADay()
	{
		GameScene scene = Start(true);
		// A finished ad counts toward the daily limit and grants one item without costing souls.
		Assert.Contains("GachaBack: GachaCloset", Play(scene, "Ads"));
		Assert.Equal(1, PlayerPrefs.GetInt("adsCount", 0));
		Assert.Equal(45, Owned());
		Assert.True(RevealedIsOwned(Play(scene, "wait 1")));

		PlayerPrefs.SetInt("adsCount", 12);
		Assert.Contains("GachaText \"You can watch up to 12 ads a day.\"", Play(scene, "BoxConfirm", "Ads"));
		Assert.Equal(45, Owned());
	}

	[Fact]
	public void PurchaseUnlocksEverythingOnlyWhenPaid()
	{
		GameScene scene = Start(true);
		// Before the product is marked paid, neither buying nor restoring unlocks anything.
		Assert.DoesNotContain("PayBack", Play(scene, "Pay", "PayNo"));
		Assert.DoesNotContain("PayBack", Play(scene, "Pay", "PayYes"));
		Play(scene, "Pay", "Restore");
		Assert.Equal(44, Owned());
		Assert.Equal(0, PlayerPrefs.GetInt("boughtAllItem", 0));

		// Once paid, buying unlocks 264 items and sets the flag; both survive a restart, and Pay
		// then shows a message instead of the dialog.
		StandInStore.MarkPaid("allitems");
		Play(scene, "Pay", "PayYes");
		Assert.Equal(264, Owned());
		Assert.Equal(1, PlayerPrefs.GetInt("boughtAllItem", 0));
		Start(false);
		Assert.Equal(264, Owned());
		string screen = Play(Start(false), "Pay");
		Assert.Contains("GachaText \"You have already bought all items.\"", screen);
		Assert.DoesNotContain("PayBack", screen);

		// The wipe clears the saved unlock, but the store still holds the paid mark, so Restore
		// unlocks again.
		Play(Start(true), "Pay", "Restore");
		Assert.Equal(264, Owned());
	}

	[Fact]
	public void SlotsUnlockForHundredPointsAndSaveAndLoadOutfits()
	{
		GameScene scene = Start(true);
		string screen = Play(scene, "Slot2");
		// Slot 2 starts locked, unlike slot 1, which the first start unlocks.
		Assert.Contains("RandomBack: RandomExplain \"Unlock this slot for 100 souls?\" [SlotLeft Yes] [SlotRight No] SlotMarker", screen);
		Assert.DoesNotContain("RandomBack", Play(scene, "SlotRight"));
		Assert.Contains("GachaText \"You need 100 souls to unlock a slot.\"", Play(scene, "Slot2", "SlotLeft"));
		Assert.Equal(0, PlayerPrefs.GetInt("hasSlot2", 0));

		PlayerPrefs.SetInt("souls", 100);
		scene = Start(false);
		// Unlocking spends exactly 100 souls.
		Assert.Contains("Souls \"0\"", Play(scene, "Slot2", "SlotLeft"));
		Assert.Equal(1, PlayerPrefs.GetInt("hasSlot2", 0));

		Assert.Contains("RandomExplain \"Slot 2\" [SlotLeft Load] [SlotRight Save] SlotMarker", Play(scene, "Slot2"));
		// This saves the outfit and then takes the top off. Reopening the slot does not change the
		// outfit; only Load restores the saved one.
		Play(scene, "SlotRight", "menu 1", "item 0");
		Assert.Contains("Hand none Top none ", Play(scene, "Slot2"));
		Assert.Contains(WORN_AT_FIRST, Play(scene, "SlotLeft"));
	}

	[Fact]
	public void KoreanDeviceGetsKoreanTexts()
	{
		// The culture is restored in finally so later tests still get English texts.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			Assert.Contains("PayText \"모든 아이템을 구매하시겠습니까?\" [PayYes 예] [PayNo 아니오]", Play(Start(true), "Pay"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
