// Stand-in for Unity's player: loads the first scene of the build (or the one named on the command line), then runs
// frames at 60 per second, handing the lines typed on stdin (read on a background thread) to the input stand-in
// during the frame, after a scene load due and before Update, as Unity's input reaches the game in its frame.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
    static class Program
    {
        const int FrameRate = 60;

        static int Main(string[] args)
        {
            SceneManager.sceneProvider = Scenes.Build;
            Resources.prefabMade = Prefabs.Dress;
            if (args.Length > 0) SceneManager.LoadScene(args[0]);
            else SceneManager.LoadScene(0);

            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = System.Console.ReadLine()) != null) lines.Enqueue(line);
            }) { IsBackground = true };
            reader.Start();

            bool quit = false;
            Host.onFrame += () =>
            {
                while (!quit && lines.TryDequeue(out var line)) quit = !Commands.Run(line);
            };

            var clock = Stopwatch.StartNew();
            for (long frame = 1; !quit; frame++)
            {
                Host.Frame();
                long wait = frame * 1000 / FrameRate - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
            Host.Reset();
            return 0;
        }
    }
}
