// Issue 6: the in-world menus (world select, lobby, avatar select, chat, map and camera, VR, AR, the old panels).
using System.Text.RegularExpressions;

namespace Client.Tests;

public class MenuTests
{
    /// <summary>Sends `tree` until no line of it matches.</summary>
    internal static void WaitTreeGone(Client c, string pattern) => Until(() => !c.Tree().Any(l => Regex.IsMatch(l, pattern)));

    /// <summary>
    /// Calls done every 300 ms until it returns true, and throws once the given seconds (ten by
    /// default) have passed. done runs at least once, so a condition already met returns at once.
    /// </summary>
    internal static void Until(Func<bool> done, int seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.UtcNow > until) throw new TimeoutException("condition not met");
            Thread.Sleep(300);
        }
    }

    /// <summary>
    /// The tree indents children by depth. This finds the line "    Map", takes the lines after it
    /// indented five spaces or more (its subtree), and looks for island1 at six spaces, one level
    /// below Map. With no Map line the subtree is empty and the result is false.
    /// </summary>
    static bool MapIsland1(List<string> tree) =>
        tree.SkipWhile(l => l != "    Map").Skip(1).TakeWhile(l => l.StartsWith("     ")).Contains("      island1");

    /// <summary>
    /// Counts the matching lines; other test classes use it too.
    /// </summary>
    internal static int Count(List<string> tree, string pattern) => tree.Count(l => Regex.IsMatch(l, pattern));

    [Fact]
    public void WorldSelectPagesTheOtherWorldsAndEntersTheChosenOne()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Main_is0_world");
        // World 20 is the last on the first page, so its line means the page is built.
        client.WaitTree(@"^\s+20$");
        var tree = client.Tree();
        Assert.Equal(9, Count(tree, @"^\s+\d+$")); // 12..20: 9 a page, the current world 11 left out
        Assert.Contains(tree, l => l.Contains("Text: \"Park\""));
        // The next page holds only world 21.
        client.Send("click WS_R_is1_right");
        client.WaitTree(@"^\s+21$");
        Assert.Equal(1, Count(client.Tree(), @"^\s+\d+$"));
        client.Send("click WS_R_is1_left");
        client.WaitTree(@"^\s+12$");
        client.Send("click WS_Title_is1_close");
        WaitTreeGone(client, "^WorldSelectCanvas");
        client.Send("click Main_is0_world");
        client.WaitTree(@"^\s+13$");
        client.Send("click 13");
        // Choosing another world sends 92 for world 11 and then 2 for world 13, in that order on
        // the server's cursor.
        server.WaitFor(@"recv 92 .*""wid"":11");
        server.WaitFor(@"recv 2 .*""wid"":13");
        client.WaitFor("UnloadWorld: World11");
        client.WaitFor("WorldCloud が見つかりました", 60);
        client.WaitTree("^MainWindowCanvas");
        WaitTreeGone(client, "^WorldSelectCanvas");
    }

    [Fact]
    public void HomeAsksOutsideTheLobbyAndGoesBackToWorld11()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Header_is1_home");
        client.WaitFor("^Header_is1_home");
        // In world 11 the home click is logged but opens no dialog.
        Assert.DoesNotContain(client.Tree(), l => l.StartsWith("DialogWindowCanvas")); // in world 11: no question
        client.Send("click Main_is0_world");
        client.WaitTree(@"^\s+13$");
        client.Send("click 13");
        client.WaitFor("WorldCloud が見つかりました", 60);
        client.WaitTree("^MainWindowCanvas");
        client.Send("click Header_is1_home");
        client.WaitTree("ロビーへ戻りますか？");
        // The button name is spelled as the window gives it.
        client.Send("click Daialog_movelobby");
        server.WaitFor(@"recv 92 .*""wid"":13");
        server.WaitFor(@"recv 2 .*""wid"":11");
        client.WaitFor("WorldCloud が見つかりました", 60);
        WaitTreeGone(client, "^DialogWindowCanvas");
    }

    [Fact]
    public void AvatarSelectPagesSixAndChangesTheOwnAvatar()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Main_is0_avator");
        // d6 is the last of the first page of six.
        client.WaitTree(@"^\s+d6$");
        var tree = client.Tree();
        Assert.Equal(6, Count(tree, @"^\s+d\d$"));
        Assert.Contains(tree, l => l.Trim() == "AS_R_is1_count");
        client.Send("click AS_R_is1_right");
        client.WaitFor("pagenext");
        // The right button logs pagenext and shows d7 on the next page.
        client.WaitTree(@"^\s+d7$");
        client.Send("click AS_R_is1_left");
        client.WaitTree(@"^\s+d1$");
        client.Send("click d5");
        // Choosing d5 sends its id with request 34. The client then logs the change and the prefab
        // it loads.
        server.WaitFor(@"recv 34 .*""aid"":""d5""");
        client.WaitFor("ChangePlayerAvatar");
        client.WaitFor("Avatarprefab: robot1");
        WaitTreeGone(client, "^AvatarSelectCanvas");
    }

    [Fact]
    public void ChatBlocksSwitchAndMessagesReachBothClientsWithHistory()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        alice.EnterWorld();
        alice.Send("click profUI_is1_chatopen");
        // Opening the chat replaces profUI in the tree.
        WaitTreeGone(alice, @"^\s+profUI$");
        alice.WaitTree(@"^\s+Chat$");
        alice.Send("type Chat_is3_ChatInput hello");
        alice.Send("click Chat_is3_chatsend");
        server.WaitFor(@"recv 32 .*""msg"":""hello""");
        // The tree prints newlines in the chat log as backslash-n, which the doubled backslash
        // matches.
        alice.WaitTree(@"ChatLog: ""Alice : hello\\n""");
        using var bob = new Client(server.Port);
        bob.EnterWorld("bob@example.com", "bob123");
        // A client entering later receives the earlier messages.
        bob.WaitTree(@"ChatLog: ""Alice : hello\\n"""); // history on entry
        alice.Send("type Chat_is3_ChatInput again");
        alice.Send("click Chat_is3_chatsend");
        // The message reaches the other client, uid 2, as send 132.
        server.WaitFor(@"send 132 to 2 .*""msg"":""again""");
        bob.WaitTree(@"ChatLog: ""Alice : hello\\nAlice : again\\n""");
        alice.WaitTree(@"ChatLog: ""Alice : hello\\nAlice : again\\n""");
        // SendText goes out as 131 to the other client only. The sender gets no CMD_RECEIVE_TXT
        // back within a second.
        alice.Send("send Main SendText wave");
        server.WaitFor(@"send 131 to 2 .*""data"":""wave""");
        bob.WaitFor("CMD_RECEIVE_TXT");
        Assert.False(alice.Sees("CMD_RECEIVE_TXT", 1));
        alice.Send("type Chat_is3_ChatInput old");
        alice.Send("send Main OnCickSendChatButton Chat_is3_ChatInput"); // UIManager's send, the field as its argument
        server.WaitFor(@"send 132 to 2 .*""msg"":""old""");
        // Sending empties the input field.
        alice.WaitTree(@"Chat_is3_ChatInput \[input """"\]");
        alice.Send("click Chat_is4_closechatwindow");
        alice.WaitTree(@"^\s+profUI$");
        WaitTreeGone(alice, @"^\s+Chat$");
        alice.Send("click prof_is3_close");
        // Closing the profile removes prof, profUI and Chat together.
        WaitTreeGone(alice, @"^\s+(prof|profUI|Chat)$");
    }

    [Fact]
    public void MapAndHeaderButtonsShowHideAndMoveTheView()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Map_is0_close");
        // Closing hides the small map button, and the header map button brings it back.
        WaitTreeGone(client, @"^\s+Map_is0_small$");
        client.Send("click Header_is1_map");
        client.WaitTree(@"^\s+Map_is0_small$");
        // One Map after reopening shows the map was not created twice.
        Assert.Equal(1, Count(client.Tree(), @"^\s+Map$"));
        Assert.True(MapIsland1(client.Tree()));
        client.Send("click Map_is0_small"); // toggles the big map, island1
        Until(() => !MapIsland1(client.Tree()));
        client.Send("click Map_is0_small");
        Until(() => MapIsland1(client.Tree()));
        // These size buttons are checked only by the absence of an exception line over the next
        // second.
        client.Send("send Main OnClickSButton"); // MapController's sizes
        client.Send("send Main OnClickMButton");
        client.Send("send Main OnClickLButton");
        Assert.False(client.Sees("Exception in", 1));
        client.Send("click Header_is1_180");
        // The 180 and respawn buttons are checked only by their click being logged.
        client.WaitFor("^Header_is1_180");
        client.Send("click Header_is1_respawn");
        client.WaitFor("^Header_is1_respawn");
        client.Send("click Header_is1_1st");
        client.WaitTree(@"Header_is1_1st \[on\]");
        client.Send("click Header_is1_3rd");
        client.WaitTree(@"Header_is1_3rd \[on\]");
        client.Send("click Header_is0_TorraRex"); // 1st: island1 of Main shown (it is), 2nd: hidden
        client.Send("click Header_is0_TorraRex");
        WaitTreeGone(client, @"^\s+Main_is1_profile$");
        client.Send("click Header_is0_TorraRex"); // 3rd and 4th: the island0 panel slides with its clips
        client.Send("click Header_is0_TorraRex");
        client.Send("click Header_is0_TorraRex"); // and round again
        client.WaitTree(@"^\s+Main_is1_profile$");
        Assert.False(client.Sees("Exception in", 1));
    }

    [Fact]
    public void VrModeRebuildsTheMenuMovesThePlayerAndGoesBack()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Header_is1_VR");
        client.WaitFor("XR を開始しました");
        client.WaitTree(@"^MainWindow_VRCanvas");
        WaitTreeGone(client, "^MainWindowCanvas");
        client.Send("axis LThumbstickY 1"); // the left stick walks forward
        // The left stick drives position updates, 201, whose z becomes positive.
        server.WaitFor(@"recv 201 .*""z"":[1-9]");
        client.Send("axis LThumbstickY 0");
        Assert.False(client.Sees("NullReferenceException", 1)); // the avatar is found by the logged-in uid
        client.Send("button Y"); // the Y button hides the menu and shows it again
        // With the menu hidden the tree command reports no canvas at all.
        Until(() => client.Tree().SequenceEqual(new[] { "tree: no ALLCanvas" }));
        client.Send("button Y");
        client.WaitTree(@"^MainWindow_VRCanvas");
        client.Send("click VRUI_logo");
        // The logo toggles the VR menu's items; the first press hides them.
        WaitTreeGone(client, @"^\s+VRUI_World");
        client.Send("click VRUI_logo");
        client.WaitTree(@"^\s+VRUI_World \[off\]");
        client.Send("click VRUI_World");
        // The world button opens the VR world select, whose first page starts at 12.
        client.WaitTree(@"^\s+12$");
        Assert.Contains(client.Tree(), l => l.StartsWith("WorldSelect_VRCanvas"));
        client.Send("click VRUI_World");
        WaitTreeGone(client, "^WorldSelect_VRCanvas");
        client.Send("click VRUI_Avater");
        client.WaitTree(@"^\s+d1$");
        Assert.Contains(client.Tree(), l => l.StartsWith("AvatarSelect_VRCanvas"));
        client.Send("click VRUI_Avater");
        WaitTreeGone(client, "^AvatarSelect_VRCanvas");
        client.Send("click VRUI_Setting");
        // The setting button stops XR and brings back the normal menu with VR off.
        client.WaitFor("XR を停止しました");
        client.WaitTree(@"Header_is1_VR \[off\]");
        WaitTreeGone(client, "^MainWindow_VRCanvas");
        // the avatar stays pinned 0.15 behind the player, facing +z: that is where its position is saved
        client.Send("send Main OnClickLeaveRoomButton");
        // Leaving the room sends 207 with the saved position. The last 201 from the stick walk
        // gives the player's final z.
        var saved = float.Parse(server.WaitFor(@"recv 207 .*""z"":([-\d.]+)").Groups[1].Value);
        var last = float.Parse(server.Printed(@"recv 201 .*""z"":([-\d.]+)").Last().Groups[1].Value);
        // Example: a last z of 2.40 must be saved as 2.25, within 0.001.
        Assert.Equal(last - 0.15f, saved, 0.001f);
    }

    // ARkitManager's on and off have no caller: on this platform the toggle only tells where AR runs.
    [Fact]
    public void ArButtonShowsItsDialog()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Header_is1_AR");
        client.WaitTree("AR機能はiPhone iPadでのみ使用できます。");
        client.Send("click Dialog_Delete");
        WaitTreeGone(client, "^DialogWindowCanvas");
    }

    [Fact]
    public void EmoteShowsAndSoundVolumesSetTheMixer()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("send Player OnClick Smile"); // Resources Emote/Smile under the player for 2 s
        // Two seconds cover the emote's display under the player.
        Assert.False(client.Sees("Exception in", 2));
        client.Send("send Main SetMasterVolume 0.5");
        // Each setter logs the mixer value: 0.5, 0.25 and 1 give -40, -60 and 0. These points lie
        // on a straight line from -80 at 0 to 0 at 1.
        client.WaitFor("^Master: -40$");
        client.Send("send Main SetBGMVolume 0.25");
        client.WaitFor("^BGM: -60$");
        client.Send("send Main SetSEVolume 1");
        client.WaitFor("^SE: 0$");
        Assert.False(client.Sees("Exception in", 1));
    }
}
