// The example host: starts the stand-in engine in a scene at 60 frames a second with a fixed random
// seed, reads commands from standard input, one a line, and after each prints one line of what the
// screen shows. Stand-ins print their own lines as things happen. It ends once the app quits.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host turns each text command into touches, key presses or messages held over whole frames of the
/// engine, and Screen renders the resulting state as a single line.
/// </summary>
public class Host
{
	/// <summary>
	/// Engine.Reset passes this to Random.InitState, so the same command input gives the same
	/// output on every run.
	/// </summary>
	public const int Seed = 7;
	/// <summary>
	/// Gesture pre-increments this, so each gesture uses a finger id never seen before. The touch
	/// controller only gives a zone to a finger it did not see in the previous frame.
	/// </summary>
	int finger;

	public Host(string scene)
	{
		// Switching to the invariant culture makes the F2 and F0 formats in Screen print a dot as
		// the decimal separator on any machine locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset(Seed);
		// Builders must be registered before LoadScene. An unregistered name only prints a
		// message, and the scene stays empty.
		Scenes.Register();
		Engine.LoadScene(scene);
	}

	public static void Main(string[] args)
	{
		Host host = new Host(args.Length > 0 ? args[0] : "menu");
		// The first screen line is printed before any frame has run, so it shows t=0.00.
		Console.WriteLine(host.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # produce no output, so a command script can
			// carry its own comments.
			if (line == "" || line.StartsWith("#")) continue;
			string error = host.Command(line);
			// This is checked before printing, so the command that calls Application.Quit prints
			// no screen line, and the loop ends.
			if (Engine.quitting) break;
			Console.WriteLine(error ?? host.Screen());
		}
	}

	// Runs one command; returns an error line, or null when it ran.
	public string Command(string line)
	{
		// The caller has trimmed the line and made sure it is not empty, so w[0] always exists.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Every argument is parsed as a number. A word such as a zone name becomes NaN, which only
		// counts as an error in an S, X, Y, DX or DY slot. For example, "tap fire" leaves n[1] as
		// NaN under ZONE and passes.
		float[] n = new float[w.Length];
		for (int i = 1; i < w.Length; i++)
			if (!float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) n[i] = float.NaN;
		string usage = Usage(w[0]);
		if (usage == null) return "error: unknown command '" + w[0] + "'";
		string[] want = usage.Split(' ');
		// The word count must match the usage pattern exactly. "stick 1 0" has three words against
		// four, so it gets the usage line back.
		if (w.Length != want.Length) return "error: usage: " + usage;
		for (int i = 1; i < w.Length; i++)
			if (Array.IndexOf(new[] { "S", "X", "Y", "DX", "DY" }, want[i]) >= 0 && float.IsNaN(n[i]))
				return "error: bad number '" + w[i] + "'";
		switch (w[0])
		{
			case "wait": Gesture(null, Vector2.zero, Vector2.zero, n[1], false); break;
			case "stick":
				Vector2 c = Scenes.StickRect.center;
				// Each axis is clamped to [-1, 1] and scaled by the stick radius. "stick 1 0 0.5"
				// gives 30 frames: the first at the centre, where the stick records its start, and
				// 29 at centre + (100, 0).
				Vector2 push = new Vector2(Mathf.Clamp(n[1], -1, 1), Mathf.Clamp(n[2], -1, 1)) * Scenes.StickRadius;
				Gesture(c, c, c + push, n[3], true);
				break;
			case "drag":
				// The start point (960, 500) lies inside LookRect but outside the fire, jump and
				// reload rectangles, so the drag lands on the look zone.
				Vector2 from = new Vector2(Scenes.LookRect.center.x, 500);
				Gesture(from, from, from + new Vector2(n[1], n[2]), n[3], false);
				break;
			case "hold":
			case "tap":
				Rect? zone = w[1] == "fire" ? Scenes.FireRect : w[1] == "reload" ? Scenes.ReloadRect : w[1] == "jump" ? Scenes.JumpRect : (Rect?)null;
				if (zone == null) return "error: no zone '" + w[1] + "' (fire, reload or jump)";
				Vector2 p = zone.Value.center;
				// A tap lasts one frame, because frameTime / frameTime rounds to 1. The extra
				// frame that follows runs with no touches, so the release is seen.
				Gesture(p, p, p, w[0] == "tap" ? Engine.frameTime : n[2], false);
				if (w[0] == "tap") Engine.Frame();
				break;
			case "key":
				if (w[1] != "escape") return "error: no key '" + w[1] + "' (escape)";
				// Escape is held for one frame and released in the next. Input.EndFrame copies the
				// held keys into the previous-frame set, so GetKeyUp is true only in the second
				// frame.
				Input.SetKey(KeyCode.Escape, true);
				Engine.Frame();
				Input.SetKey(KeyCode.Escape, false);
				Engine.Frame();
				break;
			case "click":
				GameObject go = GameObject.Find(w[1]);
				if (go == null) return "error: no object '" + w[1] + "'";
				// Whatever SendMessage throws becomes the error line, and in that case no frame
				// runs.
				try { go.SendMessage(w[2]); }
				catch (Exception e) { return "error: " + e.Message; }
				Engine.Frame();
				break;
			case "load":
				// LoadLevel only records the pending scene. The Frame call below loads it at the
				// end of that frame.
				Application.LoadLevel(w[1]);
				Engine.Frame();
				break;
		}
		return null;
	}

