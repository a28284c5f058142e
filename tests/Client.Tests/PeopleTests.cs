// Issue 7: people and data (profile, web call, favorites, key-values, stamps, avatar combine).
namespace Client.Tests;

public class PeopleTests
{
    // The name tag is a world-space Button; `send ... Press` is what Unity's SendMessage reaches on it.
    private static string NameTag(string path) => $"send ROOT/{path}/Canvas/Button Press";

    /// <summary>Whether the tree line `parent` has a line `child` inside its subtree.</summary>
    private static bool Holds(List<string> tree, string parent, string child)
    {
        // FindIndex takes the first line whose trimmed text equals parent. Depth is that line's
        // count of leading whitespace, and it falls back to 0 when the parent is absent, where the
        // result is false anyway.
        int i = tree.FindIndex(l => l.Trim() == parent), depth = i < 0 ? 0 : tree[i].Length - tree[i].TrimStart().Length;
        // The subtree is the run of lines after the parent that are indented deeper than it, and
        // it ends at the first line at the same or a lower depth. For the lines "  A", "    B", "
        // C", Holds(tree, "A", "B") is true and Holds(tree, "A", "C") is false.
        return i >= 0 && tree.Skip(i + 1).TakeWhile(l => l.Length - l.TrimStart().Length > depth).Any(l => l.Trim() == child);
    }

    /// <summary>Whether the tree comes to pass the check within 10 seconds.</summary>
    private static bool TreeWhen(Client client, Func<List<string>, bool> check)
    {
        // The tree is fetched and checked before the deadline is looked at, so there is at least
        // one check. Polls are 200 ms apart, and once the deadline has passed a failed check
        // returns false without another poll.
        for (var until = DateTime.UtcNow.AddSeconds(10); !check(client.Tree()); Thread.Sleep(200))
            if (DateTime.UtcNow > until) return false;
        return true;
    }

