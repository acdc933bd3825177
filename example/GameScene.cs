// The start: plays the Unity engine's part for the game. It builds the scene that MainScript's
// public fields expect, runs frames, takes a player's taps as typed lines and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameScene
{
	/// <summary>
	/// Outfit makes images in this order. The character takes the first 11, so Back is left out,
	/// while each outfit on the random panel takes all 12.
	/// </summary>
	public static readonly string[] categories = { "Hand", "Top", "Bottom", "Horn", "Hair", "Face", "Eye", "Shoes", "Leg", "Skin", "Wing", "Back" };
	public MainScript main;
	public bool quit;
	private Transform canvas;
	/// <summary>
	/// Together with lastFrame, this gives each Frame its delta, the real seconds since the
	/// previous Frame; the first is measured from construction.
	/// </summary>
	private Stopwatch clock = Stopwatch.StartNew();
	private double lastFrame;

	/// <summary>
	/// Reads one action a line: a button's name, "menu N" or "item N" for a row of the two lists,
	/// "soul" for a point on the point screen, "back" for the phone's back key, "wait S" for S
	/// seconds of frames. Prints the screen after each line.
	/// </summary>
	public static void Main()
	{
		GameScene scene = new GameScene();
		// One frame runs before the first print, so the behaviours' Awake and Start have run
		// before the screen is shown.
		scene.Frame();
		Console.Write(scene.Screen());
		string line;
		// The loop ends when Application.Quit raises quitting (hooked in the constructor) or when
		// input runs out.
		while (!scene.quit && (line = Console.ReadLine()) != null)
		{
			scene.Do(line);
			Console.Write(scene.Screen());
		}
	}

	public GameScene()
	{
		EngineHost.Reset();
		Application.platform = RuntimePlatform.Android;
		Application.quitting += delegate
		{
			quit = true;
		};
		canvas = Make("Canvas", null).transform;
		// AddComponent calls no Awake here. MainScript's Awake and Start wait for the first Frame,
		// after every field below has been set.
		main = canvas.gameObject.AddComponent<MainScript>();
		main.inApp = Make("InApp", null, typeof(InAppScript)).GetComponent<InAppScript>();
		main.fadeImage = Make("Fade", null, typeof(Image)).GetComponent<Image>();
		main.fadeImage.gameObject.SetActive(false);
		Transform prefabs = Make("Prefabs", null).transform;
		// Prefabs sit under an inactive parent, so Find and FindObjectOfType skip them and their
		// behaviours never run. Instantiate puts copies at the root, where they are active.
		prefabs.gameObject.SetActive(false);
		main.itemPref = Make("Row", prefabs, typeof(Image), typeof(Button)).GetComponent<Image>();
		main.soulPref = Make("Soul", prefabs, typeof(Image), typeof(Button)).GetComponent<RectTransform>();
		main.noDestroyPrefab = Make("NoDestroyPrefab", prefabs, typeof(NoDestroyScript));
		main.clearImage = new Sprite();
		// Named so that a row showing this sprite prints as "none".
		main.clearImage.name = "none";

		main.mainBack = Make("MainBack", canvas, typeof(Image));
		Transform mainBack = main.mainBack.transform;
		main.menusScroll = Scroll("MenuScroll", "Menus", mainBack);
		main.itemsScroll = Scroll("ItemScroll", "Items", mainBack);
		Tap("Hide", mainBack, main.hideClick);
		// Each slot tap wraps slotButtonClick, so the button passes its own number, 1, 2 or 3.
		main.buttons = new GameObject[]
		{
			Tap("Reverse", mainBack, main.reverseClick),
			Tap("ToPoints", mainBack, main.soulButtonClick),
			Tap("Box", mainBack, main.boxClick),
			Tap("Ads", mainBack, main.adsItemClick),
			Tap("Pay", mainBack, main.payClick),
			Tap("Slot1", mainBack, () => main.slotButtonClick(1)),
			Tap("Slot2", mainBack, () => main.slotButtonClick(2)),
			Tap("Slot3", mainBack, () => main.slotButtonClick(3))
		};

		main.pointBack = Make("PointBack", canvas);
		main.soulsArea = Make("SoulsArea", main.pointBack.transform).GetComponent<RectTransform>();
		main.timeRemain = Label("TimeRemain", main.pointBack.transform);
		Tap("ToMain", main.pointBack.transform, main.toMainButtonClick);
		// Panels start hidden, and Screen prints only active children, so a panel shows up once
		// MainScript activates it.
		main.pointBack.SetActive(false);

		Image[] worn = Outfit("Character", canvas, 11);
		// worn[0]'s parent is the Character object itself, so character gets that outfit's
		// RectTransform.
		main.character = worn[0].transform.parent.GetComponent<RectTransform>();
		main.cHand = worn[0];
		main.cTop = worn[1];
		main.cBottom = worn[2];
		main.cHorn = worn[3];
		main.cHair = worn[4];
		main.cFace = worn[5];
		main.cEye = worn[6];
		main.cShoes = worn[7];
		main.cLeg = worn[8];
		main.cSkin = worn[9];
		main.cWing = worn[10];
		main.soulText = Label("Souls", canvas);

		main.gachaBack = Make("GachaBack", canvas);
		main.gachaText = Label("GachaText", main.gachaBack.transform);
		main.gachaCloset = Make("GachaCloset", main.gachaBack.transform);
		main.gachaItem = Make("GachaItem", main.gachaBack.transform, typeof(Image)).GetComponent<Image>();
		main.gachaConfirm = Tap("BoxConfirm", main.gachaBack.transform, main.boxConfirmClick);
		main.gachaConfirmText = Label("Text", main.gachaConfirm.transform);
		main.gachaBack.SetActive(false);

		Transform randomBack = Make("RandomBack", canvas).transform;
		main.randomBack = randomBack.gameObject;
		main.randomExplainText = Label("RandomExplain", randomBack);
		// This confirm tap is wired here and only hides the random panel; its Label child is the
		// text MainScript fills.
		main.randomConfirmText = Label("Text", Tap("RandomConfirm", randomBack, () => main.randomBack.SetActive(false)).transform);
		main.slotLeftText = Label("Text", Make("SlotLeft", randomBack, typeof(Image), typeof(Button)).transform);
		main.slotRightText = Label("Text", Make("SlotRight", randomBack, typeof(Image), typeof(Button)).transform);
		Outfit("LeftOutfit", randomBack, 12);
		Outfit("RightOutfit", randomBack, 12);
		Make("SlotMarker", randomBack);
		main.randomBack.SetActive(false);

		main.payBack = Make("PayBack", canvas);
		main.payText = Label("PayText", main.payBack.transform);
		main.yesText = Label("Text", Tap("PayYes", main.payBack.transform, main.payYesClick).transform);
		main.noText = Label("Text", Tap("PayNo", main.payBack.transform, main.payNoClick).transform);
		main.payRestore = Tap("Restore", main.payBack.transform, main.restoreClick).GetComponent<Button>();
		main.restoreText = Label("Text", main.payRestore.transform);
		main.payBack.SetActive(false);
	}

	public void Frame()
	{
		double now = clock.Elapsed.TotalSeconds;
		EngineHost.Frame(now - lastFrame);
		// For example, frames at 2.00 s and 2.02 s of the clock give a delta of 0.02 s.
		lastFrame = now;
	}

	public void Do(string line)
	{
		// The second word must follow after one space. A missing or non-numeric value makes Parse
		// throw, ending the program.
		string[] words = line.Trim().Split(' ');
		if (words[0] == "wait")
		{
			double end = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
			// Frames run about every 20 ms of real time until S seconds pass, so Invoke timers
			// fire; "wait 1.5" runs at most about 75 frames.
			while (clock.Elapsed.TotalSeconds < end)
			{
				Thread.Sleep(20);
				Frame();
			}
			return;
		}
		if (words[0] == "menu" || words[0] == "item")
		{
			Transform list = List(words[0] == "menu" ? main.menusScroll : main.itemsScroll);
			int row = int.Parse(words[1], CultureInfo.InvariantCulture);
			// Row numbers count every child of the list's content. "menu 0" taps the first row, a
			// number past the end taps nothing, and a negative one makes GetChild throw.
			Click(row < list.childCount ? list.GetChild(row) : null);
		}
		else if (words[0] == "soul")
		{
			// Only the first point is tapped.
			Click(main.soulsArea.childCount > 0 ? main.soulsArea.GetChild(0) : null);
		}
		else if (words[0] == "back")
		{
			// This only sets a flag; the Frame below turns it into Input.GetKeyUp(KeyCode.Escape)
			// for that frame.
			EngineHost.PressBack();
		}
		else
		{
			// Any other word is an object's name. Find sees only active objects, so a button on a
			// hidden panel is not found and nothing happens.
			GameObject go = GameObject.Find(words[0]);
			Click(go == null ? null : go.transform);
		}
		// Every action except wait ends with one frame, so destroyed objects leave and Update sees
		// the change before printing.
		Frame();
	}

	/// <summary>
	/// One line for each open panel, with its texts, buttons, rows and worn items.
	/// </summary>
	public string Screen()
	{
		StringBuilder screen = new StringBuilder();
		Describe(canvas, screen);
		return screen.ToString();
	}

	private void Describe(Transform node, StringBuilder screen)
	{
		// "(flipped)" marks a nonzero y in the local rotation.
		StringBuilder line = new StringBuilder(node.name + (node.localRotation.y != 0 ? " (flipped)" : string.Empty) + ":");
		Image own = node.GetComponent<Image>();
		if (own != null)
		{
			line.Append(" " + Worn(own));
		}
		// length marks the end of the header. The line is printed only if a child added text, so a
		// pure container prints nothing but its groups.
		int length = line.Length;
		bool rows = node == List(main.menusScroll) || node == List(main.itemsScroll);
		List<Transform> groups = new List<Transform>();
		for (int i = 0; i < node.childCount; i++)
		{
			Transform child = node.GetChild(i);
			Button button = child.GetComponent<Button>();
			Text text = child.GetComponent<Text>();
			Image image = child.GetComponent<Image>();
			if (!child.gameObject.activeSelf)
			{
				// Skipping an inactive child also hides its whole subtree.
				continue;
			}
			if (child == main.soulsArea)
			{
				line.Append(" points to tap: " + child.childCount);
			}
			else if (rows)
			{
				// Every child of a list is read as an Image. i counts hidden rows too, so the
				// printed numbers match those that "menu N" and "item N" use.
				line.Append(" " + i + ":" + image.sprite.name + (image.color.a < 1 ? "(dimmed)" : string.Empty));
			}
			else if (button != null)
			{
				// A button's label is its first child's Text.
				line.Append(" [" + child.name + (child.childCount > 0 ? " " + child.GetChild(0).GetComponent<Text>().text : string.Empty) + "]");
			}
			else if (text != null)
			{
				line.Append(" " + child.name + " \"" + text.text + "\"");
			}
			else if (child.childCount > 0 || child == List(main.itemsScroll))
			{
				groups.Add(child);
			}
			else
			{
				line.Append(" " + child.name + (image != null ? " " + Worn(image) : string.Empty));
			}
		}
		if (line.Length > length)
		{
			screen.AppendLine(line.ToString());
		}
		foreach (Transform group in groups)
		{
			Describe(group, screen);
		}
	}

	private static string Worn(Image image)
	{
		// An image of zero width counts as nothing worn, whatever sprite it holds.
		return image.rectTransform.sizeDelta.x == 0 ? "none" : image.sprite.name;
	}

	private static Transform List(RectTransform scroll)
	{
		// This follows the path that Scroll builds: scroll, then Viewport, then content.
		return scroll.GetChild(0).GetChild(0);
	}

	/// <summary>
	/// A tap does nothing on an inactive object or a disabled button, as on the phone.
	/// </summary>
	private static void Click(Transform target)
	{
		Button button = target == null ? null : target.GetComponent<Button>();
		// activeInHierarchy also checks every ancestor, so a button inside a hidden panel ignores
		// the tap.
		if (button != null && button.enabled && target.gameObject.activeInHierarchy)
		{
			button.onClick.Invoke();
		}
	}

	private static GameObject Make(string name, Transform parent, params Type[] components)
	{
		// A RectTransform is prepended, and the GameObject constructor takes it as the object's
		// transform.
		GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
		// A null parent leaves the object at the scene's root.
		go.transform.SetParent(parent, false);
		return go;
	}

	private static Text Label(string name, Transform parent)
	{
		return Make(name, parent, typeof(Text)).GetComponent<Text>();
	}

	private static GameObject Tap(string name, Transform parent, UnityAction onClick)
	{
		GameObject go = Make(name, parent, typeof(Image), typeof(Button));
		go.GetComponent<Button>().onClick.AddListener(onClick);
		return go;
	}

	private static RectTransform Scroll(string name, string content, Transform parent)
	{
		GameObject scroll = Make(name, parent);
		Make(content, Make("Viewport", scroll.transform).transform);
		return scroll.GetComponent<RectTransform>();
	}

	/// <summary>
	/// An outfit's images, one for each of the first count categories, named after it.
	/// </summary>
	private static Image[] Outfit(string name, Transform parent, int count)
	{
		Transform outfit = Make(name, parent).transform;
		// For example, count 11 yields images named Hand through Wing under the outfit object, in
		// category order.
		return categories.Take(count).Select(c => Make(c, outfit, typeof(Image)).GetComponent<Image>()).ToArray();
	}
}
