/*
 * Drives the game's chat end to end against a booted engine: world, alliance and one-to-one lines
 * are sent from the game and checked on another player's side, and the other way round. The socket
 * test pairs the game's SocketConnect with an OtherSocket, which frames protobuf packets itself
 * and queues the chat packets it reads on a background thread. The HTTP tests call InitHttpChat
 * first, speak for the other players through Post, and poll with Wait until the server or game
 * state catches up. The last tests drive the chat screen with taps and clicks and count recorded
 * labels, then build a single message row to check coordinate links.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GameHost;
using Xunit;
using static SocialWorldBoot;

// Chat through the game's chat socket (SocketConnect, which the server's socket relays) and its
// HTTP chat (ChatData, which the game polls when the socket is off), world, alliance and
// one-to-one; another player is another device (its socket spoken here in the client's format).
[Collection("Engine")]
public class ChatTests
{
    static int Me => Datas.instance().tvuid();
    /// <summary>
    /// Reads the display name from the seed's players table under "u" plus the tvuid; sender names
    /// seen on other devices are compared against it.
    /// </summary>
    static string MyName => GameMain.instance().getSeed()["players"]["u" + Me]["n"].Value as string;

    // Another device's chat socket: packets of a 4-byte big-endian length and a PBPacket.
    sealed class OtherSocket : IDisposable
    {
        readonly TcpClient tcp = new TcpClient();
        /// <summary>
        /// Filled by the reader thread and read by the test thread, hence a concurrent queue; only
        /// envelopes with opcode 8005 are decoded into it.
        /// </summary>
        public readonly ConcurrentQueue<dorbenex.chatinfo> Received = new ConcurrentQueue<dorbenex.chatinfo>();

        public OtherSocket(int port, int playerId, string nick)
        {
            tcp.Connect("127.0.0.1", port);
            // The reader starts before signup is sent so no reply can be missed; being a
            // background thread, it does not keep the test process alive.
            new Thread(Read) { IsBackground = true }.Start();
            Send(new egs_packet.signup { playerid = playerId, nick = nick });
        }

        public void Send<T>(T packet) where T : IPacket
        {
            var body = new MemoryStream();
            // Encoding has two layers: the packet is serialized alone, then wrapped as the Data of
            // a PBPacket carrying its Opcode, and that envelope is what gets framed.
            ProtoBuf.Serializer.Serialize(body, packet);
            var frame = new MemoryStream();
            ProtoBuf.Serializer.Serialize(frame, new PBPacket { Opcode = packet.Opcode, Data = body.ToArray() });
            byte[] f = frame.ToArray(), len = BitConverter.GetBytes(f.Length);
            // BitConverter gives host byte order; reversing it gives the big-endian prefix on a
            // little-endian host, e.g. a 300-byte frame goes out prefixed 00 00 01 2C.
            Array.Reverse(len);
            tcp.GetStream().Write(len, 0, 4);
            tcp.GetStream().Write(f, 0, f.Length);
        }

        void Read()
        {
            // Any failure, including the stream closing when Dispose closes the client, ends the
            // loop and the thread quietly; packets already queued stay.
            try
            {
                var stream = tcp.GetStream();
                while (true)
                {
                    byte[] len = ReadExactly(stream, 4);
                    Array.Reverse(len);
                    // The prefix is reversed back before ToInt32, then exactly that many bytes are
                    // read and decoded as the envelope.
                    var envelope = ProtoBuf.Serializer.Deserialize<PBPacket>(new MemoryStream(ReadExactly(stream, BitConverter.ToInt32(len, 0))));
                    if (envelope.Opcode == 8005)
                        Received.Enqueue(ProtoBuf.Serializer.Deserialize<dorbenex.chatinfo>(new MemoryStream(envelope.Data)));
                }
            }
            catch (Exception) { }
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            var b = new byte[n];
            for (int at = 0; at < n;)
            {
                // Read may return fewer bytes than asked, so this loops until n are in; a return
                // of zero means the peer closed mid-frame and becomes EndOfStreamException.
                int got = s.Read(b, at, n - at);
                if (got <= 0) throw new EndOfStreamException();
                at += got;
            }
            return b;
        }

        public void Dispose() => tcp.Close();
    }

    /// <summary>
    /// Flattens a UnityScript array into Hashtable rows and matches on the "message" entry; object
    /// Equals lets a missing or non-string entry simply not match.
    /// </summary>
    static bool Holds(UnityScript.Lang.Array items, string message) =>
        items.ToBuiltin(typeof(object)).Cast<Hashtable>().Any(i => Equals(i["message"], message));

    [Fact]
    public void AWorldLineGoesOutOnTheSocketAndAnotherPlayersLineIsShown()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        using var socket = new OtherSocket(g.SocketPort, other, "Player" + other);
        g.Frames(10);
        SocketConnect.getInstance().sendChat("globle", "hello all", "");
        // The line arrives on the reader thread some time after sendChat returns, so the queue is
        // polled rather than read once.
        Wait(g, () => socket.Received.Any(c => c.msg == "hello all"));
        var line = socket.Received.First(c => c.msg == "hello all");
        Assert.Equal(Me, line.senderid);
        // World lines go out on channel 0 with the game's own tvuid as sender.
        Assert.Equal(0, line.channelid);

        var back = new dorbenex.chatinfo { senderid = other, sendernick = "Player" + other, msg = "hi back" };
        // The incoming line carries its type and time as key/value extattr entries; the type
        // "globle" is what routes it into the world list checked below.
        back.extattr.Add(new dorbenex.sigpara { key = "type", val = "globle" });
        back.extattr.Add(new dorbenex.sigpara { key = "time", val = "12:00" });
        socket.Send(back);
        // The world list is handed over as the chat screen takes it (each take empties it).
        var world = new System.Collections.Generic.List<Hashtable>();
        // Rows are gathered across polls because a take that doesn't yet hold the line would
        // otherwise lose the rows it did return.
        Wait(g, () => { world.AddRange(SocketConnect.getInstance().getGlobleItem().ToBuiltin(typeof(object)).Cast<Hashtable>()); return world.Any(i => Equals(i["message"], "hi back")); });
        var shown = world.Single(i => Equals(i["message"], "hi back"));
        Assert.Equal("Player" + other, shown["username"]);
        // Receiving the line also gives SocketConnect the name-to-id mapping for that sender.
        Assert.Equal(other, SocketConnect.getInstance().GetUserIDbyName("Player" + other));
    }

    [Fact]
    public void AnAllianceLineReachesTheMembersAndAMembersLineComesWithThePoll()
    {
        using var g = Boot();
        bool created = false, approved = false;
        Alliance.getInstance().reqCreateAlliance("Oak", "", GameMain.instance().getCurCityId(), () => created = true);
        Wait(g, () => created);
        int other = SignUp(g, "device-2");
        // The second player asks to join and the game's player, who created Oak, approves it; only
        // after that is device-2 a member.
        Post(g, "allianceJoin", "device-2", other, ("allianceId", Alliance.getInstance().MyAllianceId));
        Alliance.getInstance().reqPendingAction(new UnityScript.Lang.Array(new object[] { other }), "approve", () => approved = true);
        Wait(g, () => approved);

        // The HTTP chat, as the game runs it with the chat socket off.
        GameMain.instance().InitHttpChat();
        ChatData.getInstance().sendChat("alliance", "to arms", "");
        // Posts getChat as device-2 with every c counter at -1 and reads entry "2" of newChats;
        // each line is an array whose index 0 is the sender name and index 3 the text.
        JsonArray Lines() => Post(g, "getChat", "device-2", other, ("c1", -1), ("c2", -1), ("c3", -1), ("c5", -1))["data"]["newChats"]["2"].AsArray();
        Wait(g, () => Lines().Any(l => (string)l[3] == "to arms"));
        Assert.Contains(Lines(), l => (string)l[3] == "to arms" && (string)l[0] == MyName);

        // chatType 2 matches the "2" key read above; the getChat call after it pulls the line into
        // the game's lists.
        Post(g, "sendChat", "device-2", other, ("chatType", 2), ("message", "on my way"));
        ChatData.getInstance().getChat();
        Wait(g, () => Holds(ChatData.getInstance().getAllianceItem(), "on my way"));
        // The member's line must land in the alliance list and not in the world list.
        Assert.False(Holds(ChatData.getInstance().getGlobleItem(), "on my way"));
    }

    [Fact]
    public void AWhisperReachesOnlyTheOneItIsFor()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        int third = SignUp(g, "device-3");
        GameMain.instance().InitHttpChat();
        ChatData.getInstance().sendChat("whisper", "psst", "Player" + other);
        JsonObject Whispers(string device, int tvuid) => Post(g, "getOne2OneChat", device, tvuid, ("userId", Me), ("lastChatId", 0))["data"].AsObject();
        // Whispers reads a device's one-to-one history with the game's player from lastChatId 0;
        // device-2 must hold exactly one entry, whose "0" field is the text.
        Wait(g, () => Whispers("device-2", other).Count == 1);
        Assert.Equal("psst", (string)Whispers("device-2", other).First().Value["0"]);
        // The third player was not addressed, so its history is an empty object.
        Assert.Empty(Whispers("device-3", third));

        // The other player answers; the private chat with that player shows it.
        Post(g, "sendChat", "device-2", other, ("chatType", 3), ("message", "who is there"), ("to", MyName));
        var detail = MenuMgr.getInstance().getChatMenu().privateDetail;
        // g_detailItem stays null until this fetch from chat id 0 completes, hence the null check
        // in the wait.
        detail.GetPrivateDetail(other, 0);
        Wait(g, () => detail.g_detailItem != null && Holds(detail.g_detailItem, "who is there"));
        // Single requires the detail to hold exactly one row, the reply, named by its sender and
        // typed "whisper".
        var shown = detail.g_detailItem.ToBuiltin(typeof(object)).Cast<Hashtable>().Single();
        Assert.Equal("Player" + other, shown["username"]);
        Assert.Equal("whisper", shown["type"]);

        // Four more lines come with the next fetch, listed in the order they were sent.
        string[] lines = { "one", "two", "three", "four" };
        foreach (string line in lines)
            Post(g, "sendChat", "device-2", other, ("chatType", 3), ("message", line), ("to", MyName));
        // Passing lastChatID fetches only the lines after the last one already shown.
        detail.GetPrivateDetail(other, detail.lastChatID);
        // Listed keeps only the four new texts, so the earlier reply in the view doesn't disturb
        // the order check.
        string[] Listed() => detail.chatView.getUIObject().ToBuiltin(typeof(object)).Cast<MessageItem>().Select(i => i.message.txt).Where(lines.Contains).ToArray();
        Wait(g, () => Listed().Length == lines.Length);
        Assert.Equal(lines, Listed());
    }

    // The device's player (1001), put by the operator in the alliance Oak.
    const string InOak = @"{""nextTvuid"":1002, ""players"":{""1001"":{""tvuid"":1001,""mobileid"":""koc""}},
        ""alliances"":{""1"":{""allianceId"":1,""name"":""Oak"",""level"":1,""members"":{""1001"":{""officerType"":1}}}}}";

    // The chat's rows showing the text (the chrome under the chat shows its lines too, with their senders).
    static int Lines(string text) => UnityEngine.GUIRecorder.Records.Count(r => r.Kind == "Label" && r.Text == text && r.Rect.y > 200);

    static void Say(Game g, string line)
    {
        // Taps the input field, types, clicks Send and runs until idle so each line is listed
        // before the next is typed.
        g.Tap(200, 920);
        g.Type(line);
        Assert.True(g.Click("Send"));
        g.RunUntilIdle(600, 10);
    }

    [Fact]
    public void TwoLinesSentInTheWorldAndInTheAllianceChatAreListedOnceAndAnEmptyOneIsNotSent()
    {
        using var g = Boot(InOak);
        g.Tap(320, 830);
        Wait(g, () => Shown("Button", "Send"));
        g.RunUntilIdle(600, 10);
        Say(g, "hello all");
        Say(g, "who is near");
        // Send pressed with the field left empty after the last Say; the counts below show it
        // added no row.
        Assert.True(g.Click("Send"));
        g.RunUntilIdle(600, 10);
        // Each line is listed once, and MyName shows twice, once as the sender of each line.
        Assert.Equal((1, 1, 2), (Lines("hello all"), Lines("who is near"), Lines(MyName)));

        Assert.True(g.Click("Alliance"));
        g.RunUntilIdle(600, 10);
        // The Members toggle marks the alliance tab, and none of the world rows remain on it.
        Assert.True(Shown("Toggle", "Members") && Lines("hello all") == 0);
        Say(g, "to arms");
        Say(g, "hold the gate");
        Assert.Equal((1, 1), (Lines("to arms"), Lines("hold the gate")));
        Assert.True(g.Click("Private"));
        Wait(g, () => Shown("Label", "No conversations yet."));
    }

    [Fact]
    public void ALineWithCoordinatesLinksThemToTheMap()
    {
        using var g = Boot();
        var row = UnityEngine.Object.Instantiate(MenuMgr.getInstance().getChatMenu().privateDetail.detailItem) as MessageItem;
        row.Init();
        row.SetRowData(new Hashtable {
            { "chatId", 1 }, { "username", "Scout" }, { "userid", 7 }, { "time", "12:00" }, { "type", "globle" },
            { "message", "camp at 120,45 and at(9,800)" } });
        // Both the bare "120,45" and the "at(9,800)" forms are found; ordering by x, descending,
        // keeps the check independent of the dictionary's order.
        Assert.Equal(new[] { new UnityEngine.Vector2(120, 45), new UnityEngine.Vector2(9, 800) }, row.coorInMsgBtns.Values.OrderByDescending(v => v.x));
        // Each coordinate pair is recolored inside the message text, matching the pairs held in
        // coorInMsgBtns.
        Assert.Contains("<color=#2c70ae>120,45</color>", row.message.txt);
        Assert.Contains("<color=#2c70ae>9,800</color>", row.message.txt);
    }
}
