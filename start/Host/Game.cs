// The engine's part of a running game, shared by the start program and the tests: a data folder of its
// own, the server stand-in in-process on 127.0.0.1 (the client's SERVER_URL points at it), the levels'
// objects built when the game loads them (Scenes), frames, and what a frame shows as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace GameHost {
    public sealed class Game : IDisposable {
        public readonly string DataFolder;
        public readonly int Port, SocketPort;
        readonly GameServer.Server server;
        // The server stand-in, for an operator's changes of its state (Server.Edit).
        public GameServer.Server Server => server;
        readonly GameServer.SocketServer socket;

        Game(string dataFolder) {
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            Port = FreePort();
            server = new GameServer.Server(Port, Path.Combine(dataFolder, "server-state.json"));
            // The server's clock runs with the game's time (the frames'), from the clock's time at the start or
            // the state's last time where that is later (the game's time runs ahead of the clock).
            long start = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), server.LastTime);
            GameServer.Server.Clock = () => start + (long)Time.time;
            server.Start();
            socket = new GameServer.SocketServer(0);
            socket.Start();
            SocketPort = socket.Port;
            GameServer.Server.SocketPort = SocketPort;
        }

        // Resets the engine, starts the server and loads level 0. A new data folder (null: a fresh one)
        // is a new device and a new player.
        public static Game Start(string dataFolder = null) {
            dataFolder ??= Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            EngineHost.Reset();
            NGUIHost.Reset();
            HostInput.Clear();
            EngineHost.DataRoot = Path.Combine(dataFolder, "device");
            HostInput.SetScreenSize(640, 960);
            Prefabs.Install();
            EngineHost.JavaCall = NativeStore.Call;
            var game = new Game(dataFolder);
            PlayerPrefs.SetString(UnityNet.SERVER_URL_KEY, "http://127.0.0.1:" + game.Port + "/");
            PlayerPrefs.Save();
            EngineHost.LevelNames = Scenes.Names;
            EngineHost.LevelLoader = (index, name, additive) => Scenes.Build(index);
            Application.LoadLevel(0);
            return game;
        }

        static int FreePort() {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Frames(int n) {
            for (int i = 0; i < n; i++) Frame();
        }

        // One frame, after the running requests have answered (game time follows the frames, so a
        // request would time out in a few fast frames); a request that takes more than a second of the
        // clock lets the frames go on.
        static void Frame() {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (EngineHost.PendingDownloads > 0 && clock.ElapsedMilliseconds < 1000) System.Threading.Thread.Sleep(1);
            NativeStore.Answer();
            EngineHost.Frame();
        }

        // Runs frames until the condition holds; false when it still does not after maxFrames.
        public bool RunUntil(Func<bool> done, int maxFrames = 3000) {
            for (int i = 0; i < maxFrames; i++) {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        // Runs frames until what the screen shows has stayed the same for the given frames (the game
        // waits for the player), at most maxFrames; false when it still changes. What moves (an arrow
        // that shakes) and what counts (a build's time left) do not count as a change: the screens are
        // compared without their places and digits.
        // Each new screen on the way that stays a moment (ten frames: not the steps of a menu sliding
        // in) goes to shown (if given).
        public bool RunUntilIdle(int maxFrames = 3000, int stableFrames = 60, Action<string> shown = null) {
            string last = null, told = null;
            int same = 0;
            return RunUntil(() => {
                string now = Screen(), key = System.Text.RegularExpressions.Regex.Replace(Unplaced(now), "[0-9]", "");
                same = key == last && EngineHost.PendingDownloads == 0 ? same + 1 : 0;
                last = key;
                if (same == 10 && key != told) {
                    told = key;
                    shown?.Invoke(now);
                }
                return same >= stableFrames;
            }, maxFrames);
        }

        // The screen's text without the places and sizes of what it shows.
        public static string Unplaced(string screen) => System.Text.RegularExpressions.Regex.Replace(screen, @"\[[-0-9,x ]*\]", "");

        // The levels loaded since level 0, by name, in the order the game loaded them.
        public IReadOnlyList<string> Levels => Scenes.Loaded;

        // What the last frame shows: the GUI records (all but empty labels and nameless pictures), the
        // visible widgets of the widget UI, and the buildings of the city that a tap reaches.
        public string Screen() {
            var w = new StringBuilder();
            w.Append("levels: ").AppendLine(string.Join(", ", Scenes.Loaded));
            // A picture drawn in tiles (a row of the same texture) shows as one line with its count.
            GUIRecord last = null;
            int same = 0;
            foreach (var r in GUIRecorder.Records.Where(r => r.Rect.width > 0 && r.Rect.height > 0 &&
                    (!string.IsNullOrEmpty(r.Text) || r.Kind != "Label" && (r.Kind != "DrawTexture" || r.TextureName != null)))) {
                bool tile = last != null && r.Kind == "DrawTexture" && last.Kind == r.Kind && last.TextureName == r.TextureName && string.IsNullOrEmpty(r.Text);
                if (tile) { same++; continue; }
                if (same > 0) w.Append("    (").Append(same).AppendLine(" more tiles)");
                same = 0;
                last = r;
                w.Append("  ").AppendLine(r.ToString());
            }
            if (same > 0) w.Append("    (").Append(same).AppendLine(" more tiles)");
            foreach (var line in Widgets.Visible()) w.Append("  ").AppendLine(line);
            foreach (var line in Scenes.Clickables()) w.Append("  ").AppendLine(line.ToString());
            return w.ToString();
        }

        // Clicks the topmost GUI button (or field, toggle) with the text, else the middle of a label or
        // picture with that text or texture, or of a button with that background (what covers the
        // point takes the click), else a visible widget with it, else a building of the city by that
        // name; false when nothing shows it. Over the widget panes' menu (the menus below it only
        // draw) a widget with the text comes first.
        public bool Click(string text) {
            if (MenuMgr.instance?.Top() is NGUIMenuPanesMenu && Widgets.Click(text)) {
                Settle();
                return true;
            }
            var r = GUIRecorder.Records.LastOrDefault(x => x.Text == text && x.Kind != "Label")
                ?? GUIRecorder.Records.LastOrDefault(x => x.Text == text || x.TextureName == text || x.Kind == "Button" && x.Background == text)
                ?? GUIRecorder.Records.LastOrDefault(x => x.Kind != "Label" && (x.Text ?? "").Contains(text));
            if (r != null) {
                HostInput.Click(r);
                Settle();
                return true;
            }
            if (Widgets.Click(text)) {
                Settle();
                return true;
            }
            var o = Scenes.Clickables().FirstOrDefault(c => c.Name == text);
            if (o != null) {
                HostInput.Click(o.At);
                Settle();
                return true;
            }
            return false;
        }

        // A tap at a point of the screen (GUI pixels, from the top left).
        public void Tap(float x, float y) {
            HostInput.Click(x, y);
            Settle();
        }

        // A drag from one point of the screen to another (GUI pixels, from the top left): the finger
        // goes down, moves there in eight frames and lets go.
        public void Drag(float x1, float y1, float x2, float y2) {
            HostInput.Drag(x1, y1, x2, y2, 8);
            Settle();
        }

        // Types into the focused field: a GUI field takes the keys, a widget input the text.
        public void Type(string text) {
            if (!Widgets.Type(text)) HostInput.Type(text);
            Settle();
        }

        // Runs the queued input and one frame more.
        public void Settle() {
            while (HostInput.Pending > 0) Frame();
            Frame();
        }

        // The game lets go of what it kept (its own restart: the network, its managers, its data), the
        // engine drops its objects, the server keeps the game's time (the next start goes on from it) and stops.
        public void Dispose() {
            try {
                if (GameMain.instance() != null) GameMain.instance().restartGame();
            } finally {
                server.Edit(s => s["clock"] = GameServer.Server.Now);
                EngineHost.Reset();
                server.Stop();
                socket.Stop();
            }
        }
    }
}