    [Fact]
    public void ProfileNameTagAsksAndFillsProfBlock()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        // Pressing the other player's tag makes the server see a 225 aimed at uid 1. The profile
        // block is only checked after the fill event and the icon log.
        client.Send(NameTag("Player/1"));
        server.WaitFor(@"recv 225 .*""to_uid"":1");
        client.WaitFor("OnCompleteOnPutPfDataEvent");
        client.WaitFor("icon_time");
        client.WaitTree("会社名: Example Corp");
        var tree = string.Join("\n", client.Tree());
        // Besides the company line, the filled block must show the name, department and title rows
        // and the video call button.
        foreach (var text in new[] { "氏名: Alice Example", "所属: Sales", "役職: Manager", "profUI_is1_Vchat" }) Assert.Contains(text, tree);
    }

    [Fact]
    public void WebCallRejectReachesCallerAndAcceptedCallLoadsAndMovesBrowser()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        using var bob = new Client(server.Port);
        alice.EnterWorld();
        bob.EnterWorld("bob@example.com", "bob123");
        alice.WaitFor("アバター表示：2");
        alice.Send(NameTag("OtherPlayer/2"));
        alice.WaitFor("OnCompleteOnPutPfDataEvent");
        // Call runs twice, once to be refused and once to be accepted. The second run clicks the
        // call button again without reopening the profile, so the block must still be open after
        // the refusal dialog is closed.
        void Call()
        {
            alice.Send("click profUI_is1_Vchat");
            alice.WaitTree("DialogRTC_is2_Send");
            alice.Send("click DialogRTC_is2_Send");
            server.WaitFor(@"recv 230 .*""to_uid"":2");
            // The page name is built from the caller's and the callee's uids, here 1-2.
            alice.WaitFor(@"WebView LoadUrl http://\S+/webcall/1-2\.html");
            bob.WaitFor("OnRequestWebCallURLEvent");
        }
        Call();
        bob.WaitTree("Aliceさんとのビデオ通話を許可しますか？");
        bob.Send("click DialogRTC_is2_No");
        // The refusal reaches the server as a 233 carrying Bob's uid and the caller's, and it is
        // passed on as a 333. The trailing space in "to 1 " keeps uids such as 10 or 11 from
        // matching.
        server.WaitFor(@"recv 233 .*""uid"":2,""to_uid"":1");
        server.WaitFor("send 333 to 1 ");
        alice.WaitTree("Bobさんがビデオ通話に出られませんでした");
        alice.Send("click Dialog_Delete");
        Call();
        bob.WaitTree("DialogRTC_is2_Yes");
        bob.Send("click DialogRTC_is2_Yes");
        bob.WaitFor(@"WebView LoadUrl http://\S+/webcall/1-2\.html");
        // full: the browser moves into the VideoChat window; close: back; UserProf close: a fresh browser, block hidden
        alice.Send("click UserProf_is4_full");
        // The move is polled because it does not happen at once. Both halves are needed: the
        // browser must now sit under the video window and no longer under the profile image, so
        // the check rejects a copy.
        Assert.True(TreeWhen(alice, t => Holds(t, "VideoWindow_is1_full", "Browser (GUI)") && !Holds(t, "UserProf_is0_proimage", "Browser (GUI)")));
        alice.Send("click VideoWindow_is0_close");
        // Closing the video window puts the browser back under the profile image and removes the
        // VideoChatCanvas line entirely.
        Assert.True(TreeWhen(alice, t => Holds(t, "UserProf_is0_proimage", "Browser (GUI)") && !t.Contains("VideoChatCanvas")));
        alice.Send("click UserProf_is3_close");
        Assert.True(TreeWhen(alice, t => !t.Any(l => l.Contains("UserProf_is0_proimage"))));
    }

    [Fact]
    public void FavoriteSaveListsRowsTeleportsBackAndDeletes()
    {
        // OnClickFavoriteButton takes a Toggle (no console route); the 311 after a save builds the rows too.
        // The rows' buttons sit in the inactive old panel, so their handlers on UIManager are reached with `send`.
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("send Main OnClickSaveFavoriteButton");
        // The favorite's name is the world name plus the position, here the spawn at the origin,
        // so the regex escapes the parentheses.
        server.WaitFor(@"recv 210 .*""wid"":11,""favorite_name"":""Lobby \(0,0,0\)""");
        client.WaitFor(@"お気に入り：Lobby \(0,0,0\)");
        // Walking forward first moves the player off the origin. A later 201 with all three
        // coordinates at zero can then only come from selecting the favorite.
        client.Send("axis AxisY 1");
        server.WaitFor(@"recv 201 .*""z"":[1-9]");
        client.Send("axis AxisY 0");
        client.Send("send Main OnClickSelectFavoriteButton 0");
        server.WaitFor(@"recv 201 .*""x"":0,""y"":0,""z"":0\}");
        client.Send("send Main OnClickDeleteFavoriteButton 0");
        server.WaitFor(@"recv 212 .*""favorite_name"":""Lobby \(0,0,0\)""");
        // Deleting the only favorite makes the server send a rows array with nothing in it.
        server.WaitFor(@"send 311 to 1 \{""rows"":\[\]\}");
    }

    [Fact]
    public void KeyValuesOfEachScopeAreSavedReadAndDeleted()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        // UserController (my, user) and WorldController (world, global) on Main; the reply carries the kept rows
        foreach (var (save, get, delete, reply, value, log) in new[]
        {
            ("SaveKeyValue", "GetKeyValue", "DeleteKeyValue", "122", @"""key1"":""Test"",""key2"":"""",""value"":""OK""", "CMD_PUT_KEY_VALUE"),
            ("SaveUserKeyValue", "GetUserKeyValue", "DeleteUserKeyValue", "152", @"""uid"":1,""key1"":""User Test"",""key2"":"""",""value"":""User OK""", "CMD_PUT_USER_KEY_VALUE"),
            ("SaveWorldKeyValue", "GetworldKeyValue", "DeleteworldKeyValue", "125", @"""key1"":""WorldTest"",""key2"":"""",""value"":""World OK""", "CMD_PUT_WORLD_KEY_VALUE"),
            ("SaveGlobalKeyValue", "GetGlobalKeyvalue", "DeleteGlobalKeyValue", "155", @"""key1"":""Global Test"",""key2"":"""",""key3"":"""",""value"":""Global OK""", "CMD_PUT_GLOBAL_KEY_VALUE"),
        })
        {
            // Save and get are sent back to back with no wait between them. The awaited reply only
            // matches if the save has been applied before the get is answered.
            client.Send($"send Main {save}");
            client.Send($"send Main {get}");
            // In the interpolated verbatim string, doubled braces are literal braces and `\[\[` is
            // an escaped pair of brackets. The pattern therefore matches rows holding one inner
            // array with exactly that one object.
            server.WaitFor($@"send {reply} to 1 {{""rows"":\[\[{{{value}}}\]\]}}");
            client.WaitFor(log);
            client.Send($"send Main {delete}");
            client.Send($"send Main {get}");
            // After the delete, the rows hold one empty inner array rather than nothing at all.
            server.WaitFor($@"send {reply} to 1 {{""rows"":\[\[\]\]}}");
            client.WaitFor(log);
        }
    }

    [Fact]
    public void StampAndProfileDataRaiseTheirEvents()
    {
        // SaveBcCERT takes two numbers, so no console route saves a stamp: the list stays empty.
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("send Main GetBcCERTList");
        // With no stamp saved, the list comes back empty.
        server.WaitFor(@"send 322 to 1 \{""list"":\[\]\}");
        client.WaitFor("CMD_PUT_BC_CERT_LST");
        client.Send("send Main GetBcData 2");
        server.WaitFor(@"send 324 to 1 \{""to_uid"":2,.*""address"":""2-2 Sample Ave""");
        client.WaitFor("CMD_PUT_BC_DATA");
        // Deleting the stamp for uid 2 is sent even though the list is empty. The server still
        // sees a 223 for that uid, and the client logs the list command again.
        client.Send("send Main DeleteBcCERT 2");
        server.WaitFor(@"recv 223 .*""to_uid"":2");
        client.WaitFor("CMD_PUT_BC_CERT_LST");
        client.Send("send Main GetPfData 1");
        // Asking for uid 1's profile data returns Alice's own record, and that record also fills
        // the profile block in the tree.
        server.WaitFor(@"send 325 to 1 \{""to_uid"":1,""user_name"":""Alice"",""co_name"":""Example Corp""");
        client.WaitFor("CMD_PUT_PF_DATA");
        client.WaitFor("OnCompleteOnPutPfDataEvent");
        client.WaitTree("氏名: Alice Example");
    }

    [Fact]
    public void AvatarCombineStartsAndStopsChromaVideoInEveryClient()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        using var bob = new Client(server.Port);
        bob.EnterWorld("bob@example.com", "bob123");
        // Bob is in the world before Alice logs in, so Alice's client has two avatar models to
        // load, one for each user.
        alice.LoginMember();
        // the body to hide must be loaded: both models in Alice's client, hers in Bob's
        alice.WaitFor("Avatarprefab: ");
        alice.WaitFor("Avatarprefab: ");
        bob.WaitFor("Avatarprefab: casualman1");
        alice.Send("send Main OnClickCStartButton");
        // The combine button is reported as a 250 with cond 1. Stopping it sends cond 0, and both
        // times each client in the world reacts to the same video file.
        server.WaitFor(@"recv 250 .*""wid"":11,""cond"":1");
        foreach (var c in new[] { alice, bob }) c.WaitFor(@"AVPro OpenVideoFromFile http://\S+/media/alice\.mp4");
        alice.Send("send Main OnClickCStopButton");
        server.WaitFor(@"recv 250 .*""cond"":0");
        foreach (var c in new[] { alice, bob }) c.WaitFor(@"AVPro Stop http://\S+/media/alice\.mp4");
    }
}
