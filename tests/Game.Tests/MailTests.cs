/*
 * Exercises the mail client end to end: mail is sent through the client's Message and Alliance
 * singletons, through the UI by clicks, taps and typing, or straight to the server with Post on
 * behalf of another signed-up device. Each result is then checked from the other side. Inbox reads
 * a device's inbox from the server, while OpenMail and the Messages button bring up EmailMenu so
 * the client's header cache and screen can be checked. Each test boots its own Game in a using
 * block and steps it with Wait and RunUntilIdle, because downloads and menu changes complete only
 * as frames run. Sharing the Engine collection keeps these tests from running in parallel with
 * others in it.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using Xunit;
using static SocialWorldBoot;

// Mail and the inbox through the game's Message and EmailMenu (the device keeps what it downloads),
// the server's answers from its stand-in; another player is another device.
[Collection("Engine")]
public class MailTests
{
    /// <summary>
    /// The signed-in player's id as the client holds it; it is compared with the server's
    /// fromUserId and is the id the boot device posts with.
    /// </summary>
    static int Me => Datas.instance().tvuid();
    /// <summary>
    /// Reads the display name from the seed under "u" plus the id; for example, id 1001 reads
    /// players.u1001.n. The direct sends address this player by that name.
    /// </summary>
    static string MyName => GameMain.instance().getSeed()["players"]["u" + Me]["n"].Value as string;

    /// <summary>
    /// Asks the server, as the given device and id, for the inbox from maxId 0. The result is keyed
    /// per message, which is why callers use Assert.Single and .Value.
    /// </summary>
    static JsonObject Inbox(Game g, string device, int tvuid) =>
        Post(g, "newShowList", device, tvuid, ("box", "inbox"), ("maxId", 0))["message"].AsObject();

    // The mail menu pushed as the chrome's button pushes it, once its downloads are shown.
    static EmailMenu OpenMail(Game g, int rows)
    {
        MenuMgr.getInstance().PushMenu("EmailMenu", null, "trans_zoomComp");
        // The push completes over later frames, so the test waits until EmailMenu is the top menu
        // before taking its instance.
        Wait(g, () => MenuMgr.getInstance().Top() is EmailMenu);
        var menu = EmailMenu.getInstance();
        // Waits until the client's inbox header cache holds exactly rows entries, so callers pass
        // the number of mails sent beforehand.
        Wait(g, () => Message.getInstance().getHeadersCount(EmailMenu.INBOX_TYPE) == rows);
        // Extra idle frames let the rows draw before the caller clicks or reads the view.
        g.RunUntilIdle(600, 30);
        return menu;
    }

    [Fact]
    public void AMailWrittenReachesTheOtherPlayersInbox()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        HashObject sent = null;
        // The recipient is addressed as "Player" plus the id SignUp returned; the callback keeps
        // the reply so the wait below knows the send finished.
        Message.getInstance().SendMessage("Player" + other, "Hello", "Meet me at the gate", new DelegateCallable(new Action<HashObject>(r => sent = r)));
        Wait(g, () => sent != null);
        // Read from device-2's side: exactly one message must be there, with the sender's id given
        // as a string.
        var mail = Assert.Single(Inbox(g, "device-2", other)).Value;
        Assert.Equal("Hello", (string)mail["subject"]);
        Assert.Equal("Meet me at the gate", (string)mail["boxContent"]["messageBody"]);
        Assert.Equal(Me.ToString(), (string)mail["fromUserId"]);
    }

    [Fact]
    public void TheInboxListsTheMailThatCameAndOpensItsText()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        // The other device sends straight to the server, so the client learns of the mail only by
        // downloading it.
        Assert.True((bool)Post(g, "send", "device-2", other, ("to", MyName), ("subject", "Tribute"), ("message", "Gold for you"))["ok"]);
        var menu = OpenMail(g, 1);
        var row = Message.getInstance().getMessageHeader(EmailMenu.INBOX_TYPE, 0);
        Assert.Equal("Tribute", row["subject"].Value);
        Assert.Equal("Player" + other, row["displayName"].Value);

        object body = null;
        // body is asserted with no Wait after this call, so the test requires the callback to have
        // run by the time ViewInbox returns.
        Message.getInstance().ViewInbox(fortress.Global.INT32(row["messageId"]), new DelegateCallable(new Action<HashObject>(b => body = b)), false);
        Assert.Equal("Gold for you", (body as HashObject)["messageBody"].Value);
        // Viewing marks the cached header as read, stored as the string "1".
        Assert.Equal("1", Message.getInstance().getMessageHeader(EmailMenu.INBOX_TYPE, 0)["messageRead"].Value);

        // Opened from its row, the mail is left by its back button.
        Assert.True(g.Click("Tribute"));
        g.RunUntilIdle(600, 30);
        Assert.True(Shown("Label", "Gold for you"));
        Assert.True(g.Click("Back"));
        g.RunUntilIdle(600, 30);
        // After Back the mail text is gone and the list with its Compose button shows again.
        Assert.True(!Shown("Label", "Gold for you") && Shown("Button", "Compose"));
    }

    [Fact]
    public void AMailToTheAllianceReachesEveryOtherMembersInbox()
    {
        using var g = Boot();
        bool created = false;
        // The alliance is made in the current city; once the callback fires, MyAllianceId holds
        // the id the other players apply to.
        Alliance.getInstance().reqCreateAlliance("Oak", "", GameMain.instance().getCurCityId(), () => created = true);
        Wait(g, () => created);
        int aid = Alliance.getInstance().MyAllianceId;
        int[] others = { SignUp(g, "device-2"), SignUp(g, "device-3") };
        // Each other device asks to join through the server; they become members only after this
        // player approves both ids below.
        foreach (var (device, id) in new[] { ("device-2", others[0]), ("device-3", others[1]) })
            Post(g, "allianceJoin", device, id, ("allianceId", aid));
        bool approved = false;
        // Both pending requests are approved in one call, with the ids packed in a UnityScript
        // array.
        Alliance.getInstance().reqPendingAction(new UnityScript.Lang.Array(new object[] { others[0], others[1] }), "approve", () => approved = true);
        Wait(g, () => approved);

        bool sent = false;
        // The type "allianceall" with an empty recipient sends to the alliance as a whole.
        Alliance.getInstance().reqAllianceSendMessage(aid, "", "Muster", "All to the castle", "allianceall", new DelegateCallable(new Action(() => sent = true)));
        Wait(g, () => sent);
        foreach (var (device, id) in new[] { ("device-2", others[0]), ("device-3", others[1]) })
            Assert.Equal("Muster", (string)Assert.Single(Inbox(g, device, id)).Value["subject"]);
        // The sender's own inbox, read as the boot device, must not hold its own alliance mail.
        Assert.DoesNotContain(Inbox(g, "koc", Me), m => (string)m.Value["subject"] == "Muster");
    }

    [Fact]
    public void DeletingTheTickedRowsLeavesTheOthers()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        foreach (string subject in new[] { "First", "Second", "Third" })
            Post(g, "send", "device-2", other, ("to", MyName), ("subject", subject), ("message", ""));
        var menu = OpenMail(g, 3);
        // Edit mode must be on before the rows' tick boxes are used.
        menu.btnEdit.Click(null);
        Assert.True(menu.isEditable());
        // Collects the EmailItem rows from the mail view's UI objects; three rows match the three
        // mails sent.
        var items = menu.mailView.getUIObject().ToBuiltin(typeof(UIObject)).Cast<UIObject>().OfType<EmailItem>().ToList();
        Assert.Equal(3, items.Count);
        foreach (var item in items)
            item.btnNewMultiSelect.selected = Message.getInstance().getMessageHeader(EmailMenu.INBOX_TYPE, item.itemIndex)["subject"].Value as string != "Second";
        menu.btnDelete.Click(null);
        // The delete finishes later, so the wait is on the header count dropping from 3 to 1.
        Wait(g, () => Message.getInstance().getHeadersCount(EmailMenu.INBOX_TYPE) == 1);
        Assert.Equal("Second", Message.getInstance().getMessageHeader(EmailMenu.INBOX_TYPE, 0)["subject"].Value);
        Assert.False(menu.isEditable());
        // With one mail left, InboxPageCount for an argument of 10 gives 1.
        Assert.Equal(1, Message.getInstance().MessageStatistics.InboxPageCount(10));
    }

    [Fact]
    public void TheInboxShowsItsRowAndItsButtonsDeleteATickedRowAndCompose()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        Post(g, "send", "device-2", other, ("to", MyName), ("subject", "Tribute"), ("message", ""));
        Assert.True(g.Click("Messages"));
        Wait(g, () => Shown("Label", "Tribute"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Edit"));
        Wait(g, () => Shown("Button", "Delete"));
        // The row's tick, at its left once the row has moved aside.
        var row = EmailMenu.getInstance().mailView.getUIObject()[0] as EmailItem;
        // Twelve frames let the row finish moving before its tick's screen rectangle is read.
        g.Frames(12);
        // Taps the tick's centre instead of setting selected, so the tick goes through input as a
        // touch would.
        g.Tap(row.btnNewMultiSelect.ScreenRect.center.x, row.btnNewMultiSelect.ScreenRect.center.y);
        Assert.True(g.Click("Delete"));
        Wait(g, () => Message.getInstance().getHeadersCount(EmailMenu.INBOX_TYPE) == 0 && !Shown("Label", "Tribute"));
    }

    // Types into the mail's n-th field (to, subject, text).
    static void Fill(Game g, int n, string text)
    {
        // Counts recorded text fields from 0 in draw order, so the compose form must draw to,
        // subject and text in that order.
        var field = UnityEngine.GUIRecorder.Records.Where(r => r.Kind == "TextField").ElementAt(n).Rect;
        g.Tap(field.center.x, field.center.y);
        g.Type(text);
    }

    [Fact]
    public void AMailWithoutRecipientIsNotSentOneToTheSecondPlayerIsAndItIsReadAndDeletedInTheSentBox()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        Assert.True(g.Click("Messages"));
        Wait(g, () => Shown("Button", "Compose"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Compose"));
        Wait(g, () => Shown("Label", "Subject"));
        g.RunUntilIdle(600, 10);
        // Only subject and text are filled; the recipient stays empty.
        Fill(g, 1, "Hello");
        Fill(g, 2, "Meet me at the gate");
        Assert.True(g.Click("Send"));
        g.RunUntilIdle(600, 10);
        // The form stays open and device-2's inbox stays empty, showing the send was refused.
        Assert.True(Shown("Label", "Subject"));
        Assert.Empty(Inbox(g, "device-2", other));
        // Field 0 is the recipient; once it is filled, the second Send goes through and the form
        // closes.
        Fill(g, 0, "Player" + other);
        Assert.True(g.Click("Send"));
        Wait(g, () => !Shown("Label", "Subject"));
        Assert.Equal("Meet me at the gate", (string)Assert.Single(Inbox(g, "device-2", other)).Value["boxContent"]["messageBody"]);

        // The sent box lists it at once.
        Assert.True(g.Click("Sent"));
        Wait(g, () => Shown("Label", "Hello"));

        // Opened again, the mail downloads the sent box.
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Messages"));
        Wait(g, () => Shown("Button", "Compose"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Sent"));
        Wait(g, () => Shown("Label", "Hello"));
        Assert.True(g.Click("Hello"));
        Wait(g, () => Shown("Label", "Meet me at the gate"));
        g.RunUntilIdle(600, 10);
        // The opened sent mail shows its recipient as a button with the other player's name.
        Assert.True(Shown("Button", "Player" + other));
        Assert.True(g.Click("Delete"));
        // Deleting the only sent mail leaves the box showing Empty.
        Wait(g, () => Shown("Label", "Empty") && !Shown("Label", "Hello"));
    }

    // The player's scout of the tile (10,12) reported by the server.
    const string ReportState = @"{""nextTvuid"":1002,
        ""players"":{""1001"":{""tvuid"":1001,""mobileid"":""koc""}},
        ""reports"":{""nextId"":5,""list"":[{""marchReportId"":5,""reportUnixTime"":1700000000,""marchType"":3,""marchTypeState"":1,
            ""side0PlayerId"":0,""side1PlayerId"":1001,""side0XCoord"":10,""side0YCoord"":12,""side1XCoord"":50,""side1YCoord"":60,
            ""side0TileType"":10,""side0TileLevel"":3,""boxContent"":{""success"":1}}]}}";

    [Fact]
    public void AMarchReportIsListedInTheReportsTabAndReadWithItsPlaceAndOutcome()
    {
        // Boots from ReportState, whose one report names player 1001 as side1 and has side0 at
        // (10,12).
        using var g = Boot(ReportState);
        // Opens the Reports tab once the server's report number lastId has come, and reads the one with that subject.
        void OpenReport(int lastId, string subject) {
            Assert.True(g.Click("Messages"));
            // Waits until the client's highest known report id reaches lastId, so the Reports tab
            // opens only after the newest report has come.
            Wait(g, () => Message.getInstance().MessageStatistics.ReportMaxId == lastId);
            g.RunUntilIdle(600, 10);
            Assert.True(g.Click("Reports"));
            Wait(g, () => Shown("Label", subject));
            Assert.True(g.Click(subject));
        }
        // The expected subject joins the player's name with side0's coordinates (10,12).
        OpenReport(5, "(" + MyName + ") Scouted (10,12)");
        Wait(g, () => Shown("Label", "SCOUTING SUCCESSFUL"));
        g.RunUntilIdle(600, 10);
        // Report No. shows marchReportId, and the place is a button labelled with the coordinates
        // after a leading space.
        Assert.True(Shown("Label", "Report No.: 5") && Shown("Button", " (10,12)"));

        // The scout of (11,12), which saw the place's resources (its report has no steal figures): they show.
        g.Server.Edit(s => s["reports"]["list"].AsArray().Add(JsonNode.Parse(@"{""marchReportId"":6,""reportUnixTime"":1700000100,
            ""marchType"":3,""marchTypeState"":1,""side0PlayerId"":0,""side1PlayerId"":1001,""side0XCoord"":11,""side0YCoord"":12,
            ""side1XCoord"":50,""side1YCoord"":60,""side0TileType"":10,""side0TileLevel"":3,
            ""boxContent"":{""success"":1,""score"":1,""rsc"":{""r1"":""100""}}}")));
        // Going home first means the next press of Messages fetches reports again, which the wait
        // for ReportMaxId 6 depends on.
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 10);
        OpenReport(6, "(" + MyName + ") Scouted (11,12)");
        Wait(g, () => Shown("Label", "SCOUTING SUCCESSFUL"));
        g.RunUntilIdle(600, 10);
        // Dragging up from y 550 to 250 scrolls the report so its resources part comes into view.
        g.Drag(320, 550, 320, 250);
        g.RunUntilIdle(600, 30);
        // g.Screen() is the failure message, so a failed check prints what was on screen.
        Assert.True(Shown("Label", "Resources"), g.Screen());

        // An alliance war's report (12,12) shows its replay in place of compose; next, to the scout of (11,12), shows compose again.
        g.Server.Edit(s => {
            // Alliance 9 is added to match the new report's side0AllianceId.
            s["alliances"] = JsonNode.Parse(@"{""9"":{""allianceId"":9,""name"":""Oak""}}");
            s["reports"]["list"].AsArray().Add(JsonNode.Parse(@"{""marchReportId"":7,""reportUnixTime"":1700000200,
                ""marchType"":13,""marchTypeState"":1,""side0PlayerId"":0,""side1PlayerId"":1001,""side0AllianceId"":9,""side0XCoord"":12,""side0YCoord"":12,
                ""side1XCoord"":50,""side1YCoord"":60,""boxContent"":{""success"":1,""awar"":{""wall_hp"":{""a0"":100,""a1"":50}},""anima_id"":42,""fght"":{""s0"":{},""s1"":{}}}}"));
        });
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 10);
        OpenReport(7, "(" + MyName + ") Attacked (12,12)");
        Wait(g, () => Shown("Button", "Replay"));
        Assert.False(Shown("Button", "Compose"));
        // btnNext moves to report 6, the scout of (11,12), whose view shows Compose and no Replay.
        Assert.True(g.Click("btnNext"));
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "Report No.: 6") && !Shown("Button", "Replay") && Shown("Button", "Compose"), g.Screen());
    }

    // A forwarded mail's text, longer than the compose box, stands at its full height and scrolls.
    [Fact]
    public void AForwardedLongMailScrollsInTheComposeBoxAndShowsAgainOnceCutShort()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        string body = string.Join("\n", Enumerable.Range(1, 40).Select(i => "Line " + i));
        Post(g, "send", "device-2", other, ("to", MyName), ("subject", "Tribute"), ("message", body));
        Assert.True(g.Click("Messages"));
        Wait(g, () => Shown("Label", "Tribute"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Tribute"));
        Wait(g, () => Shown("Button", "Forward"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Forward"));
        Wait(g, () => Shown("Button", "Send"));
        var area = EmailMenu.getInstance().subCompose.composeObject.txtMessage;
        // The forwarded text keeps the body down to its last line.
        Assert.EndsWith("Line 40", area.Text.txt);
        Assert.True(area.scroll.scrollAble);
        // The text's rectangle is taller than the height GetTxtHeight measures for it, and
        // scrolling is on.
        Assert.True(area.Text.rect.height > area.Text.GetTxtHeight());

        // Scrolled down and cut short, the text shows again at the top of the box.
        g.RunUntilIdle(600, 10);
        // The last recorded text field is the message box, drawn after to and subject.
        var field = UnityEngine.GUIRecorder.Records.Last(r => r.Kind == "TextField").Rect;
        // Drags 200 points up to scroll the text down before editing.
        g.Drag(field.center.x, field.center.y, field.center.x, field.center.y - 200);
        g.RunUntilIdle(600, 10);
        g.Tap(field.center.x, field.center.y);
        // 2000 backspaces are far more than the body's 310 characters (9 lines of 6, 31 of 7, plus
        // 39 newlines), so the field is emptied before "Hi" is typed.
        g.Type(new string('\b', 2000) + "Hi");
        UnityEngine.HostInput.Key(UnityEngine.KeyCode.Return);
        g.RunUntilIdle(600, 10);
        // A TextField showing "Hi" must be found, so the short text is drawn in view and not left
        // scrolled out of it.
        Assert.True(Shown("TextField", "Hi"), g.Screen());
    }
}
