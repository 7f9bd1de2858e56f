// Runs the piece in Unity's place: it does the host's part for the scripts in src/. It builds the scene,
// calls Start, then Update about 60 times a second, and passes on the keys typed on standard input.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static GameObject BuildScene()
    {
        GameObject scene = new GameObject("rain sine");
        scene.AddComponent<AudioReverbZone>();
        scene.AddComponent<reverbAnimator>();
        scene.AddComponent<md_rain_sine>();
        scene.SendMessage("Start");
        return scene;
    }

    // One frame: the clock, at most one released key, then Update.
    public static void Step(GameObject scene, float time, KeyCode? released)
    {
        Time.time = time;
        Input.released = released;
        scene.SendMessage("Update");
    }

    static void Main()
    {
        ConcurrentQueue<KeyCode> typed = new ConcurrentQueue<KeyCode>();
        Thread reader = new Thread(() =>
        {
            int c;
            while ((c = System.Console.Read()) != -1)
            {
                char key = char.ToLowerInvariant((char)c);
                // Only 1 to 4 and m get through, and their lower-case character codes equal the
                // KeyCode values, e.g. '1' is 49 (Alpha1) and 'm' is 109 (M), so the cast needs no
                // table.
                if ((key >= '1' && key <= '4') || key == 'm')
                {
                    typed.Enqueue((KeyCode)key);
                }
            }
        });
        // A background thread cannot keep the process alive while it is blocked in Console.Read.
        reader.IsBackground = true;
        reader.Start();

        GameObject scene = BuildScene();
        Stopwatch clock = Stopwatch.StartNew();
        // Runs until standard input closes and every queued key has had its frame; at most one key
        // is passed per frame.
        while (reader.IsAlive || !typed.IsEmpty)
        {
            KeyCode key;
            Step(scene, (float)clock.Elapsed.TotalSeconds, typed.TryDequeue(out key) ? key : null);
            // 1000 / 60 is 16 in integer division, so frames come a little faster than 60 a
            // second; the clock, not the count, gives the time.
            Thread.Sleep(1000 / 60);
        }
    }
}
