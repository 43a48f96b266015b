/*
 * Starts a local HTTP game server or TCP listener on a free loopback port, drives the client's
 * networking by pumping engine frames, and checks what comes back. The tests share the
 * NetworkManager.Instance singleton. Each socket test calls Create, RegisterHandler and Connect,
 * pumps Update until Connected, and only then sends. Its finally block closes the connection and
 * registers the game's own handler again, so later tests do not reach the catcher.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The client's requests to the game server (its stand-in here) and its chat socket.
[Collection("Engine")]
public class NetworkTests
{
    /// <summary>
    /// An empty component whose only use here is as the host object handed to UnityNet.init.
    /// </summary>
    class NetHost : MonoBehaviour { }

    /// <summary>
    /// Registered under opcode 8005, it keeps the last chatinfo decoded from the socket; the test
    /// polls Received until it is non-null.
    /// </summary>
    class ChatCatcher : IPacketHandler
    {
        public dorbenex.chatinfo Received;
        public int Opcode => 8005;
        public void Handle(byte[] bytes) => Received = NetworkManager.GetPacket<dorbenex.chatinfo>(bytes);
    }

    /// <summary>
    /// Overrides MsgHandler.Handle, so registering it takes the place of the game's MsgHandler
    /// until the finally block puts a new one back.
    /// </summary>
    class PushCatcher : MsgHandler
    {
        public quavania.msg_package Received;
        public override void Handle(byte[] bytes) => Received = NetworkManager.GetPacket<quavania.msg_package>(bytes);
    }

    /// <summary>
    /// Binding port 0 lets the OS pick an unused port, which is read back and released for the
    /// server to bind.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Pumps frames with a 5 ms sleep until the condition holds or 10 seconds pass; the final
    /// assert re-checks it, so a timeout fails the test instead of hanging.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            EngineHost.Frame();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done());
    }

    [Fact]
    public void AnAnswerReachesTheOkCallbackAndARefusalTheErrorCallback()
    {
        EngineHost.Reset();
        // A fresh temp state file per run keeps server state apart between runs; it is deleted in
        // finally.
        string state = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json");
        int port = FreePort();
        var server = new GameServer.Server(port, state);
        server.Start();
        try
        {
            // Points the client's server address at the local server's port.
            PlayerPrefs.SetString(UnityNet.SERVER_URL_KEY, "http://127.0.0.1:" + port + "/");
            UnityNet.init("test-device", new GameObject("net").AddComponent<NetHost>());
            UnityNet.selectServer(fortress.SELSARENNet.URL_US_OFFICIAL);

            HashObject time = null;
            // No error callback is given; only the answer is awaited.
            UnityNet.reqServerTime(new Action<HashObject>(r => time = r), null);
            RunUntil(() => time != null);
            Assert.True(fortress.Global.ToBool(time["ok"]));
            Assert.True(fortress.Global.INT64(time["restime"]) > 0);

            // No player has this id, so the server refuses with its code.
            string code = null;
            bool okCalled = false;
            // The ok callback only raises a flag, so the test can show that the refusal reached
            // the error callback alone; the code arrives as its second string.
            UnityNet.getSeed(999, new Action<HashObject>(r => okCalled = true), new Action<string, string>((msg, c) => code = c));
            RunUntil(() => code != null);
            Assert.Equal("3", code);
            Assert.False(okCalled);
        }
        finally
        {
            server.Stop();
            File.Delete(state);
        }
    }

    [Fact]
    public void AnAllianceBossInviteSentOnTheSocketComesBackAsAChatPush()
    {
        EngineHost.Reset();
        int port = FreePort();
        var server = new GameServer.SocketServer(port);
        server.Start();
        try
        {
            var catcher = new ChatCatcher();
            NetworkManager.Instance.Create(8192, 8192);
            NetworkManager.Instance.RegisterHandler(catcher);
            NetworkManager.Instance.Connect("127.0.0.1", port);
            // SocketConnect.Update pumps the manager each frame; here the test does.
            RunUntil(() => { NetworkManager.Instance.Update(); return NetworkManager.Instance.Connected; });
            // Signup goes first, under player 7, the same id the invite then carries as its
            // sender.
            NetworkManager.Instance.Send(new egs_packet.signup { playerid = 7, nick = "Arthur" }, "Signup");
            // (The one line that comes back to its sender, who shows the others as it sends them.)
            var invite = new dorbenex.chatinfo { senderid = 7, sendernick = "Arthur", msg = "hello" };
            invite.extattr.Add(new dorbenex.sigpara { key = "additionalInfo", val = "alliance_boss" });
            NetworkManager.Instance.Send(invite, "Chat");
            RunUntil(() => { NetworkManager.Instance.Update(); return catcher.Received != null; });
            Assert.Equal("hello", catcher.Received.msg);
            Assert.Equal("Arthur", catcher.Received.sendernick);
        }
        finally
        {
            // The connection closes before the handler is swapped, so no packet reaches the
            // catcher afterwards.
            NetworkManager.Instance.Close();
            // The game's handler of chat pushes back in place of the catcher (SocketConnect registers it once a process).
            NetworkManager.Instance.RegisterHandler(new ChatinfoHandler());
            server.Stop();
        }
    }

    [Fact]
    public void AMessagePushTravelsUnderTheOpcodeOfItsHandler()
    {
        EngineHost.Reset();
        // A bare listener serves as the peer here, because the test needs only an echo.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var catcher = new PushCatcher();
            NetworkManager.Instance.Create(8192, 8192);
            NetworkManager.Instance.RegisterHandler(catcher);
            NetworkManager.Instance.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // The peer sends back whatever comes, as a server pushes a siege recall.
            using var peer = listener.AcceptTcpClient();
            // The echo runs on a background task; its exception when the connection closes at the
            // end of the test is swallowed.
            System.Threading.Tasks.Task.Run(() => { try { peer.GetStream().CopyTo(peer.GetStream()); } catch (Exception) { } });
            RunUntil(() => { NetworkManager.Instance.Update(); return NetworkManager.Instance.Connected; });
            var recall = new ixmeto.msg_awsiege_recall { siegeId = 3, fromPlayerId = 7, knightId = 12 };
            // The recall is serialized into a package under msgcode 9002. The echoed bytes return
            // as a package, which goes to the registered PushCatcher.
            NetworkManager.Instance.Send(new quavania.msg_package { msgcode = 9002, mdata = recall.Serialize() });
            RunUntil(() => { NetworkManager.Instance.Update(); return catcher.Received != null; });
            Assert.Equal(7, ixmeto.msg_awsiege_recall.Deserialize(catcher.Received.mdata).fromPlayerId);
        }
        finally
        {
            NetworkManager.Instance.Close();
            NetworkManager.Instance.RegisterHandler(new MsgHandler());
            listener.Stop();
        }
    }

    [Fact]
    public void ASocketIsConnectedUntilItsPeerResetsTheConnection()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var socket = new SocketBase();
        try
        {
            bool connected = false;
            socket.Create((int)SOCKET_TYPE.TCPSOCKET);
            // The callback finishes the connect with EndConnect on the socket in AsyncState, then
            // sets the flag that SpinUntil polls from this thread.
            socket.AsynConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, ar => { ((Socket)ar.AsyncState).EndConnect(ar); connected = true; });
            using Socket peer = listener.AcceptSocket();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => connected, 5000));
            Assert.True(socket.IsSocketConnected());
            // Linger on with a zero timeout makes Close reset the connection instead of closing it
            // gracefully.
            peer.LingerState = new LingerOption(true, 0);
            peer.Close();
            // Waits up to 5 seconds for the client to notice the reset.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => !socket.IsSocketConnected(), 5000));
        }
        finally
        {
            socket.Close();
            listener.Stop();
        }
    }

    [Fact]
    public void ANewerVersionOfALoadedBundleIsDownloadedInItsPlace()
    {
        EngineHost.Reset();
        string state = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json");
        int port = FreePort();
        var server = new GameServer.Server(port, state);
        server.Start();
        var ota = OTA.OTAManager.Instance();
        // A unique name ensures that no version recorded earlier under the same name can satisfy
        // the version checks.
        string name = "icons" + Guid.NewGuid().ToString("N");
        try
        {
            // The server's address stands for the bundles' CDN, where any path answers.
            ota.Init("http://127.0.0.1:" + port + "/");
            ota.CheckAndUpdateBundle(name, 1);
            RunUntil(() => OTA.OTAManager.GetBundleVersion(name) == 1);
            AssetBundle first = ota.GetAssetBundleOnly(name);
            // Version 2 must replace the loaded bundle; NotSame shows that a new AssetBundle
            // object took the old one's place.
            ota.CheckAndUpdateBundle(name, 2);
            RunUntil(() => OTA.OTAManager.GetBundleVersion(name) == 2);
            Assert.NotNull(ota.GetAssetBundleOnly(name));
            Assert.NotSame(first, ota.GetAssetBundleOnly(name));
        }
        finally
        {
            // Releasing the bundles and clearing the static cdnUrl leaves no OTA state behind for
            // later tests.
            ota.ReleaseAll();
            OTA.OTAManager.cdnUrl = null;
            server.Stop();
            File.Delete(state);
        }
    }
}