	/// <summary>
	/// The upper-case words in each pattern name the argument slots, and the number of words is the
	/// exact word count Command requires.
	/// </summary>
	static string Usage(string command)
	{
		switch (command)
		{
			case "wait": return "wait S";
			case "stick": return "stick X Y S";
			case "drag": return "drag DX DY S";
			case "hold": return "hold ZONE S";
			case "tap": return "tap ZONE";
			case "key": return "key KEY";
			case "click": return "click OBJECT METHOD";
			case "load": return "load SCENE";
		}
		return null;
	}

	// A new finger from start, at first then on to the end point (at once, or moving evenly).
	void Gesture(Vector2? start, Vector2 first, Vector2 end, float seconds, bool atOnce)
	{
		// The duration is rounded to whole frames, with a minimum of one. At 1/60 s per frame, 0.5
		// s gives 30 frames, and 0 or 0.001 s gives 1.
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.frameTime));
		int id = ++finger;
		for (int i = 0; i < frames; i++)
		{
			// The moving case reaches end exactly on the last frame (i = 29 of 30 gives a factor
			// of 1). With a single frame only i = 0 runs, so frames - 1 is never divided by zero.
			Vector2 p = i == 0 ? first : atOnce ? end : first + (end - first) * ((float)i / (frames - 1));
			Input.touches = start == null ? new Touch[0] : new[] { new Touch { fingerId = id, position = p } };
			Engine.Frame();
		}
		// Clearing the touches afterwards means later frames see the finger lifted.
		Input.touches = new Touch[0];
	}

	public string Screen()
	{
		StringBuilder s = new StringBuilder();
		s.AppendFormat("{0} t={1:F2}", Engine.sceneName, Time.time);
		// Without a Player-tagged object, as on the menu and map-select scenes, only the active
		// objects whose names start with btn are listed, with their local positions.
		GameObject player = GameObject.FindWithTag("Player");
		if (player == null)
		{
			foreach (GameObject b in Engine.objects)
				if (b.activeInHierarchy && b.name.StartsWith("btn"))
					s.AppendFormat(" | {0} ({1:F0}, {2:F0})", b.name, b.transform.localPosition.x, b.transform.localPosition.y);
			return s.ToString();
		}
		// Scenes.Game builds this Canvas and the children found below together with the player, so
		// these paths are present whenever a player is.
		Transform canvas = GameObject.Find("Canvas").transform;
		foreach (string name in new[] { "TextScore", "TextLevel", "TextBullet", "TextToast" })
		{
			Transform t = canvas.Find(name);
			if (t.gameObject.activeInHierarchy) s.AppendFormat(" | {0} \"{1}\"", name, t.GetComponent<Text>().text);
		}
		// HP is the x scale of HP/Image. " blood" is added while the Damage image is enabled.
		s.AppendFormat(" | HP {0:F2}{1}", canvas.Find("HP/Image").localScale.x, canvas.Find("Damage").GetComponent<Image>().enabled ? " blood" : "");
		if (canvas.Find("GroupPause").gameObject.activeSelf)
			s.AppendFormat(" | GroupPause \"{0}\"", canvas.Find("GroupPause/BG/ButtonSound/Text").GetComponent<Text>().text);
		if (canvas.Find("GroupGameOver").gameObject.activeSelf)
			s.AppendFormat(" | GroupGameOver \"{0}\" \"{1}\"", canvas.Find("GroupGameOver/BG/TextScore").GetComponent<Text>().text,
				canvas.Find("GroupGameOver/BG/TextBestScore").GetComponent<Text>().text);
		foreach (GameObject go in Engine.objects)
			if (go.name == "LevelUpCanvas(Clone)")
				s.AppendFormat(" | \"{0}\" at y {1:F0}", go.transform.Find("Text").GetComponent<Text>().text, go.transform.Find("Text").position.y);
		Transform cam = player.transform.Find("Main Camera");
		float pitch = cam.localRotation.eulerAngles.x;
		// Euler x is in [0, 360). Values above 180 print as 360 - x and others as -x, so looking
		// up reads positive: x = 350 gives 10, and x = 20 gives -20. Adding 0.0 turns a rounded -0
		// into 0.
		s.AppendFormat(" | player {0} yaw {1:F0} pitch {2:F0}", player.transform.position, player.transform.eulerAngles.y, Math.Round(pitch > 180 ? 360 - pitch : -pitch) + 0.0);
		Transform weapons = cam.Find("Weapons");
		foreach (Transform weapon in weapons)
			if (weapon.gameObject.activeSelf)
				s.AppendFormat(" | {0} {1} ({2})", weapon.name, weapon.GetComponent<Animation>().lastStarted, weapons.GetComponent<Animation>().lastStarted);
		// hBar is a non-public instance field, so it is read by reflection. Zombie scripts are
		// assigned to an AITerroist variable in Scenes, so the same FieldInfo serves them.
		FieldInfo bar = typeof(AITerroist).GetField("hBar", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			s.AppendFormat(" | {0} {1} {2}", enemy.name, enemy.transform.position, enemy.GetComponent<Animation>().lastStarted);
			GameObject hBar = (GameObject)bar.GetValue(enemy.GetComponent<AITerroist>());
			// The GameObject's bool conversion skips a missing bar. Child 0 is the bar's fill, and
			// its x scale is printed.
			if (hBar && hBar.activeSelf) s.AppendFormat(" bar {0:F2}", hBar.transform.GetChild(0).localScale.x);
		}
		return s.ToString();
	}
}
