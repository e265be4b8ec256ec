// The start: it does the engine's part for the game's scripts. It builds the menu and online scenes
// (Scenes.cs), reads one command a line from standard input, runs frames on the Unity stand-in and prints
// the screen as a person would read it. See the README for the commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main() => new Game().Run(Console.In, Console.Out);
}

/// <summary>
/// Runs the engine from text commands: only click, key and wait run frames, so whatever type, down,
/// up or axis sets takes effect in a later frame. The quit flag ends both the read loop and any
/// wait in progress.
/// </summary>
public class Game
{
    bool quit;

    public Game()
    {
        // Makes float.Parse in the axis command and the F1 numbers in Show use a dot as the
        // decimal separator, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Engine.scenes["menu"] = Scenes.Menu;
        Engine.scenes["online"] = Scenes.Online;
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("menu");
        Engine.Frame();
    }

    // Runs the commands until the input ends or the game quits.
    public void Run(TextReader input, TextWriter output)
    {
        for (string line; !quit && (line = input.ReadLine()) != null;) Command(line.Trim(), output);
    }

    public void Command(string line, TextWriter output)
    {
        // The first word is the command and the rest, spaces included, is the argument: "axis
        // Mouse X 0.5" gives "axis" and "Mouse X 0.5".
        var words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // A missing object or button is skipped silently, but the frame still runs.
                GameObject.Find(arg)?.GetComponent<Button>()?.Press();
                Engine.Frame();
                break;
            case "type":
                var field = GameObject.Find("ip")?.GetComponent<Text>();
                if (field != null) field.text = arg;
                break;
            case "down":
            case "up":
                // An unknown key name makes Enum.Parse throw, and Command does not catch it.
                Input.Hold(Enum.Parse<KeyCode>(arg), words[0] == "down");
                break;
            case "axis":
                // Splits at the last space so that axis names may hold spaces: "Mouse X -1.5" cuts
                // at 7, giving "Mouse X" and -1.5.
                int cut = arg.LastIndexOf(' ');
                Input.SetAxis(arg.Substring(0, cut), float.Parse(arg.Substring(cut + 1)));
                break;
            case "key":
                // The key is held for exactly one frame, then released without a further frame.
                Input.Hold(Enum.Parse<KeyCode>(arg), true);
                Engine.Frame();
                Input.Hold(Enum.Parse<KeyCode>(arg), false);
                break;
            case "wait":
                // Stops early if a frame makes the game quit; a count of zero or less runs no
                // frame.
                for (int i = int.Parse(arg); i > 0 && !quit; i--) Engine.Frame();
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    static void Show(TextWriter output)
    {
        foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.enabled)) output.WriteLine($"{text.name}: {text.text}");
        output.WriteLine("options: " + (GameObject.Find("optionsInterface") != null ? "shown" : "hidden"));
        output.WriteLine("phone: " + (GameObject.Find("phone") != null ? "shown" : "hidden"));
        var manager = NetworkManager.singleton;
        // Host means that server and client are both active.
        string state = NetworkServer.active ? NetworkClient.active ? "host" : "server" : NetworkClient.active ? "client" : "off";
        output.WriteLine("network: " + state + (state == "off" ? "" : $" {manager.networkAddress} port {manager.networkPort}"));
        var local = Object.FindObjectsOfType<PlayerManager>().FirstOrDefault(p => p.isLocalPlayer);
        if (local != null)
        {
            var view = local.playerCamera.transform.forward;
            // Yaw is atan2 of forward's x and z in degrees, moved into 0 to 360: facing (-1,0,0)
            // gives -90, then 270. Pitch is asin of forward's y, positive upward: (0,0.5,0.866)
            // gives 30.0.
            output.WriteLine($"camera: field of view {local.playerCamera.fieldOfView:F1}, yaw {(Math.Atan2(view.x, view.z) * 180 / Math.PI + 360) % 360:F1}, pitch {Math.Asin(view.y) * 180 / Math.PI:F1}");
        }
        output.WriteLine($"cursor: {Cursor.lockState}, {(Cursor.visible ? "visible" : "hidden")}");
        foreach (var tag in new[] { "Player", "specie", "giant" })
            foreach (var g in GameObject.FindGameObjectsWithTag(tag))
                output.WriteLine($"{tag} {g.name} at {g.transform.position} HP " +
                    (tag == "Player" ? g.GetComponent<PlayerManager>().getCurrentHP : g.GetComponent<MobController>().getMobHp));
        foreach (var shot in Object.FindObjectsOfType<baseProjectileBehavior>()) output.WriteLine($"shot {shot.name} at {shot.transform.position}");
    }
}
