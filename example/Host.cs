// The Unity player's part: loads scene_Launch, runs frames (60 a second) and feeds the game the
// commands read from standard input; `look` stands in for the renderer and prints what the
// screen shows. Tests drive the same Host.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class Host
{
	/// <summary>What was printed while the first scene loaded.</summary>
	public readonly string StartupText;

	public bool QuitRequested { get { return Engine.quitRequested; } }

	/// <summary>A fresh player: everything reset, the scenes registered, the first scene loaded and one frame run.</summary>
	public Host(string firstScene = "scene_Launch")
	{
		StartupText = Capture(() =>
		{
			Engine.Reset();
			Scenes.Register();
			Engine.LoadScene(firstScene);
			Engine.Step();
		});
	}

	/// <summary>Runs one command (echoed as "> cmd") and then at least one frame; returns what was printed.</summary>
	public string Run(string command)
	{
		return "> " + command + "\n" + Capture(() => Execute(command.Trim()));
	}

	static string Capture(System.Action action)
	{
		TextWriter old = System.Console.Out;
		StringWriter sw = new StringWriter();
		System.Console.SetOut(sw);
		try { action(); }
		finally { System.Console.SetOut(old); }
		return sw.ToString();
	}

	void Execute(string command)
	{
		int space = command.IndexOf(' ');
		string verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
		string arg = space < 0 ? "" : command.Substring(space + 1).Trim();
		int frames = 1;
		switch (verb)
		{
			case "wait":
				float s;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { System.Console.WriteLine("wait: seconds?"); break; }
				frames = Mathf.Max(1, Mathf.RoundToInt(s / Engine.FrameTime));
				break;
			case "tap":
				if (UIManager.instance != null) UIManager.instance.Tap();
				break;
			case "press":
				Press(arg);
				break;
			case "type":
				if (UIManager.instance == null || !UIManager.instance.Type(arg)) System.Console.WriteLine("type: no text field has focus");
				break;
			case "key":
			case "hold":
			case "release":
				KeyCode key;
				if (!System.Enum.TryParse(arg, true, out key)) { System.Console.WriteLine(verb + ": no key " + arg); break; }
				if (verb == "key") Input.PressKey(key);
				else Input.SetKey(key, verb == "hold");
				break;
			case "focus":
				Engine.SetFocus(arg.ToLowerInvariant() != "off");
				break;
			case "look":
				System.Console.Write(Look());
				break;
			default:
				System.Console.WriteLine("unknown command: " + command);
				break;
		}
		string scene = Engine.loadedLevelName;
		for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Step();
		// a scene loaded at the end of the last frame: one more, so that it starts as the player shows it
		if (Engine.loadedLevelName != scene && !Engine.quitRequested) Engine.Step();
	}

	static void Press(string name)
	{
		bool found = false;
		foreach (GameObject go in Engine.SceneObjects)
		{
			if (go.name != name || !go.activeInHierarchy || go.GetComponent<AutoSpriteControlBase>() == null) continue;
			found = true;
			if (UIManager.instance.Press(go)) return;
		}
		System.Console.WriteLine(found ? "press: " + name + " is disabled" : "press: no control named " + name + " on screen");
	}

	// ---- look: the renderer's stand-in -----------------------------------------------------

	/// <summary>What the screen shows: the panels with their texts and controls, the HUD, the world in view.</summary>
	public string Look()
	{
		StringBuilder sb = new StringBuilder();
		UIManager ui = Object.FindObjectOfType(typeof(UIManager)) as UIManager;
		if (ui != null)
		{
			StringBuilder hud = new StringBuilder();
			foreach (UIPanel p in ui.GetComponentsInChildren<UIPanel>())
			{
				sb.Append("panel ").Append(p.name).Append(":\n");
				GuiItems(p.transform, sb, "  ");
			}
			GuiItems(ui.transform, hud, "  ");
			if (hud.Length > 0) sb.Append("hud:\n").Append(hud);
		}
		GameController gc = Object.FindObjectOfType(typeof(GameController)) as GameController;
		if (gc != null && gc.gameCam != null) World(gc, ui, sb);
		// and the speakers' part: the music that plays
		PersistenceHandler music = Object.FindObjectOfType(typeof(PersistenceHandler)) as PersistenceHandler;
		if (music != null && music.audio != null && music.audio.isPlaying && music.audio.clip != null)
			sb.Append("music: ").Append(music.audio.clip.name).Append('\n');
		return sb.ToString();
	}

	// The texts, controls and sprites under t that belong to it (not to a panel below it).
	static void GuiItems(Transform t, StringBuilder sb, string indent)
	{
		foreach (Transform c in t)
		{
			GameObject go = c.gameObject;
			if (!go.activeInHierarchy || go.GetComponent<UIPanelBase>() != null) continue;
			AutoSpriteControlBase ctrl = go.GetComponent<AutoSpriteControlBase>();
			SpriteText text = go.GetComponent<SpriteText>();
			exSprite sprite = go.GetComponent<exSprite>();
			if (ctrl != null)
			{
				if (ctrl.IsHidden()) continue;
				UIStateToggleBtn toggle = ctrl as UIStateToggleBtn;
				sb.Append(indent).Append(Kind(ctrl)).Append(' ').Append(go.name);
				SpriteText label = ctrl.spriteText;
				if (ctrl.Text != "" && (label == null || !label.IsHidden())) sb.Append(" \"").Append(Flat(ctrl.Text)).Append('"');
				if (toggle != null) sb.Append(" [").Append(toggle.StateName).Append(']');
				if (!ctrl.controlIsEnabled) sb.Append(" (disabled)");
				sb.Append('\n');
				GuiItems(c, sb, indent + "  ");
				continue;
			}
			else if (text != null && !text.IsHidden() && text.Text != "")
				sb.Append(indent).Append("text ").Append(go.name).Append(" \"").Append(Flat(text.Text)).Append('"').Append(Tint(text.Color)).Append('\n');
			else if (sprite != null && go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().enabled)
				sb.Append(indent).Append("sprite ").Append(go.name).Append(sprite.color.a < 1f ? " (dimmed)" : "").Append('\n');
			GuiItems(c, sb, indent);
		}
	}

	// the HUD's warning and success colours
	static string Tint(Color c)
	{
		return c == Color.red ? " (red)" : c == Color.green ? " (green)" : "";
	}

	static string Kind(AutoSpriteControlBase c)
	{
		if (c is UIStateToggleBtn) return "toggle";
		if (c is UITextField) return "field";
		return "button";
	}

	static string Flat(string s)
	{
		return s.Replace("\r", "").Trim().Replace("\n", " / ");
	}

	// World objects in the game camera's view: enabled renderers and shown world texts.
	static void World(GameController gc, UIManager ui, StringBuilder sb)
	{
		float x0 = Mathf.Min(gc.camLeftEdge, gc.camRightEdge), x1 = Mathf.Max(gc.camLeftEdge, gc.camRightEdge);
		float y0 = Mathf.Min(gc.camTopEdge, gc.camBottomEdge), y1 = Mathf.Max(gc.camTopEdge, gc.camBottomEdge);
		sb.Append("world (x ").Append(F(x0)).Append("..").Append(F(x1)).Append(", y ").Append(F(y0)).Append("..").Append(F(y1)).Append("):\n");
		foreach (GameObject go in Engine.SceneObjects)
		{
			if (!go.activeInHierarchy || (ui != null && go.transform.root == ui.transform)) continue;
			Renderer r = go.GetComponent<Renderer>();
			SpriteText text = go.GetComponent<SpriteText>();
			string what;
			if (text != null && !text.IsHidden() && text.Text != "") what = " \"" + Flat(text.Text) + "\"";
			else if (r != null && r.enabled && !(r is TrailRenderer))
			{
				exSpriteAnimation anim = go.GetComponent<exSpriteAnimation>();
				what = anim != null && anim.currentClipName != null ? " [" + anim.currentClipName + "]" : "";
			}
			else continue;
			Bounds b = r != null ? r.bounds : new Bounds(go.transform.position, Vector3.zero);
			if (b.max.x < x0 || b.min.x > x1 || b.max.y < y0 || b.min.y > y1) continue;
			Vector3 p = go.transform.position;
			sb.Append("  ").Append(Path(go.transform)).Append(" (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(')').Append(what).Append('\n');
		}
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	static string F(float v)
	{
		return v.ToString("0.00", CultureInfo.InvariantCulture);
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		Host host = new Host();
		System.Console.Write(host.StartupText);
		string line;
		while (!host.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			System.Console.Write(host.Run(line));
		}
		return 0;
	}
}
