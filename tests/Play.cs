using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example as a player would: its commands in, its screen out.
public class Play
{
    public readonly Game game = new Game();

    /// <summary>
    /// Each Play reseeds Random so runs repeat; tests share this and the engine's other global
    /// state, which is why the assembly runs them one at a time.
    /// </summary>
    public Play(int seed = 1) => UnityEngine.Random.InitState(seed);

    public string Do(params string[] commands)
    {
        var output = new StringWriter();
        // One command per line; the output of all of them comes back as one string.
        game.Run(new StringReader(string.Join("\n", commands)), output);
        return output.ToString();
    }

    // Runs the frames one at a time, calling back after each with its index.
    public void Frames(int count, Action<int> each)
    {
        for (int i = 0; i < count; i++)
        {
            Do("wait 1");
            each(i);
        }
    }

    // The objects of that kind that appear while the frames run, with the frame each first shows in.
    public List<(T item, int frame)> Appearing<T>(int frames) where T : UnityEngine.Component
    {
        var seen = new List<(T item, int frame)>();
        // ToList ends the query before AddRange, because Where reads seen, and adding to a List
        // while it is being enumerated throws.
        Frames(frames, i => seen.AddRange(UnityEngine.Object.FindObjectsOfType<T>().Where(t => seen.All(s => s.item != t)).Select(t => (t, i)).ToList()));
        return seen;
    }

    // Runs frames until done, at most the given number; returns how many ran.
    public int Until(Func<bool> done, int most = 1000)
    {
        int frames = 0;
        // done is checked before each frame, so a condition already true gives 0 and reaching the
        // cap gives most.
        for (; frames < most && !done(); frames++) Do("wait 1");
        return frames;
    }

    // The value of a line "name: value" of the screen.
    public string Show(string name) =>
        Do("show").Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);
}

// A hosted game that has started, with its local player.
public abstract class InGame
{
    protected readonly Play play = new Play();

    /// <summary>
    /// R readies the only player, which starts the game.
    /// </summary>
    protected InGame() => play.Do("click play", "key R", "wait 1");

    protected static PlayerManager Local => UnityEngine.GameObject.Find("playerID 1").GetComponent<PlayerManager>();
}
