/*
 * Runs a dress-up screen in which a character is built from twelve layered parts, each shown from
 * one of several sprites. Every part is addressed by one index, its tag, shared by the menu
 * buttons, the sprite, position and image arrays and the PlayerPrefs keys, so those lists must
 * stay in the same order. A timed pool of tappable points feeds a persistent soul count. Souls are
 * spent on random unlocks of locked items and on buying outfit save slots, and a purchase path and
 * a rewarded-ad path unlock items too. All progress, including the worn item per part, unlocks,
 * slots, rotation and refill timing, lives in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class MainScript : MonoBehaviour
{
	/// <summary>
	/// Main dressing screen. Awake also takes its Image as the worn sprite of the last part, Back,
	/// so changing the background changes this object's own image.
	/// </summary>
	public GameObject mainBack;
	/// <summary>
	/// Point-collecting screen. Update checks whether it is active to decide if a refilled point
	/// also appears as a button right away, and the Android back key returns from it instead of
	/// quitting.
	/// </summary>
	public GameObject pointBack;
	/// <summary>
	/// Shared dialog used both for draw results and for plain messages (not enough souls, daily ad
	/// limit, already bought, not enough souls for a slot).
	/// </summary>
	public GameObject gachaBack;
	/// <summary>
	/// Outfit comparison panel. Its child 4 and child 5 each hold one Image per part, found by part
	/// name, and child 6 is shown only when a save slot is opened.
	/// </summary>
	public GameObject randomBack;
	public GameObject payBack;
	public Image gachaItem;
	/// <summary>
	/// Shown for one second before showItem reveals the drawn item; boxClick and randomItem hide it
	/// until then.
	/// </summary>
	public GameObject gachaConfirm;
	public GameObject gachaCloset;
	public Text gachaText;

	/// <summary>
	/// Parent of the tappable point buttons; its children are destroyed and rebuilt whenever the
	/// point screen is opened or left.
	/// </summary>
	public RectTransform soulsArea;
	public Image fadeImage;

	public RectTransform menusScroll;
	/// <summary>
	/// Found in Awake as the first child of the scroll's first child, and sized to fit the buttons
	/// placed in it.
	/// </summary>
	private RectTransform menusContent;
	public RectTransform itemsScroll;
	private RectTransform itemsContent;
	public Image itemPref;
	public RectTransform soulPref;
	/// <summary>
	/// Outer index is the part tag. These are the icons shown in the item list and in the draw
	/// result.
	/// </summary>
	private Sprite[][] menuSprites;
	/// <summary>
	/// Worn sprites, outer index is the part tag and inner index the item number saved in
	/// PlayerPrefs.
	/// </summary>
	private Sprite[][] itemSprites;

	public RectTransform character;
	public Image cWing, cSkin, cLeg, cShoes, cEye, cFace, cHair, cHorn, cBottom, cTop, cHand;
	public Sprite clearImage;

	/// <summary>
	/// Extra controls hidden and shown together with both scroll lists by hideClick.
	/// </summary>
	public GameObject[] buttons;

	/// <summary>
	/// Mirrors the "isSoulFull" key. While false, Update keeps adding points on a timer; while
	/// true, the timer stops.
	/// </summary>
	private bool isSoulFull;
	/// <summary>
	/// DateTime ticks at which the current refill period started, mirrored as a string in the
	/// "lastSoulTime" key.
	/// </summary>
	private long lastSoulTime;
	/// <summary>
	/// Cap on the number of points waiting to be tapped ("soulsToTap"); a fresh install starts at
	/// this value.
	/// </summary>
	private const int SOUL_MAX = 20;
	/// <summary>
	/// One point per 400000000 ticks. At 10000000 ticks per second that is a point every 40
	/// seconds.
	/// </summary>
	private const long SOUL_UP_TIME = 400000000;
	public Text timeRemain;
	public Text soulText;

	public InAppScript inApp;

	public Text yesText; 
	public Text noText;
	public Text restoreText;
	public Text gachaConfirmText;
	public Text randomExplainText;
	public Text randomConfirmText;
	public Text slotRightText;
	public Text slotLeftText;
	public Text payText;
	public Button payRestore;

	enum sEffect
	{
		menuTap,
		itemTap,
		switchTap
	}

	/// <summary>
	/// Target Image per part tag, filled in Awake in the same order as menuString.
	/// </summary>
	private Image[] characterImages;
	/// <summary>
	/// Anchored position per part tag and item number. itemClick, slotButtonClick and
	/// randomBackActive read it at the same indices as itemSprites, so each array needs at least as
	/// many entries as its part has sprites.
	/// </summary>
	private PositionInfo[][] itemPositions;
	public GameObject noDestroyPrefab;
	private NoDestroyScript noDestroyScript;

	/// <summary>
	/// Entry n is where Wing sprite n is anchored on the character; the other position arrays below
	/// follow the same rule for their parts.
	/// </summary>
	private PositionInfo[] wingPositions = new PositionInfo[]{
		new PositionInfo(221, -428),
		new PositionInfo(230, -420),
		new PositionInfo(219, -379),
		new PositionInfo(144, -355),
		new PositionInfo(387, -202),
		new PositionInfo(169, -333),
		new PositionInfo(142, -515),
		new PositionInfo(170, -430),
		new PositionInfo(145, -368),
		new PositionInfo(158, -389),
		new PositionInfo(113, -384),
		new PositionInfo(73, -440),
		new PositionInfo(134, -326),
		new PositionInfo(164, -410),
		new PositionInfo(114, -370),
		new PositionInfo(152, -399),
		new PositionInfo(181, -423),
		new PositionInfo(179, -399),
		new PositionInfo(128, -368),
		new PositionInfo(103, -347),
		new PositionInfo(140, -212)
	};

	private PositionInfo[] skinPositions = new PositionInfo[]{
		new PositionInfo(239, -260),
		new PositionInfo(239, -260),
		new PositionInfo(239, -260),
		new PositionInfo(239, -260),
		new PositionInfo(239, -260),
		new PositionInfo(239, -259),
		new PositionInfo(239, -260),
		new PositionInfo(239, -260)
	};

	private PositionInfo[] legPositions = new PositionInfo[]{
		new PositionInfo(247, -717),
		new PositionInfo(246, -767),
		new PositionInfo(247, -729),
		new PositionInfo(247, -606),
		new PositionInfo(246, -681),
		new PositionInfo(360, -757),
		new PositionInfo(249, -720),
		new PositionInfo(247, -726),
		new PositionInfo(247, -724),
		new PositionInfo(246, -733),
		new PositionInfo(268, -671),
		new PositionInfo(271, -713),
		new PositionInfo(359, -687),
		new PositionInfo(248, -661),
		new PositionInfo(276, -661),
		new PositionInfo(276, -672),
		new PositionInfo(268, -679),
		new PositionInfo(272, -712),
		new PositionInfo(260, -680)
	};

	private PositionInfo[] shoesPositions = new PositionInfo[]{
		new PositionInfo(245, -786),
		new PositionInfo(245, -773),		
		new PositionInfo(246, -780),
		new PositionInfo(226, -774),
		new PositionInfo(246, -754),
		new PositionInfo(247, -726),
		new PositionInfo(247, -741),

		new PositionInfo(247, -770),
		new PositionInfo(247, -780),
		new PositionInfo(247, -785),
		new PositionInfo(245, -792),
		new PositionInfo(243, -763),
		new PositionInfo(249, -781),
		new PositionInfo(245, -775),
		new PositionInfo(247, -723),
		new PositionInfo(241, -779),
		new PositionInfo(246, -775),
		new PositionInfo(247, -777),
		new PositionInfo(246, -736),
		new PositionInfo(247, -778),
		new PositionInfo(246, -720),
		new PositionInfo(247, -768),
		new PositionInfo(246, -774),
		new PositionInfo(247, -765),
		new PositionInfo(245, -759)
	};

	private PositionInfo[] eyePositions = new PositionInfo[]{
		new PositionInfo(264, -358),
		new PositionInfo(259, -381),
		new PositionInfo(261, -370),
		new PositionInfo(287, -405),
		new PositionInfo(358, -433),
		new PositionInfo(439, -400),

		new PositionInfo(280, -426),
		new PositionInfo(277, -428),
		new PositionInfo(254, -386),
		new PositionInfo(272, -423),
		new PositionInfo(428, -399),
		new PositionInfo(430, -398),
		new PositionInfo(263, -394),
		new PositionInfo(262, -392),
		new PositionInfo(366, -432),
		new PositionInfo(285, -432),
		new PositionInfo(313, -394),
		new PositionInfo(263, -395),
		new PositionInfo(263, -395)
	};

	private PositionInfo[] facePositions = new PositionInfo[]{
		new PositionInfo(272, -382),
		new PositionInfo(265, -378),
		new PositionInfo(271, -373),
		new PositionInfo(267, -372),
		new PositionInfo(266, -382),
		new PositionInfo(262, -384),
		new PositionInfo(263, -376),
		new PositionInfo(263, -380),
		new PositionInfo(268, -380),
		new PositionInfo(273, -385),
		new PositionInfo(268, -368),
		new PositionInfo(268, -386),
		new PositionInfo(291, -401),
		new PositionInfo(268, -380),
		new PositionInfo(274, -383),
		new PositionInfo(268, -376),
		new PositionInfo(270, -373),
		new PositionInfo(269, -381),
		new PositionInfo(272, -387),
		new PositionInfo(264, -374),
		new PositionInfo(268, -381),
		new PositionInfo(274, -378),
		new PositionInfo(266, -377),
		new PositionInfo(275, -368),
		new PositionInfo(269, -374),
		new PositionInfo(265, -376),
		new PositionInfo(274, -369),
		new PositionInfo(274, -384),
		new PositionInfo(270, -376),
		new PositionInfo(277, -388),
		new PositionInfo(277, -384)
	};

	private PositionInfo[] hairPositions = new PositionInfo[]{
		new PositionInfo(224, -252),
		new PositionInfo(224, -233),
		new PositionInfo(242, -230),
		new PositionInfo(230, -254),
		new PositionInfo(197, -254),
		new PositionInfo(214, -217),

		new PositionInfo(241, -250),
		new PositionInfo(204, -259),
		new PositionInfo(250, -227),
		new PositionInfo(247, -253),
		new PositionInfo(246, -250),
		new PositionInfo(227, -246),
		new PositionInfo(240, -253),
		new PositionInfo(223, -258),
		new PositionInfo(193, -246),
		new PositionInfo(245, -256),
		new PositionInfo(211, -247),
		new PositionInfo(248, -255),
		new PositionInfo(218, -257),
		new PositionInfo(182, -253),
		new PositionInfo(239, -250),
		new PositionInfo(247, -217),
		new PositionInfo(239, -260),
		new PositionInfo(239, -258),
		new PositionInfo(217, -213),
		new PositionInfo(222, -249),
		new PositionInfo(195, -260),
		new PositionInfo(173, -259),
		new PositionInfo(211, -255),
		new PositionInfo(250, -257),
		new PositionInfo(196, -260),
		new PositionInfo(241, -199),
		new PositionInfo(239, -247),
		new PositionInfo(178, -260)
	};

	private PositionInfo[] hornPositions = new PositionInfo[]{
		new PositionInfo(283, -199),
		new PositionInfo(232, -199),
		new PositionInfo(369, -278),
		new PositionInfo(218, -190),
		new PositionInfo(369, -302),
		new PositionInfo(232, -170),

		new PositionInfo(135, -301),
		new PositionInfo(329, -237),
		new PositionInfo(276, -250),
		new PositionInfo(235, -220),
		new PositionInfo(198, -232),
		new PositionInfo(168, -121),
		new PositionInfo(168, -121),
		new PositionInfo(168, -121),
		new PositionInfo(251, -143),
		new PositionInfo(220, -289),
		new PositionInfo(359, -228),
		new PositionInfo(206, -147),
		new PositionInfo(293, -223),
		new PositionInfo(275, -236),
		new PositionInfo(242, -180),
		new PositionInfo(227, -292),
		new PositionInfo(246, -180),
		new PositionInfo(225, -166),
		new PositionInfo(251, -143),
		new PositionInfo(354, -196),
		new PositionInfo(297, -236),
		new PositionInfo(169, -142),
		new PositionInfo(204, -157),
		new PositionInfo(192, -209)
	};

	private PositionInfo[] bottomPositions = new PositionInfo[]{
		new PositionInfo(277, -611),
		new PositionInfo(265, -609),
		new PositionInfo(278, -586),
		new PositionInfo(261, -605),
		new PositionInfo(259, -595),
		new PositionInfo(264, -580),
		new PositionInfo(265, -609),

		new PositionInfo(265, -599),
		new PositionInfo(266, -602),
		new PositionInfo(275, -605),
		new PositionInfo(263, -604),
		new PositionInfo(252, -581),
		new PositionInfo(252, -581),
		new PositionInfo(235, -581),
		new PositionInfo(273, -602),
		new PositionInfo(261, -594),
		new PositionInfo(274, -603),
		new PositionInfo(265, -599),
		new PositionInfo(264, -604),
		new PositionInfo(245, -588),
		new PositionInfo(246, -595),
		new PositionInfo(278, -586),
		new PositionInfo(274, -588),
		new PositionInfo(265, -614),
		new PositionInfo(264, -608),
		new PositionInfo(269, -604)
	};

	private PositionInfo[] topPositions = new PositionInfo[]{
		new PositionInfo(244, -470),
		new PositionInfo(245, -474),
		new PositionInfo(246, -460),
		new PositionInfo(228, -469),
		new PositionInfo(268, -469),
		new PositionInfo(240, -467),

		new PositionInfo(237, -466),
		new PositionInfo(246, -467),
		new PositionInfo(246, -465),
		new PositionInfo(248, -468),
		new PositionInfo(235, -463),
		new PositionInfo(252, -470),
		new PositionInfo(245, -468),
		new PositionInfo(223, -466),
		new PositionInfo(227, -455),
		new PositionInfo(269, -475),
		new PositionInfo(242, -470),
		new PositionInfo(252, -470),
		new PositionInfo(252, -461),
		new PositionInfo(252, -461),
		new PositionInfo(275, -466),
		new PositionInfo(240, -464),
		new PositionInfo(297, -475),
		new PositionInfo(246, -475),
		new PositionInfo(247, -473),
		new PositionInfo(248, -465),
		new PositionInfo(232, -477),
		new PositionInfo(247, -466),
		new PositionInfo(243, -464),
		new PositionInfo(222, -451),
		new PositionInfo(230, -471),
		new PositionInfo(296, -451),
		new PositionInfo(249, -469),
		new PositionInfo(221, -469),
		new PositionInfo(244, -462),
		new PositionInfo(245, -475),
		new PositionInfo(277, -468),
		new PositionInfo(247, -471),
		new PositionInfo(262, -472),
		new PositionInfo(217, -462),
		new PositionInfo(236, -467)
	};

	private PositionInfo[] handPositions = new PositionInfo[]{
		new PositionInfo(313, -618),
		new PositionInfo(413, -654),
		new PositionInfo(228, -587),

		new PositionInfo(281, -631),
		new PositionInfo(124, -512),
	};

	/// <summary>
	/// Every background item is placed at the origin.
	/// </summary>
	private PositionInfo[] backPositions = new PositionInfo[]{
		new PositionInfo(0, 0),
		new PositionInfo(0, 0),
		new PositionInfo(0, 0),

		new PositionInfo(0, 0),
		new PositionInfo(0, 0),
	};
	
	/// <summary>
	/// Part names in tag order. Each name is both the PlayerPrefs key of the worn item (for example
	/// "Hair") and the prefix of the per-item unlock keys (for example "Hair3"), and it names the
	/// per-part Images inside the comparison panel.
	/// </summary>
	private string[] menuString = new string[]
	{
		"Hand",
		"Top",
		"Bottom",
		"Horn",
		"Hair",
		"Face",
		"Eye",
		"Shoes",
		"Leg",
		"Skin",
		"Wing",
		"Back"
	};

	/// <summary>
	/// Loads every sprite folder, builds the parallel per-part arrays, creates one menu button per
	/// menu sprite, seeds PlayerPrefs on first run, restores the point timer, dresses the character
	/// and sets localized labels. It must finish before any button handler runs, because every
	/// handler indexes the arrays built here.
	/// </summary>
	void Awake()
	{
		// One menu button is made per sprite in this folder, and button i opens part tag i, so
		// these sprites must be ordered like menuString.
		Sprite[] menus = Resources.LoadAll<Sprite>("MenuItems");
		Sprite[] hands = Resources.LoadAll<Sprite>("Hand");
		Sprite[] handsIcon = Resources.LoadAll<Sprite>("Handicon");
		Sprite[] tops = Resources.LoadAll<Sprite>("Top");
		Sprite[] topsIcon = Resources.LoadAll<Sprite>("Topicon");
		Sprite[] bottoms = Resources.LoadAll<Sprite>("Bottom");
		Sprite[] bottomsIcon = Resources.LoadAll<Sprite>("Bottomicon");
		Sprite[] horns = Resources.LoadAll<Sprite>("Horn");
		Sprite[] hornsIcon = Resources.LoadAll<Sprite>("Hornicon");
		Sprite[] hairs = Resources.LoadAll<Sprite>("Hair");
		Sprite[] hairsIcon = Resources.LoadAll<Sprite>("Hairicon");
		Sprite[] faces = Resources.LoadAll<Sprite>("Face");
		Sprite[] facesIcon = Resources.LoadAll<Sprite>("Faceicon");
		Sprite[] eyes = Resources.LoadAll<Sprite>("Eye");
		Sprite[] eyesIcon = Resources.LoadAll<Sprite>("Eyeicon");
		Sprite[] shoes = Resources.LoadAll<Sprite>("Shoes");
		Sprite[] shoesIcon = Resources.LoadAll<Sprite>("Shoesicon");
		Sprite[] legs = Resources.LoadAll<Sprite>("Leg");
		Sprite[] legsIcon = Resources.LoadAll<Sprite>("Legicon");
		Sprite[] skins = Resources.LoadAll<Sprite>("Skin");
		Sprite[] skinsIcon = Resources.LoadAll<Sprite>("Skinicon");
		Sprite[] wings = Resources.LoadAll<Sprite>("Wing");
		Sprite[] wingsIcon = Resources.LoadAll<Sprite>("Wingicon");
		Sprite[] backs = Resources.LoadAll<Sprite>("Back");
		Sprite[] backsIcon = Resources.LoadAll<Sprite>("Backicon");

		// Each row here, in itemSprites, characterImages and itemPositions is selected by the same
		// tag; reordering one list without the others would dress the wrong part.
		this.menuSprites = new Sprite[][]
		{
			handsIcon,
			topsIcon,
			bottomsIcon,
			hornsIcon,
			hairsIcon,
			facesIcon,
			eyesIcon,
			shoesIcon,
			legsIcon,
			skinsIcon,
			wingsIcon,
			backsIcon
		};

		this.itemSprites = new Sprite[][]
		{
			hands,
			tops,
			bottoms,
			horns,
			hairs,
			faces,
			eyes,
			shoes,
			legs,
			skins,
			wings,
			backs
		};

		characterImages = new Image[]
		{
			this.cHand,
			this.cTop,
			this.cBottom,
			this.cHorn,
			this.cHair,
			this.cFace,
			this.cEye,
			this.cShoes,
			this.cLeg,
			this.cSkin,
			this.cWing,
			this.mainBack.GetComponent<Image>()
		};

		this.itemPositions = new PositionInfo[][]
		{
			handPositions,
			topPositions,
			bottomPositions,
			hornPositions,
			hairPositions,
			facePositions,
			eyePositions,
			shoesPositions,
			legPositions,
			skinPositions,
			wingPositions,
			backPositions
		};
		
		// The scroll content is the first child of the scroll's first child; the item list is
		// looked up the same way.
		this.menusContent = menusScroll.GetChild(0).GetChild(0).GetComponent<RectTransform>();
		this.itemsContent = itemsScroll.GetChild(0).GetChild(0).GetComponent<RectTransform>();

		Vector2 sizeDelta = this.menusContent.sizeDelta;
		// Each menu button takes 100 units, so 12 menu sprites give a content height of 1200.
		sizeDelta.y = menus.Length * 100;
		this.menusContent.sizeDelta = sizeDelta;

		for (int i = 0; i < menus.Length; i++)
		{
			Image image = UnityEngine.Object.Instantiate<Image>(this.itemPref);
			image.transform.SetParent(this.menusContent.transform, false);

			Vector2 localPosition = image.rectTransform.localPosition;
			// Buttons stack downward 100 units apart with a 4 unit top margin; button 2 sits at
			// -204.
			localPosition.y = i * -100 - 4;
			image.rectTransform.localPosition = localPosition;

			image.sprite = menus[i];

            // A copy is captured because a C# for loop shares one variable across iterations, so
            // capturing i would give every button the final count.
            int tag = i;
            image.GetComponent<Button>().onClick.AddListener(delegate
            {
                this.menuClick(tag);
            });
		}

		// First run only. Hand, Eye and Leg get no worn-item key here, so setCharacter reads its
		// default of -1 and starts those parts cleared.
		if (!PlayerPrefs.HasKey("init"))
		{
			PlayerPrefs.SetInt("Top", 0);
			PlayerPrefs.SetInt("Bottom", 0);
			PlayerPrefs.SetInt("Horn", 0);
			PlayerPrefs.SetInt("Hair", 0);
			PlayerPrefs.SetInt("Face", 0);
			PlayerPrefs.SetInt("Shoes", 0);
			PlayerPrefs.SetInt("Skin", 0);
			PlayerPrefs.SetInt("Wing", 0);
			PlayerPrefs.SetInt("Back", 0);
			PlayerPrefs.SetInt("init", 1);

			PlayerPrefs.SetInt("soulsToTap", SOUL_MAX);
			PlayerPrefs.SetInt("isSoulFull", 1);

			// Hand items 0 and 1 start unlocked.
			for (int i = 0; i < 2; i++)
			{
				PlayerPrefs.SetInt(menuString[0] + i, 1);
			}
			// Every part from Top through Wing, indices 1 to 10, starts with items 0 to 3
			// unlocked, for example "Top0" to "Top3".
			for (int i = 1; i < menuString.Length - 1; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					PlayerPrefs.SetInt(menuString[i] + j, 1);
				}
			}
			// Back items 0 and 1 start unlocked.
			for (int i = 0; i < 2; i++)
			{
				PlayerPrefs.SetInt(menuString[menuString.Length - 1] + i, 1);
			}

			// Slot 1 is owned from the start; other slots are bought in slotYes.
			PlayerPrefs.SetInt("hasSlot" + 1, 1);
		}
		// After the full purchase, every item up to the current sprite count of each part is
		// unlocked again on each start.
		if(PlayerPrefs.GetInt("boughtAllItem", 0) == 1)
		{
			for (int i = 0; i < menuString.Length; i++)
			{
				for (int j = 0; j < itemSprites[i].Length; j++)
				{
					PlayerPrefs.SetInt(menuString[i] + j, 1);
				}
			}
		}

		// A full pool restarts its timer at now, so time spent while full never counts toward
		// refills.
		isSoulFull = PlayerPrefs.GetInt("isSoulFull", 0) != 0;
		if(isSoulFull)
		{
			PlayerPrefs.SetInt("soulsToTap", SOUL_MAX);
			timeRemain.gameObject.SetActive(false);
			PlayerPrefs.SetString("lastSoulTime", DateTime.Now.Ticks + string.Empty);
		}
		// Ticks do not fit in an int, so the value is kept as a string and parsed back to a long.
		lastSoulTime = Convert.ToInt64(PlayerPrefs.GetString("lastSoulTime", DateTime.Now.Ticks + string.Empty));
		soulText.text = PlayerPrefs.GetInt("souls", 0) + string.Empty;

		if (!isSoulFull)
		{
			// A stored time later than now, for example after the device clock was moved back,
			// would stall the refill. The pool is reset to full, marked full, and the timestamp set
			// to now instead.
			if (lastSoulTime > DateTime.Now.Ticks)
			{
				PlayerPrefs.SetInt("soulsToTap", SOUL_MAX);
				isSoulFull = true;
				PlayerPrefs.SetInt("isSoulFull", 1);
				lastSoulTime = DateTime.Now.Ticks;
				timeRemain.gameObject.SetActive(false);
				PlayerPrefs.SetString("lastSoulTime", DateTime.Now.Ticks + string.Empty);
			}
		}

		// Runs before the rotation and labels are applied; it only depends on the arrays built
		// above.
		setCharacter();

		// The saved value is 0 or 180, written by reverseClick, and is put back into the same
		// rotation field it toggles.
		var charRotation = character.localRotation;
		charRotation.y = PlayerPrefs.GetInt("rotate", 0);
		character.localRotation = charRotation;

		LocalizationString.Initailize();
		yesText.text = LocalizationString.yes;
		noText.text = LocalizationString.no;
		restoreText.text = LocalizationString.restore;
		gachaConfirmText.text = LocalizationString.confirm;
		randomExplainText.text = LocalizationString.haveItem;
		randomConfirmText.text = LocalizationString.confirm;
		payText.text = LocalizationString.pay;

		fadeEffect();

		// Reuses a "NoDestroy" object left from an earlier scene load, and otherwise creates one
		// and keeps it across loads, so one instance exists after the scene is reloaded.
		GameObject go = GameObject.Find("NoDestroy");
		Debug.Log(go);
		if (go == null)
		{
			go = Instantiate<GameObject>(noDestroyPrefab);
			go.name = "NoDestroy";
			noDestroyScript = go.GetComponent<NoDestroyScript>();
			DontDestroyOnLoad(go);
		}
		else
		{
			noDestroyScript = go.GetComponent<NoDestroyScript>();
		}
	}

	void fadeEffect()
	{
		fadeImage.gameObject.SetActive(true);
	}



	/// <summary>
	/// Applies the saved worn item of every part to the character, clearing parts whose saved value
	/// is negative.
	/// </summary>
	void setCharacter()
	{
		// Back is never left cleared: a stored -1, for example loaded from a slot, is turned into
		// item 0 before the loop.
		if (PlayerPrefs.GetInt(menuString[menuString.Length - 1], 0) == -1)
		{
			PlayerPrefs.SetInt(menuString[menuString.Length - 1], 0);
		}

		for (int i = 0; i < menuString.Length; i++)
		{
			int itemNumber = PlayerPrefs.GetInt(menuString[i], -1);
			if (itemNumber >= 0)
			{
				itemClick(i, itemNumber, false);
			}
			else
			{
				clearClick(i, false);
			}
		}
	}

	/// <summary>
	/// Rebuilds the item list for one part: an optional clear button first, then one button per
	/// icon, with locked items dimmed and not clickable.
	/// </summary>
	void menuClick(int tag)
	{
		// Destroy takes effect at the end of the frame, so childCount and the child indices stay
		// stable while this loop runs.
		for (int i = 0; i < this.itemsContent.childCount; i++)
		{
			Destroy(this.itemsContent.GetChild(i).gameObject);
		}
		int clearItem = 0;
		switch (tag)
		{
		// Only these parts can be removed. Face (5), Skin (9) and Back (11) get no clear button,
		// matching the rule that those parts always show something.
		case 0:		case 1:		case 2:		case 3:		case 4:		case 6:		case 7:		case 8:		case 10:
			{
				Image image = UnityEngine.Object.Instantiate<Image>(this.itemPref);
				image.transform.SetParent(this.itemsContent.transform, false);
				Vector2 localPosition = image.rectTransform.localPosition;
				localPosition.y = -4f;
				image.rectTransform.localPosition = localPosition;
				image.sprite = clearImage;

				image.GetComponent<Button>().onClick.AddListener(delegate ()
				{
					this.clearClick(tag, true);
				});
				clearItem = 1;
				break;
			}
		}

		Sprite[] sprites = this.menuSprites[tag];
		// With a clear button and 4 icons the content is (4 + 1) * 100 = 500 high, and icon 0 sits
		// at -104.
		this.itemsContent.sizeDelta = new Vector2(itemsContent.sizeDelta.x, ((sprites.Length + clearItem) * 100));
		for (int i = 0; i < sprites.Length; i++)
		{
			Image image = UnityEngine.Object.Instantiate<Image>(this.itemPref);
			image.transform.SetParent(this.itemsContent.transform, false);
			Vector2 localPosition = image.rectTransform.localPosition;
			localPosition.y = (i + clearItem) * -100 - 4;
			image.rectTransform.localPosition = localPosition;
			image.sprite = sprites[i];
			// The key is part name plus item number, for example "Horn2"; 1 means unlocked.
			if (PlayerPrefs.GetInt(menuString[tag] + i, 0) == 1)
			{
                int itemNum = i;
                image.GetComponent<Button>().onClick.AddListener(delegate ()
				{
					this.itemClick(tag, itemNum, true);
				});
			}
			else
			{
				Color color = image.color;
				color.a = 0.5f;
				image.color = color;
				image.GetComponent<Button>().enabled = false;
			}
		}

    }

	/// <summary>
	/// Puts item number on the part's Image, sizes it to the sprite, anchors it from itemPositions
	/// and saves the choice as the worn item.
	/// </summary>
	void itemClick(int tag, int number, bool isPlaySound)
	{
		characterImages[tag].sprite = itemSprites[tag][number];
		// Native size also undoes the zero size set by clearClick, which is how a cleared part
		// becomes visible again.
		characterImages[tag].SetNativeSize();
		RectTransform rect = characterImages[tag].GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(itemPositions[tag][number].x, itemPositions[tag][number].y);
		PlayerPrefs.SetInt(menuString[tag], number);

		if (isPlaySound)
		{
			
		}
	}

	/// <summary>
	/// Hides a part by shrinking its Image to zero size rather than disabling it, and saves -1 as
	/// the worn item.
	/// </summary>
	void clearClick(int tag, bool isPlaySound)
	{
		RectTransform rect = characterImages[tag].GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(0, 0);
		PlayerPrefs.SetInt(menuString[tag], -1);

		if (isPlaySound)
		{

		}
	}

	/// <summary>
	/// Flips the character between the 0 and 180 values and saves the choice. The slot and random
	/// panels read the same value to decide which side shows which outfit.
	/// </summary>
	public void reverseClick()
	{
		var charRotation = character.localRotation;
		if (charRotation.y == 0)
		{
			charRotation.y = 180;
			PlayerPrefs.SetInt("rotate", 180);
		}
		else
		{
			charRotation.y = 0;
			PlayerPrefs.SetInt("rotate", 0);
		}
		character.localRotation = charRotation;
	}

	/// <summary>
	/// Shows or hides both lists and every extra button together, using the menu list's current
	/// state as the switch.
	/// </summary>
	public void hideClick()
	{
		if (menusScroll.gameObject.activeSelf)
		{
			menusScroll.gameObject.SetActive(false);
			itemsScroll.gameObject.SetActive(false);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].SetActive(false);
			}
		}
		else
		{
			menusScroll.gameObject.SetActive(true);
			itemsScroll.gameObject.SetActive(true);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Opens the point screen with one button per waiting point, placed at random inside a 540 by
	/// 600 area around the centre, and re-applies the worn items.
	/// </summary>
	public void soulButtonClick()
	{
		for (int i = 0; i < soulsArea.childCount; i++)
		{
			Destroy(soulsArea.GetChild(i).gameObject);
		}

		int soulsToTap = PlayerPrefs.GetInt("soulsToTap", 0);
		for (int i = 0; i < soulsToTap; i++)
		{
			var soulButton = Instantiate<RectTransform>(soulPref);
			soulButton.SetParent(soulsArea, false);
			Vector2 localPosition = soulButton.localPosition;
			localPosition.x = UnityEngine.Random.Range(-270f, 270f);
			localPosition.y = UnityEngine.Random.Range(-300f, 300f);
			soulButton.localPosition = localPosition;
			soulButton.GetComponent<Button>().onClick.AddListener(() => soulClick(soulButton));
		}

		if (isSoulFull)
		{
			timeRemain.gameObject.SetActive(false);
		}
		else
		{
			timeRemain.gameObject.SetActive(true);
		}

		pointBack.SetActive(true);
		mainBack.SetActive(false);

		// Same pass as setCharacter's loop, without its Back correction.
		for (int i = 0; i < menuString.Length; i++)
		{
			int itemNumber = PlayerPrefs.GetInt(menuString[i], -1);
			if (itemNumber >= 0)
			{
				itemClick(i, itemNumber, false);
			}
			else
			{
				clearClick(i, false);
			}
		}
	}

	/// <summary>
	/// Adds one soul, uses up one waiting point and removes its button.
	/// </summary>
	public void soulClick(RectTransform soulButton)
	{
		PlayerPrefs.SetInt("souls", PlayerPrefs.GetInt("souls", 0) + 1);

		int soulsToTap = PlayerPrefs.GetInt("soulsToTap", 0);
		// Tapping the first point out of a full pool starts the refill timer from now and shows
		// the countdown.
		if (soulsToTap == SOUL_MAX)
		{
			lastSoulTime = DateTime.Now.Ticks;
			PlayerPrefs.SetString("lastSoulTime", DateTime.Now.Ticks + string.Empty);
			isSoulFull = false;
			PlayerPrefs.SetInt("isSoulFull", 0);
			timeRemain.gameObject.SetActive(true);
		}

		// The pool is only decremented, so 20 waiting points become 19 and Update refills from
		// there.
		PlayerPrefs.SetInt("soulsToTap", soulsToTap - 1);

		soulText.text = PlayerPrefs.GetInt("souls", 0) + string.Empty;
		Destroy(soulButton.gameObject);
	}

	/// <summary>
	/// Returns to the main screen; the point buttons are destroyed and rebuilt from "soulsToTap"
	/// the next time the point screen opens.
	/// </summary>
	public void toMainButtonClick()
	{
		mainBack.SetActive(true);
		pointBack.SetActive(false);

		for (int i = 0; i < soulsArea.childCount; i++)
		{
			Destroy(soulsArea.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// After the full purchase, shows the already-bought message in the shared dialog instead of
	/// opening the purchase panel.
	/// </summary>
	public void payClick()
	{
		if (PlayerPrefs.GetInt("boughtAllItem", 0) == 1)
		{
			gachaText.text = LocalizationString.boughtItem;
			gachaText.gameObject.SetActive(true);
			gachaItem.gameObject.SetActive(false);
			gachaCloset.SetActive(false);
			gachaConfirm.SetActive(true);
			gachaBack.SetActive(true);
			return;
		}
		payBack.SetActive(true);
	}

	/// <summary>
	/// Closes the purchase panel and starts the purchase.
	/// </summary>
	public void payYesClick()
	{
		payBack.SetActive(false);
		inApp.BuyAllItems();
	}

	/// <summary>
	/// Unlocks every item of every part and records the purchase so Awake repeats the unlock on
	/// later starts.
	/// </summary>
	public void buyComplete()
	{
		for (int i = 0; i < menuString.Length; i++)
		{
			for (int j = 0; j < itemSprites[i].Length; j++)
			{
				PlayerPrefs.SetInt(menuString[i] + j, 1);
			}
		}
		// Clears the open item list so that no dimmed, disabled buttons remain; the next menuClick
		// rebuilds it with everything enabled.
		for (int i = 0; i < itemsContent.childCount; i++)
		{
			Destroy(itemsContent.GetChild(i).gameObject);
		}

		PlayerPrefs.SetInt("boughtAllItem", 1);
	}

	public void payNoClick()
	{
		payBack.SetActive(false);
	}

	/// <summary>
	/// Called by name one second after a draw: swaps the placeholder for the drawn icon and clears
	/// the item list so it is rebuilt with the new unlock.
	/// </summary>
	void showItem()
	{
		gachaCloset.SetActive(false);
		gachaItem.gameObject.SetActive(true);
		gachaConfirm.SetActive(true);
		for (int i = 0; i < itemsContent.childCount; i++)
		{
			Destroy(itemsContent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Spends 10 souls to unlock one item chosen at random among all locked items. With no locked
	/// items left it opens the random outfit panel instead, and with fewer than 10 souls it shows a
	/// message and keeps the souls.
	/// </summary>
	public void boxClick()
	{
		int souls = PlayerPrefs.GetInt("souls", 0);
		var availableList = new List<int[]>();
		// Each locked item becomes one {part, item} pair, so every locked item has the same chance
		// whatever its part.
		for (int i = 0; i < menuString.Length; i++)
		{
			for (int j = 0; j < itemSprites[i].Length; j++)
			{
				if (PlayerPrefs.GetInt(menuString[i] + j, 0) == 0)
				{
					availableList.Add(new int[] { i, j });
				}
			}
		}
		if (availableList.Count > 0)
		{
			// The locked-item check comes first, so with nothing locked no souls are spent even at
			// 10 or more.
			if (souls >= 10)
			{
				//소울 차감
				PlayerPrefs.SetInt("souls", souls - 10);
				// The label is refreshed from the stored value, for example 25 souls become 15.
				soulText.text = PlayerPrefs.GetInt("souls", 0) + string.Empty;
				//아이템 잡기
				int getItem = UnityEngine.Random.Range(0, availableList.Count);
				//아이템 해금
				PlayerPrefs.SetInt(menuString[availableList[getItem][0]] + availableList[getItem][1], 1);
				//획득 출력
				gachaItem.sprite = menuSprites[availableList[getItem][0]][availableList[getItem][1]];
				// The draw shows the menu icon at the same indices, so each icon folder needs at
				// least as many sprites as its item folder.
				gachaItem.SetNativeSize();

				gachaCloset.SetActive(true);
				gachaText.gameObject.SetActive(false);
				gachaItem.gameObject.SetActive(false);
				gachaConfirm.SetActive(false);
				gachaBack.SetActive(true);
				// The item stays hidden behind gachaCloset until showItem runs one second later.
				Invoke("showItem", 1f);
			}
			else
			{
				gachaText.text = LocalizationString.moreSoul;
				gachaText.gameObject.SetActive(true);
				gachaItem.gameObject.SetActive(false);
				gachaCloset.SetActive(false);
				gachaConfirm.SetActive(true);
				gachaBack.SetActive(true);
			}
		}
		else
		{
			// Nothing is left to unlock, so the panel shows a random outfit built from every
			// sprite.
			randomBackActive();
		}
	}

	/// <summary>
	/// Same draw as boxClick without the soul cost or the soul check; with nothing locked it shows
	/// the have-item message instead of the random outfit panel.
	/// </summary>
	public void randomItem()
	{
		var availableList = new List<int[]>();
		for (int i = 0; i < menuString.Length; i++)
		{
			for (int j = 0; j < itemSprites[i].Length; j++)
			{
				if (PlayerPrefs.GetInt(menuString[i] + j, 0) == 0)
				{
					availableList.Add(new int[] { i, j });
				}
			}
		}

		if (availableList.Count > 0)
		{
			int getItem = UnityEngine.Random.Range(0, availableList.Count);
			//아이템 해금
			PlayerPrefs.SetInt(menuString[availableList[getItem][0]] + availableList[getItem][1], 1);
			//획득 출력
			gachaItem.sprite = menuSprites[availableList[getItem][0]][availableList[getItem][1]];
			gachaItem.SetNativeSize();

			gachaCloset.SetActive(true);
			gachaText.gameObject.SetActive(false);
			gachaItem.gameObject.SetActive(false);
			gachaConfirm.SetActive(false);
			gachaBack.SetActive(true);
			Invoke("showItem", 1f);
		}
		else
		{
			gachaText.text = LocalizationString.haveItem;
			gachaText.gameObject.SetActive(true);
			gachaItem.gameObject.SetActive(false);
			gachaCloset.SetActive(false);
			gachaConfirm.SetActive(true);
			gachaBack.SetActive(true);
		}
	}

	public void boxConfirmClick()
	{
		gachaBack.SetActive(false);
	}

	/// <summary>
	/// Requests a rewarded ad while locked items remain and the daily count is under 12; the ad
	/// count is read and reset here but never incremented in this method.
	/// </summary>
	public void adsItemClick()
	{
		var availableList = new List<int[]>();
		for (int i = 0; i < menuString.Length; i++)
		{
			for (int j = 0; j < itemSprites[i].Length; j++)
			{
				if (PlayerPrefs.GetInt(menuString[i] + j, 0) == 0)
				{
					availableList.Add(new int[] { i, j });
				}
			}
		}
		if (availableList.Count > 0)
		{
			// The day is compared as a "MM/dd/yyyy" string, so the count resets on the first call
			// of each new calendar day, including after the device date changes.
			string adsDay = PlayerPrefs.GetString("adsDay", string.Empty);
			string now = DateTime.Now.ToString("MM/dd/yyyy");
			if (!now.Equals(adsDay))
			{
				PlayerPrefs.SetInt("adsCount", 0);
			}
			PlayerPrefs.SetString("adsDay", now);

			int adsCount = PlayerPrefs.GetInt("adsCount", 0);
			// Reaching 12 shows the limit message and no ad request is made.
			if (adsCount >= 12)
			{
				gachaText.text = LocalizationString.adLimit;
				gachaText.gameObject.SetActive(true);
				gachaItem.gameObject.SetActive(false);
				gachaCloset.SetActive(false);
				gachaConfirm.SetActive(true);
				gachaBack.SetActive(true);
			}
			else
			{
				// The current count is passed along with the ad request.
				noDestroyScript.ShowRewardedAd(adsCount);
			}
		}
		else
		{
			randomBackActive();
		}
	}

	/// <summary>
	/// Opens the comparison panel for save slot slotNum: one side shows what is stored in the slot
	/// and the other the current outfit. An owned slot gets Save and Load buttons; an unowned slot
	/// asks whether to buy it.
	/// </summary>
	public void slotButtonClick(int slotNum)
	{
		Transform childRand = randomBack.transform.GetChild(4).transform;
		Transform childSlot = randomBack.transform.GetChild(5).transform;
		Quaternion charRotation = character.localRotation;
		// Old listeners are removed first; without this, each opening would stack another handler
		// and one tap would run several saves or loads.
		slotRightText.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
		slotLeftText.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
		// 1 when the slot is owned; slot 1 is set at first run and others by slotYes.
		int slotSaved = PlayerPrefs.GetInt("hasSlot" + slotNum, 0);
		// With rotation 0, child 4 shows the slot and child 5 the current outfit; otherwise the
		// sides swap, and so do the Save and Load buttons.
		if (charRotation.y == 0)
		{
			for (int i = 0; i < childRand.childCount; i++)
			{
				int minValue = -1;
				// A slot key never written defaults to item 0 for Face (5) and Skin (9) and to
				// cleared for every other part, the same rule used by slotLoad.
				if (i == 5 || i == 9)
				{
					minValue = 0;
				}
				int value = PlayerPrefs.GetInt("slot" + slotNum + menuString[i], minValue);
				Image img = childRand.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}

			for (int i = 0; i < childSlot.childCount; i++)
			{
				int value = PlayerPrefs.GetInt(menuString[i], -1);
				Image img = childSlot.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}

			// Right button saves the current outfit into the slot and left loads it; the rotated
			// branch below swaps these.
			if (slotSaved == 1)
			{
				slotRightText.text = LocalizationString.save;
				slotLeftText.text = LocalizationString.load;
				slotRightText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotSave(slotNum));
				slotLeftText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotLoad(slotNum));
			}
		}
		else
		{
			for (int i = 0; i < childRand.childCount; i++)
			{
				int value = PlayerPrefs.GetInt(menuString[i], -1);
				Image img = childRand.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}

			for (int i = 0; i < childSlot.childCount; i++)
			{
				int minValue = -1;
				if (i == 5 || i == 9)
				{
					minValue = 0;
				}
				int value = PlayerPrefs.GetInt("slot" + slotNum + menuString[i], minValue);
				Image img = childSlot.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}
			if (slotSaved == 1)
			{
				slotLeftText.text = LocalizationString.save;
				slotRightText.text = LocalizationString.load;
				slotLeftText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotSave(slotNum));
				slotRightText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotLoad(slotNum));
			}
		}
		// An unowned slot reuses both buttons as Yes (left, buy) and No (right, close), whatever
		// the rotation.
		if (slotSaved == 0)
		{
			randomExplainText.text = LocalizationString.slotExplain;
			slotLeftText.text = LocalizationString.yes;
			slotRightText.text = LocalizationString.no;
			slotLeftText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotYes(slotNum));
			slotRightText.transform.parent.GetComponent<Button>().onClick.AddListener(() => slotNo());
		}
		else
		{
			randomExplainText.text = LocalizationString.slot + slotNum;
		}
		
		// Slot view hides the single confirm button, shows the two slot buttons and shows child 6;
		// randomBackActive does the opposite.
		randomConfirmText.transform.parent.gameObject.SetActive(false);
		slotRightText.transform.parent.gameObject.SetActive(true);
		slotLeftText.transform.parent.gameObject.SetActive(true);
		randomBack.transform.GetChild(6).gameObject.SetActive(true);
		randomBack.SetActive(true);
	}

	/// <summary>
	/// Closes the purchase panel and asks the purchase script to restore earlier purchases.
	/// </summary>
	public void restoreClick()
	{
		payBack.SetActive(false);
		inApp.RestorePurchases();
	}

	/// <summary>
	/// Fills one side of the comparison panel with a random outfit and the other with the current
	/// one, then shows it with only the confirm button. The sides follow the same rotation rule as
	/// slotButtonClick.
	/// </summary>
	void randomBackActive()
	{
		Transform childRand = randomBack.transform.GetChild(4).transform;
		Transform childSlot = randomBack.transform.GetChild(5).transform;
		Quaternion charRotation = character.localRotation;

		if (charRotation.y == 0)
		{
			for (int i = 0; i < childRand.childCount; i++)
			{
				int minValue = -1;
				if (i == 5 || i == 9)
				{
					minValue = 0;
				}
				// The integer range excludes its upper end, and -1 means cleared. For a part with
				// 5 sprites the result is one of -1 to 4, so one draw in six leaves it empty,
				// while Face and Skin start at 0 and are never empty. Locked items are included.
				int value = UnityEngine.Random.Range(minValue, itemSprites[i].Length);
				Image img = childRand.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}

			for (int i = 0; i < childSlot.childCount; i++)
			{
				int value = PlayerPrefs.GetInt(menuString[i], -1);
				Image img = childSlot.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}
		}
		else
		{
			for (int i = 0; i < childRand.childCount; i++)
			{
				int value = PlayerPrefs.GetInt(menuString[i], -1);
				Image img = childRand.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}

			for (int i = 0; i < childSlot.childCount; i++)
			{
				int minValue = -1;
				if (i == 5 || i == 9)
				{
					minValue = 0;
				}
				int value = UnityEngine.Random.Range(minValue, itemSprites[i].Length);
				Image img = childSlot.Find(menuString[i]).GetComponent<Image>();
				if (value >= 0)
				{
					img.sprite = itemSprites[i][value];
					img.SetNativeSize();
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.anchoredPosition = new Vector2(itemPositions[i][value].x, itemPositions[i][value].y);
				}
				else
				{
					RectTransform rect = img.GetComponent<RectTransform>();
					rect.sizeDelta = new Vector2(0, 0);
				}
			}
		}
		// The panel is explained with the have-item message, as this panel opens when every item
		// is already unlocked.
		randomExplainText.text = LocalizationString.haveItem;
		randomConfirmText.transform.parent.gameObject.SetActive(true);
		slotRightText.transform.parent.gameObject.SetActive(false);
		slotLeftText.transform.parent.gameObject.SetActive(false);
		randomBack.transform.GetChild(6).gameObject.SetActive(false);
		randomBack.SetActive(true);
	}

	/// <summary>
	/// Buys slot slotNum for 100 souls; with 130 souls the slot becomes owned and 30 remain. With
	/// fewer than 100 the shared dialog shows a message and nothing is deducted. The panel closes
	/// either way, so the slot must be opened again to use it.
	/// </summary>
	void slotYes(int slotNum)
	{
		randomBack.SetActive(false);
		int souls = PlayerPrefs.GetInt("souls", 0);
		if (souls >= 100)
		{
			PlayerPrefs.SetInt("hasSlot" + slotNum, 1);
			PlayerPrefs.SetInt("souls", souls - 100);
			soulText.text = (souls - 100) + string.Empty;
		}
		else
		{
			gachaText.text = LocalizationString.slotSoulLack;
			gachaText.gameObject.SetActive(true);
			gachaItem.gameObject.SetActive(false);
			gachaCloset.SetActive(false);
			gachaConfirm.SetActive(true);
			gachaBack.SetActive(true);
		}
	}

	void slotNo()
	{
		randomBack.SetActive(false);
	}

	/// <summary>
	/// Copies each part's worn item, including -1 for cleared parts, into keys such as "slot2Hair",
	/// then closes the panel.
	/// </summary>
	public void slotSave(int slotNum)
	{
		for (int i = 0; i < menuString.Length; i++)
		{
			PlayerPrefs.SetInt("slot" + slotNum + menuString[i], PlayerPrefs.GetInt(menuString[i], -1));
		}
		randomBack.SetActive(false);
	}

	/// <summary>
	/// Copies the slot's stored items back into the worn-item keys, using the same defaults as
	/// slotButtonClick for keys never written.
	/// </summary>
	public void slotLoad(int slotNum)
	{
		for (int i = 0; i < menuString.Length; i++)
		{
			int minValue = -1;
			if (i == 5 || i == 9)
			{
				minValue = 0;
			}
			int value = PlayerPrefs.GetInt("slot" + slotNum + menuString[i], minValue);
			PlayerPrefs.SetInt(menuString[i], value);
		}
		// Redraws the character from the keys just written; setCharacter also turns a loaded -1
		// Back into 0.
		setCharacter();
		randomBack.SetActive(false);
	}

	/// <summary>
	/// Advances the point refill once per frame while the pool is not full, updates the countdown,
	/// and handles the Android back key.
	/// </summary>
	void Update()
	{
		if (!isSoulFull)
		{
			// At most one point is added per frame. After 200 seconds away, five frames in a row
			// each add one point until the timer catches up with now.
			if (lastSoulTime + SOUL_UP_TIME < DateTime.Now.Ticks)
			{
				if (pointBack.activeSelf)
				{
					// Only spawned while the point screen is open; otherwise the point waits in
					// "soulsToTap" and appears when soulButtonClick rebuilds the screen.
					var soulButton = Instantiate<RectTransform>(soulPref);
					soulButton.SetParent(soulsArea, false);
					Vector2 localPosition = soulButton.localPosition;
					localPosition.x = UnityEngine.Random.Range(-270f, 270f);
					localPosition.y = UnityEngine.Random.Range(-300f, 300f);
					soulButton.localPosition = localPosition;
					// Each point gets the same listener as the ones soulButtonClick creates.
					soulButton.GetComponent<Button>().onClick.AddListener(() => soulClick(soulButton));
				}

				int soulsToTap = PlayerPrefs.GetInt("soulsToTap", 0) + 1;
				PlayerPrefs.SetInt("soulsToTap", soulsToTap);
				// The start moves by exactly one period instead of to now, so leftover time
				// carries into the next point.
				lastSoulTime += SOUL_UP_TIME;
				PlayerPrefs.SetString("lastSoulTime", lastSoulTime + string.Empty);

				// Reaching 20 stops the timer; soulClick starts it again when the first of those
				// 20 is tapped.
				if (soulsToTap >= SOUL_MAX)
				{
					isSoulFull = true;
					PlayerPrefs.SetInt("isSoulFull", 1);
					timeRemain.gameObject.SetActive(false);
				}
			}
			else
			{
				// Seconds until the next point: the remaining ticks divided by the ticks per second,
				// truncated. For example, 123456789 ticks left shows "12".
				timeRemain.text = (lastSoulTime + SOUL_UP_TIME - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond + string.Empty;
			}
		}
		// Back key: leaves the point screen if it is open, otherwise quits the app.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (pointBack.activeSelf)
				{
					toMainButtonClick();
				}
				else
				{
					Application.Quit();
				}
			}
		}
	}
}
