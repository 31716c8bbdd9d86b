// The start: plays the Unity editor's and player's part. It registers the game's six scenes, composed
// in code as the editor would hold them, and the prefabs that the scripts instantiate by name; loads
// Intro; then runs frames and reads typed commands, one a line (README.md lists them). Nothing is
// drawn: after each command it prints the scene's name and every visible text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>A UI button: its OnClick calls the script method that the editor wires to it.</summary>
public class Button : MonoBehaviour
{
	public Action onClick;
}

public static class Host
{
	public static void Main()
	{
		Start();
		Console.Write(Screen());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Run(line);
			Console.Write(Screen());
		}
	}

	/// <summary>Registers the scenes and prefabs and opens Intro, the build's first scene.</summary>
	public static void Start()
	{
		Scenes.Register();
		SceneManager.LoadScene("Intro");
		Engine.Frame();
	}

	public static void Run(string line)
	{
		try
		{
			Command(line);
		}
		catch (Exception e)
		{
			Console.WriteLine($"error: {e.GetBaseException().GetType().Name}: {e.GetBaseException().Message}");
		}
	}

	static void Command(string line)
	{
		string[] words = line.Trim().Split(' ', 3);
		string arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
		switch (words[0])
		{
			case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
				Frames(seconds, null);
				break;
			case "key" when Enum.IsDefined(typeof(KeyCode), arg):
				Frames(Time.deltaTime, Enum.Parse<KeyCode>(arg));
				break;
			case "hold" when Enum.IsDefined(typeof(KeyCode), arg) && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float held):
				Frames(held, Enum.Parse<KeyCode>(arg));
				break;
			case "type" when Find<TMP_InputField>(arg) is TMP_InputField field:
				field.text = rest;
				break;
			case "click" when Find<Button>(arg) is Button button:
				button.onClick();
				Engine.Frame();
				break;
			case "join" when rest != "":
				PhotonNetwork.AddOtherPlayer(arg, rest);
				Engine.Frame();
				break;
			case "leave" when arg != "":
				PhotonNetwork.RemoveOtherPlayer((arg + " " + rest).Trim());
				Engine.Frame();
				break;
			case "type":
			case "click":
				Console.WriteLine($"no visible {(words[0] == "type" ? "field" : "button")} named '{arg}'");
				break;
			default:
				Console.WriteLine($"unknown command: '{line}' (wait S, key K, hold K S, type FIELD TEXT, click BUTTON, join ROOM NAME, leave NAME, quit)");
				break;
		}
	}

	static void Frames(float seconds, KeyCode? key)
	{
		int frames = Math.Max(1, Mathf.RoundToInt(seconds / Time.deltaTime));
		for (int i = 0; i < frames; i++)
		{
			if (key is KeyCode k)
			{
				Input.held.Add(k);
				if (i == 0) { Input.pressed.Add(k); }
			}
			Engine.Frame();
			Input.pressed.Clear();
		}
		Input.held.Clear();
	}

	/// <summary>The scene's name, then each visible text as name: text (input fields in brackets).</summary>
	public static string Screen()
	{
		var screen = new StringBuilder($"[{SceneManager.GetActiveScene().name}]\n");
		foreach (Behaviour c in UnityEngine.Object.FindObjectsOfType<Behaviour>().Where(Visible))
		{
			if (c is TMP_Text text) { screen.Append($"{c.gameObject.name}: {text.text}\n"); }
			if (c is TMP_InputField field) { screen.Append($"{c.gameObject.name}: [{field.text}]\n"); }
		}
		return screen.ToString();
	}

	static T Find<T>(string name) where T : Behaviour =>
		UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name && Visible(c));

	/// <summary>Active in the hierarchy, enabled, and under no disabled Canvas.</summary>
	static bool Visible(Behaviour c)
	{
		if (!c.enabled || !c.gameObject.activeInHierarchy) { return false; }
		for (Transform t = c.transform; t != null; t = t.parent)
			if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) { return false; }
		return true;
	}
}
