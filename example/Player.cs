// The player's side of the start: each command stands in for a touch, a tilt or a key of the device, and
// `screen` prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Beltalix;

/// <summary>
/// Turns typed commands into the player's input on the device and reports back what the screen
/// shows. Do reads one line and routes it to a handler. Most handlers set pointer, tilt, key, GUI
/// or dialog input and then run frames with Host at Program.Step, so the game reads that input at a
/// frame start. Tap and Screen share ScreenPoint, which decides what counts as visible, and Named,
/// which matches text loosely. Screen lists scenes, states, menus, labels, buttons, GUI items,
/// music, ships, the loader and the dialog, and numbers the dialog answers that the answer command
/// takes.
/// </summary>
public static class Player
{
	// Runs one command; returns what to print, or null once the app has quit.
	public static string Do(string line)
	{
		// Splitting into at most two parts keeps everything after the first space as one argument,
		// so a button text with spaces reaches Tap whole. Only the command word is lower-cased;
		// the argument keeps its case.
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0].ToLowerInvariant())
		{
			// A blank line prints nothing instead of an unknown-command error.
			case "": return string.Empty;
			// A bad number prints an error and advances no time.
			case "wait": if (!Number(arg, out float seconds)) return NotANumber(arg); Host.Run(seconds, Program.Step); return string.Empty;
			case "screen": return Screen();
			case "tap": return Tap(arg);
			case "swipe": return Swipe(arg);
			// Only the x of the acceleration is set, and it stays until the next tilt; one frame
			// lets the game read it.
			case "tilt": if (!Number(arg, out float tilt)) return NotANumber(arg); Input.SetAcceleration(new Vector3(tilt, 0, 0)); return Frames(1);
			// PressKey only queues the key, and Input.NewFrame at the next frame start turns it
			// into GetKeyDown for that one frame, so the frame run here is what delivers it.
			case "back": Input.PressKey(KeyCode.Escape); return Frames(1);
			case "answer": return Answer(arg);
			// Pausing runs no frame, while resume runs one so the game gets a frame after coming
			// back.
			case "pause": Host.Pause(true); return string.Empty;
			case "resume": Host.Pause(false); return Frames(1);
			// Null tells Main to stop reading commands.
			case "quit": Host.Quit(); return null;
			default: return "unknown command: " + parts[0] + "\n";
		}
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same under any system locale; NumberStyles.Float
	/// allows a sign, a decimal point and an exponent.
	/// </summary>
	static bool Number(string s, out float n) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n);

	static string NotANumber(string s) => "not a number: " + s + "\n";

	/// <summary>
	/// Returns an empty string so a handler can end with return Frames(1) and print nothing.
	/// </summary>
	static string Frames(int n)
	{
		for (int i = 0; i < n; i++) Host.Frame(Program.Step);
		return string.Empty;
	}

	// Where a camera shows the object on the screen, if any shows it.
	static Vector3? ScreenPoint(Component c)
	{
		// Enabled cameras are tried from the highest depth down, and the first one that sees the
		// object gives the point. Only the transform's position is tested, not the object's size,
		// so an object whose centre is off screen counts as hidden.
		foreach (Camera cam in Host.Live<Camera>().Where(cam => cam.enabled).OrderByDescending(cam => cam.depth))
		{
			Vector3 p = cam.WorldToScreenPoint(c.transform.position);
			// p.z > 0 keeps points in front of the camera. On the default 640 x 960 screen a point
			// at (320, 480, 10) passes and one at (700, 480, 10) does not.
			if (p.z > 0 && p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height) return p;
		}
		return null;
	}

	static bool Visible(Component c) => ScreenPoint(c) != null;

	/// <summary>
	/// Walks up the parents, so a label anywhere under a button counts as belonging to that button.
	/// </summary>
	static bool OnButton(Transform t) => t != null && (t.GetComponent(typeof(UIButton)) != null || OnButton(t.parent));

	/// <summary>
	/// Null text counts as empty; Do has already trimmed the typed name.
	/// </summary>
	static bool Named(string text, string name) => string.Equals((text ?? string.Empty).Trim(), name, StringComparison.OrdinalIgnoreCase);

	// A visible button by its text or name (touched where it shows, tapped as the finger lifts), else a GUI button, else any visible object by name.
	static string Tap(string name)
	{
		// Either the button's text or its GameObject name can match, without regard to case.
		UIButton button = Host.Live<UIButton>().Where(Visible).FirstOrDefault(b => Named(b.Text, name) || Named(b.name, name));
		if (button != null)
		{
			Vector3 at = ScreenPoint(button).Value;
			// The press and release straddle a frame, so Input reports a down edge and then an up
			// edge in the last frame; button.Tap then calls the button's method itself.
			Input.SetMouse(at, true);
			Frames(1);
			Input.SetMouse(at, false);
			button.Tap();
			return Frames(1);
		}
		if (GUI.Items.Any(i => i.isButton && Named(i.text, name)))
		{
			// Press takes the text exactly as drawn, not the typed name, because GUI.Button finds
			// the press by exact string. The press is queued, and GUI.Button returns true during
			// the next frame.
			GUI.Press(GUI.Items.First(i => i.isButton && Named(i.text, name)).text);
			return Frames(1);
		}
		// As a last resort, any visible object with that name gets a press and release at its
		// screen point, but no button call.
		GameObject target = Host.Live<Transform>().Select(t => t.gameObject).FirstOrDefault(go => Named(go.name, name) && Visible(go.transform));
		if (target == null) return "nothing to tap: " + name + "\n";
		Vector3 p = ScreenPoint(target.transform).Value;
		Input.SetMouse(p, true);
		Frames(1);
		Input.SetMouse(p, false);
		return Frames(1);
	}

	// A finger drawn a quarter of the screen width across its middle: "swipe left" moves it from right to left.
	static string Swipe(string dir)
	{
		Vector3 mid = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
		// The direction word must be lower case, since Do does not lower-case the argument.
		Vector3 way = dir == "left" ? Vector3.left : dir == "right" ? Vector3.right : dir == "up" ? Vector3.up : dir == "down" ? -Vector3.up : Vector3.zero;
		// Any other word prints the usage and moves nothing.
		if (way == Vector3.zero) return "swipe left|right|up|down\n";
		// The length comes from the width even for up and down, so on a 640-wide screen the finger
		// travels 160 px either way.
		way *= UnityEngine.Screen.width * 0.25f;
		const int steps = 8;
		// Nine points run from half a length before the centre to half a length after it, one
		// frame each. On 640 x 960, swipe left goes from x 400 down to 240 at y 480, and the
		// release at the end point takes one more frame.
		for (int i = 0; i <= steps; i++)
		{
			Input.SetMouse(mid + way * ((float)i / steps - 0.5f), true);
			Frames(1);
		}
		Input.SetMouse(mid + way * 0.5f, false);
		return Frames(1);
	}

	static string Answer(string arg)
	{
		AndroidPopupManager dialogs = (AndroidPopupManager)PopupManager.Instance;
		if (dialogs.Current == null) return "no dialog open\n";
		// NumberStyles.None accepts digits only, so a sign, a negative number or an empty argument
		// all fail to parse. The button count bounds the value from above.
		if (!int.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out int n) || n >= dialogs.Current.buttons.Length)
			return "no answer " + arg + ": the dialog's answers are 0 to " + (dialogs.Current.buttons.Length - 1) + "\n";
		// No field texts are passed, so a prompt answered here gets empty strings for its fields.
		dialogs.Answer(n);
		return Frames(1);
	}

	public static string Screen()
	{
		// Each section is read from live objects at the moment of the call. GUI items are those
		// drawn in the last frame, since GUI.NewFrame clears them at every frame start.
		StringBuilder s = new StringBuilder();
		s.Append("scenes: ").Append(string.Join(", ", Host.LoadedScenes)).Append('\n');
		foreach (InternalStateManager m in Host.Live<InternalStateManager>())
			if (m.GetCurrentState() != null) s.Append("state: ").Append(m.GetCurrentState().id).Append('\n');
		foreach (Menu3DState state in Host.Live<Menu3DState>().Where(Visible)) s.Append("menu: ").Append(state.id).Append('\n');
		foreach (Popup popup in Host.Live<Popup>().Where(p => p.IsShowing())) s.Append("popup: ").Append(popup.name).Append('\n');
		foreach (SpriteText text in Host.Live<SpriteText>().Where(Visible))
			if (text.Text.Length > 0 && !OnButton(text.transform)) s.Append("text: ").Append(text.Text.Replace("\n", " / ")).Append('\n');
		foreach (UIButton b in Host.Live<UIButton>().Where(Visible))
		{
			UILanravexButton lb = b as UILanravexButton;
			// A button with empty text is shown by its GameObject name, which Tap also accepts.
			s.Append("button: [").Append(b.Text.Length > 0 ? b.Text : b.name).Append(']').Append(lb != null && !lb.isEnabled ? " (disabled)" : string.Empty).Append('\n');
		}
		foreach (ProgressTableEntry e in Host.Live<ProgressTableEntry>().Where(Visible)) s.Append("item: ").Append(e.GetItem().id).Append(e.locked.active ? " (locked)" : string.Empty).Append('\n');
		foreach (GUI.Item item in GUI.Items) s.Append(item.isButton ? "gui button: [" : "gui label: ").Append(item.text).Append(item.isButton ? "]" : string.Empty).Append('\n');
		foreach (AudioObject a in Host.Live<AudioObject>())
			if (a.type == AudioObject.TYPE.MUSIC && a.GetComponent<AudioSource>().isPlaying) s.Append("music: ").Append(a.GetComponent<AudioSource>().clip.name).Append('\n');
		foreach (VehicleEntity ship in Host.Live<VehicleEntity>()) s.Append(View(ship));
		AndroidPopupManager dialogs = (AndroidPopupManager)PopupManager.Instance;
		if (dialogs.LoaderText != null) s.Append("loading: ").Append(dialogs.LoaderText).Append('\n');
		if (dialogs.Current != null)
		{
			s.Append("dialog: ").Append(dialogs.Current.title).Append(": ").Append(dialogs.Current.message).Append('\n');
			// Answers are numbered from 0, the same numbers the answer command takes.
			for (int i = 0; i < dialogs.Current.buttons.Length; i++) s.Append("  answer ").Append(i).Append(": ").Append(dialogs.Current.buttons[i]).Append('\n');
		}
		return s.ToString();
	}

	// The track in front of the player's ship, as the game view shows it: a wall in its line, and the triangles,
	// boosters and jump ramps of the next 60 m with how far they lie to the side.
	static string View(VehicleEntity ship)
	{
		Vector3 at = ship.transform.position;
		StringBuilder s = new StringBuilder("ship: x ").Append(at.x.ToString("0.0", CultureInfo.InvariantCulture));
		// The ray starts 0.6 above the ship, looks 60 ahead along world forward and hits only the
		// Obstacle layer. NameToLayer gives that name a user layer the first time it is asked for.
		if (Physics.Raycast(at + Vector3.up * 0.6f, Vector3.forward, out RaycastHit wall, 60, 1 << LayerMask.NameToLayer("Obstacle")))
			s.Append(", wall ").Append(Mathf.RoundToInt(wall.distance)).Append(" ahead");
		foreach (Entity e in Host.Live<Entity>())
		{
			Vector3 d = e.transform.position - at;
			// Orbs and boosters whose gfx has an x scale of zero or less are left out; jumps are
			// always kept.
			string kind = e is OrbEntity o ? (o.gfx.localScale.x > 0 ? "triangle" : null) : e is BoosterEntity b ? (b.gfx.localScale.x > 0 ? "booster" : null) : e is JumpEntity ? "jump" : null;
			// Only entities strictly between 0 and 60 ahead are listed. At d = (-1.5, 0, 12.2)
			// this reads "triangle 12 ahead 1.5 left", and a d.x of exactly 0 reads right.
			if (kind != null && d.z > 0 && d.z < 60)
				s.Append(", ").Append(kind).Append(' ').Append(Mathf.RoundToInt(d.z)).Append(" ahead ").Append(Mathf.Abs(d.x).ToString("0.0", CultureInfo.InvariantCulture)).Append(d.x < 0 ? " left" : " right");
		}
		return s.Append('\n').ToString();
	}
}
