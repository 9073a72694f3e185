// The start: plays Unity's part for the game. It builds GameScene as its scene would hold it, runs
// frames, turns typed commands into taps, button presses and keys, and prints the screen.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	/// <summary>
	/// Usage text, printed at startup and for any command word not handled below, including an
	/// empty line.
	/// </summary>
	public const string Commands = "commands: tap R C | tap banner | hint | reset | escape | wait S | quit";

	/// <summary>
	/// Screen, Tile and the game's scripts look objects up by name or tag, so the names matter.
	/// Objects made with true are prefabs kept out of the scene, so Find and FindGameObjectsWithTag
	/// see only their Instantiate copies, which keep the tag.
	/// </summary>
	public static void Build()
	{
		GameObject bg4 = new GameObject("bg4");
		bg4.AddComponent<SpriteRenderer>();
		bg4.AddComponent<AudioSource>();
		new GameObject("txtSocre").AddComponent<Text>();
		new GameObject("SoundFail").AddComponent<AudioSource>();

		GameObject item = new GameObject("Item", true) { tag = "item" };
		item.AddComponent<SpriteRenderer>();
		item.AddComponent<BoxCollider2D>();
		item.AddComponent<Item>();
		GameObject bgItem = new GameObject("bgITem", true);
		bgItem.AddComponent<SpriteRenderer>();
		ManagerControl manager = new GameObject("ManagerControl").AddComponent<ManagerControl>();
		manager.Item = item;
		manager.bgITem = bgItem;
		manager._line = new GameObject("line", true) { tag = "line" };
		manager._line1 = new GameObject("line1", true) { tag = "line" };
		manager.bgClick2 = new GameObject("bgClick2", true) { tag = "bgclick" };
		// Resources.Load gives placeholders named GamePlay/bg1 to GamePlay/bg4.
		manager.Backgrounds = Enumerable.Range(1, 4).Select(i => Resources.Load<Sprite>("GamePlay/bg" + i)).ToArray();

		timebar bar = new GameObject("timebar").AddComponent<timebar>();
		bar.DeathTimerBar = bar.gameObject.AddComponent<Image>();
		bar.IncreaseAmount = 0.005f;
		bar.gameover = new GameObject("gameover");
		// Hidden at first; Screen adds GAME OVER only while it is active.
		bar.gameover.SetActive(false);
		new GameObject("btnReset").AddComponent<Button>().onClick = manager.ResetMapnew;
		new GameObject("btnSearch4").AddComponent<Button>().onClick = manager.SearchItem;
		new GameObject("btnPause2").AddComponent<Button>();
		new GameObject("AdMob").AddComponent<showAdMobFull>();

		GameObject music = new GameObject("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<settingMusicgame>();
		GameObject banner = new GameObject("banner");
		banner.AddComponent<SpriteRenderer>();
		banner.AddComponent<BoxCollider2D>();
		banner.AddComponent<AdBannerRotator>();
	}

	// Builds the scene and runs its first frame.
	public static string Start()
	{
		// Registered by name so that Application.LoadLevel("GameScene") makes EngineLoop rebuild
		// it at the end of a frame.
		EngineLoop.scenes["GameScene"] = Build;
		EngineLoop.Load("GameScene");
		EngineLoop.Frame();
		return Screen();
	}

	public static ManagerControl Manager()
	{
		// Looked up on each call, since a scene reload replaces the manager with a new object.
		return GameObject.Find("ManagerControl").GetComponent<ManagerControl>();
	}

	public static GameObject Tile(int row, int col)
	{
		// Null when no tile in the scene has that Row and Col; Command then sends no tap.
		return GameObject.FindGameObjectsWithTag("item").FirstOrDefault(t => t.GetComponent<Item>().Row == row && t.GetComponent<Item>().Col == col);
	}

	static void Press(string name)
	{
		Button button = GameObject.Find(name).GetComponent<Button>();
		if (button.enabled)
			button.onClick();
	}

	// A tap or key reaches the scripts at the start of the frame that follows it.
	public static string Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Action input = null;
		int frames = 1;
		switch (words.FirstOrDefault())
		{
			case "tap":
				// tap needs either the word banner or two integers after it; fewer words or
				// non-numbers throw here.
				GameObject target = words[1] == "banner" ? GameObject.Find("banner") : Tile(int.Parse(words[1]), int.Parse(words[2]));
				if (target != null)
					input = () => EngineLoop.Tap(target);
				break;
			case "hint":
				input = () => Press("btnSearch4");
				break;
			case "reset":
				input = () => Press("btnReset");
				break;
			case "escape":
				// The key is held only through the next frame: it is added as that frame's input
				// and cleared right after it.
				input = () => Input.keysHeld.Add(KeyCode.Escape);
				break;
			case "wait":
				// Seconds become 0.02 s frames, at least one: wait 1 gives 50 frames, and wait
				// 0.001 rounds to 0 and runs 1.
				frames = Math.Max(1, (int)Math.Round(double.Parse(words[1]) / EngineLoop.Step));
				break;
			default:
				Console.WriteLine(Commands);
				break;
		}
		EngineLoop.Frame(input);
		Input.keysHeld.Clear();
		// The frame above already counts as the first.
		for (int i = 1; i < frames; i++)
			EngineLoop.Frame();
		// A scene loaded at the end of the last frame starts in the next.
		if (Manager().ls_Fullitems.Count == 0)
			EngineLoop.Frame();
		return Screen();
	}

	// Each cell: the number n of its tile's sprite Items/itn, ".." where only the background cell
	// under it has a sprite, blank where neither has; "*" where a bgclick marker lies.
	public static string Screen()
	{
		ManagerControl manager = Manager();
		timebar bar = GameObject.Find("timebar").GetComponent<timebar>();
		Sprite banner = GameObject.Find("banner").GetComponent<SpriteRenderer>().sprite;
		Vector3[] marks = GameObject.FindGameObjectsWithTag("bgclick").Select(o => o.transform.position).ToArray();
		StringBuilder screen = new StringBuilder();
		// The banner shows none without a sprite, the sprite's name when it has no texture, and
		// the texture's size, such as 320x50, once one is loaded; lines counts active objects
		// tagged line.
		screen.AppendLine("score " + GameObject.Find("txtSocre").GetComponent<Text>().text + "  time " + bar.DeathTimerBar.fillAmount.ToString("0.000")
			+ (bar.gameover.activeSelf ? "  GAME OVER" : "") + "  banner " + (banner == null ? "none" : banner.texture == null ? banner.name : banner.texture.width + "x" + banner.texture.height)
			+ "  lines " + GameObject.FindGameObjectsWithTag("line").Length);
		// Row 9 is printed at the top. ls_Fullitems must hold every cell of rows 1 to 9 and
		// columns 1 to 16, and lsBgItem each cell whose tile has no sprite, or the lookup throws.
		for (int row = 9; row >= 1; row--)
		{
			screen.Append(row.ToString().PadLeft(2));
			for (int col = 1; col <= 16; col++)
			{
				GameObject tile = manager.ls_Fullitems[new Vector2(row, col)];
				Sprite sprite = tile.GetComponent<SpriteRenderer>().sprite;
				// A sprite named Items/it7 prints as 7.
				string cell = sprite != null ? sprite.name.Replace("Items/it", "") : manager.lsBgItem[new Vector2(row, col)].GetComponent<SpriteRenderer>().sprite != null ? ".." : "";
				// A mark counts only at exactly the tile's position.
				screen.Append(cell.PadLeft(3) + (marks.Contains(tile.transform.position) ? "*" : " "));
			}
			screen.AppendLine();
		}
		screen.Append("  ");
		for (int col = 1; col <= 16; col++)
			screen.Append(col.ToString().PadLeft(3) + " ");
		return screen.AppendLine().ToString();
	}
}

public static class Program
{
	public static void Main()
	{
		Console.WriteLine(GameScene.Commands);
		Console.Write(GameScene.Start());
		string line;
		// Ends at end of input or on a line reading quit, with spaces around it ignored.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.Write(GameScene.Command(line));
	}
}
