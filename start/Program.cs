// The start: boots the game through the host (GameHost.Game), prints each screen it shows, and takes
// typed commands: click <text>, tap <x> <y>, drag <x1> <y1> <x2> <y2>, type <text>, frames <n>, screen, gui, quit.
using System;
using System.Globalization;
using GameHost;

public static class Program {
    // After each command the game runs until its screen stays the same for eleven seconds of game time
    // (it waits for the player; the prelude's story turns a page every ten).
    const int MaxFrames = 6000, IdleFrames = 330;

    public static int Main(string[] args) {
        // The data folder (the device's files and the server's state): a fresh one unless given.
        string data = args.Length > 0 ? args[0] : null;
        // HOST_RETHROW=1: an exception in a game message stops the start (with its stack) instead of being logged.
        UnityEngine.EngineHost.RethrowExceptions = Environment.GetEnvironmentVariable("HOST_RETHROW") == "1";
        using var game = Game.Start(data);
        Console.WriteLine("data folder: " + game.DataFolder + ", server on 127.0.0.1:" + game.Port);
        string last = null;
        void Show(string screen) {
            if (Game.Unplaced(screen) == last) return;
            last = Game.Unplaced(screen);
            Console.WriteLine("---- screen");
            Console.Write(screen);
        }
        game.RunUntilIdle(MaxFrames, IdleFrames, Show);
        string line;
        while ((line = Console.ReadLine()) != null) {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space), arg = space < 0 ? "" : line.Substring(space + 1);
            switch (cmd) {
                case "click":
                    if (!game.Click(arg)) Console.WriteLine("nothing shows \"" + arg + "\"");
                    break;
                case "tap":
                case "drag":
                    string[] xy = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var p = new float[xy.Length];
                    bool ok = xy.Length == (cmd == "tap" ? 2 : 4);
                    for (int i = 0; ok && i < xy.Length; i++) ok = float.TryParse(xy[i], NumberStyles.Float, CultureInfo.InvariantCulture, out p[i]);
                    if (!ok) Console.WriteLine(cmd == "tap" ? "tap <x> <y>" : "drag <x1> <y1> <x2> <y2>");
                    else if (cmd == "tap") game.Tap(p[0], p[1]);
                    else game.Drag(p[0], p[1], p[2], p[3]);
                    break;
                case "type": game.Type(arg); break;
                case "frames": game.Frames(int.TryParse(arg, out int n) ? n : 1); Show(game.Screen()); continue;
                case "screen": last = null; Show(game.Screen()); continue;
                case "gui": UnityEngine.GUIRecorder.Print(Console.Out); continue;
                case "quit": return 0;
                case "": continue;
                default: Console.WriteLine("commands: click <text>, tap <x> <y>, drag <x1> <y1> <x2> <y2>, type <text>, frames <n>, screen, gui, quit"); continue;
            }
            game.RunUntilIdle(MaxFrames, IdleFrames, Show);
            Show(game.Screen());
        }
        return 0;
    }
}
