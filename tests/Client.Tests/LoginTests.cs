// Issue 4: member and guest login, login error, voice login, the post-login lists, settings, full logout.
namespace Client.Tests;

/// <summary>
/// Each test starts its own server and one or more clients and disposes them through using, which
/// kills any child still running. WaitFor moves a cursor past each match, so several waits on one
/// process also check the order of its lines.
/// </summary>
public class LoginTests
{
    /// <summary>Waits until the client's data file NAME holds TEXT (the code writes it right after logging it).</summary>
    static void FileHas(Client client, string name, string text)
    {
        var path = Path.Combine(client.DataPath, name);
        // The file is read again on every pass, so a write that does not yet hold the text just
        // causes another try.
        for (int i = 0; !(File.Exists(path) && File.ReadAllText(path).Contains(text)); i++)
        {
            // Fifty passes with a 100 ms sleep give about five seconds. On failure the message
            // carries the file's current contents, or "no file", to show what was written instead.
            Assert.True(i < 50, $"{name} lacks {text}: {(File.Exists(path) ? File.ReadAllText(path) : "no file")}");
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void MemberLogin_ThroughWindow_SetsUid_SavesHeldAccountAndFillsItNextStart_OffClearsIt()
    {
        using var server = new Server();
        // The data folder is made here rather than by Client so that the second client below
        // starts on the settings the first one saved.
        var data = Directory.CreateTempSubdirectory("client").FullName;
        using (var client = new Client(server.Port, data))
        {
            client.LoginMember();
            server.WaitFor(@"recv 1 .*""mail"":""alice@example.com"",""pwd"":""alice123""");
            server.WaitFor(@"send 101 to 1 ");
            // The uid ends the JSON, so the escaped brace keeps a uid such as 12 from matching.
            server.WaitFor(@"recv 11 .*""uid"":1\}");
            Assert.False(client.Active("LoginScreen"));
            FileHas(client, "setting.json", @"{""id"":""alice@example.com"",""password"":""alice123"",""selected"":true}");
            // Printed scans every line from the start, not from the cursor, so a password printed
            // anywhere in the session fails the test.
            Assert.Empty(client.Printed("alice123")); // neither the login request nor the saved settings are logged
        }
        // The same port and data folder mean this client reads the setting.json written above.
        using (var client = new Client(server.Port, data))
        {
            client.WaitLoginWindow();
            Assert.Empty(client.Printed("alice123")); // nor the settings read at the start (the window shows them)
            // The window fills its fields after it appears, so the tree is polled until the saved
            // mail shows rather than read once.
            client.WaitTree(@"LoginCenter_is1_Email \[input ""alice@example.com""\]");
            Assert.Contains(client.Tree(), l => l.Contains(@"LoginCenter_is1_Password [input ""alice123""]"));
            // Turning the hold switch off before logging in makes the client drop the saved entry,
            // leaving accountList empty.
            client.Send("click LoginCenter_is2_loginHold");
            client.WaitTree(@"LoginCenter_is2_loginHold \[off\]");
            client.Send("click LoginCenter_is3_Login");
            server.WaitFor(@"send 101 to 1 ");
            FileHas(client, "setting.json", @"""accountList"":[]");
        }
    }

    [Fact]
    public void MemberLogin_ThroughLoginButton_SendsNothingWhileAFieldIsEmpty()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        client.Send("send LoginScreen/MailAddress set_text bob@example.com");
        client.Send("send LoginScreen OnClickLoginButton");
        // Sees puts the cursor back when it times out, so the later wait for the same request
        // still searches from before this check. Two quiet seconds show the click with an empty
        // password sent nothing.
        Assert.False(server.Sees(@"recv 1 ", 2));
        client.Send("send LoginScreen/Password set_text bob123");
        client.Send("send LoginScreen OnClickLoginButton");
        server.WaitFor(@"recv 1 .*""mail"":""bob@example.com"",""pwd"":""bob123""");
        server.WaitFor(@"recv 11 .*""uid"":2\}");
    }

    [Fact]
    public void GuestLogin_KeepsTheServersGuestUid_AndSendsItAgainNextStart()
    {
        using var server = new Server();
        var data = Directory.CreateTempSubdirectory("client").FullName;
        string uid;
        using (var client = new Client(server.Port, data))
        {
            client.WaitLoginWindow();
            client.Send("send LoginScreen/UserName set_text Guest");
            client.Send("send LoginScreen OnClickGuestLoginButton");
            // On a first start the guest request carries an empty uid, so the server picks one.
            server.WaitFor(@"recv 4 .*""uid"":"""",""user_name"":""Guest""");
            // The uid is a 1 followed by six digits, for example 1000042. It is captured for the
            // patterns below.
            uid = server.WaitFor(@"send 101 to (1\d{6}) ").Groups[1].Value;
            // In this interpolated verbatim string the doubled closing brace gives one brace,
            // which the backslash escapes for the regex.
            server.WaitFor($@"recv 11 .*""uid"":{uid}\}}");
            // The uid is kept in PlayerPrefs.json, which the second client reads from the shared
            // folder.
            FileHas(client, "PlayerPrefs.json", $@"""uid"": {uid}");
        }
        using (var client = new Client(server.Port, data))
        {
            client.WaitLoginWindow();
            client.Send("send LoginScreen OnClickGuestLoginButton");
            // The optional quotes accept the uid whether it is sent as a string or as a number.
            server.WaitFor($@"recv 4 .*""uid"":""?{uid}""?,");
            server.WaitFor($@"send 101 to {uid} ");
        }
    }

    [Fact]
    public void LoginError_ShowsErrorWindow_AndTheLoginWindowAgain()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember(password: "wrong");
        // The error text is taken from the server's 998 reply so that the client's log can be
        // checked for the same message.
        var msg = server.WaitFor(@"send 998 to \S+ .*""msg"":""([^""]+)""").Groups[1].Value;
        client.WaitFor("CMD_ERR_LOGIN");
        client.WaitFor($@"""msg"": ""{msg}""");
        client.WaitFor("^OnErrorLogin$");
        Assert.True(client.Active("ErrorWindow"));
        client.WaitTree("LoginCenter_is3_Login");
        Assert.True(client.Active("LoginScreen"));
        // After a failed login the client never asks for the user list.
        Assert.False(server.Sees(@"recv 11 ", 1));
    }

    // ModuleManager.voiceChat is a scene field that no console command can change: only the "on" path is run.
    [Fact]
    public void VoiceLogin_LogsInToVivox_AppliesTheSavedMute_ThenFetchesTheUserList()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        client.WaitFor("^CMD_LOGINED");
        client.WaitFor("■　LoggingIn");
        // With zero seconds Sees checks only the lines already printed. This shows the user list
        // was not asked for while the voice login was still running.
        Assert.False(server.Sees(@"recv 11 ", 0));
        client.WaitFor("■　LoggedIn");
        client.WaitFor("^Vivox input muted True"); // the saved mute, on by default
        client.WaitFor("^CMD_PUT_USER_LST");
        server.WaitFor(@"recv 11 ");
    }

    [Fact]
    public void PostLoginLists_UserAvatarAndWorldLists_ThenTheDefaultWorld()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        // Each request and its reply are awaited in turn on the server's cursor, which fixes the
        // order 11, 15, 12 and then entry request 2 for world 11.
        server.WaitFor(@"recv 11 ");
        server.WaitFor(@"send 111 to 1 ");
        server.WaitFor(@"recv 15 ");
        server.WaitFor(@"send 115 to 1 ");
        server.WaitFor(@"recv 12 ");
        server.WaitFor(@"send 112 to 1 ");
        server.WaitFor(@"recv 2 .*""wid"":11\}");
        client.WaitFor("アバターは7件あります");
        client.WaitFor("^LoginWorld$");
    }

    [Fact]
    public void Settings_MovesTheOldSWAccountEntryIntoSettingJson_AndTheMuteSetterWritesIt()
    {
        using var server = new Server();
        var data = Directory.CreateTempSubdirectory("client").FullName;
        var prefs = Path.Combine(data, "PlayerPrefs.json");
        // This is the old layout: an SWAccount key whose value is a JSON string holding the
        // account list.
        File.WriteAllText(prefs, @"{""SWAccount"": ""{\""list\"":[{\""id\"":\""bob@example.com\"",\""password\"":\""bob123\"",\""selected\"":true}]}""}");
        using var client = new Client(server.Port, data);
        client.WaitLoginWindow();
        FileHas(client, "setting.json", @"{""id"":""bob@example.com"",""password"":""bob123"",""selected"":true}");
        // Moving the entry also removes the old key from PlayerPrefs.json.
        Assert.DoesNotContain("SWAccount", File.ReadAllText(prefs));
        client.WaitTree(@"LoginCenter_is1_Email \[input ""bob@example.com""\]");
        client.Send("click LoginCenter_is3_Login");
        client.WaitFor("WorldCloud が見つかりました", 90);
        // The saved mute is on by default, so the header mic shows off. Confirming the dialog
        // unmutes it and writes false.
        client.WaitTree(@"Header_is1_mic \[off\]");
        client.Send("click Header_is1_mic");
        client.WaitTree("Dialog_MicON");
        client.Send("click Dialog_MicON");
        FileHas(client, "setting.json", @"""VivoxMicMute"":false");
    }

    [Fact]
    public void FullLogout_AfterAWorldTeleporter_LogsOut_AndANewLoginEntersTheDefaultWorldAgain()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        // World 11's WorldTeleporter stands at (-6, 0, 6) from the spawn point: turn 45° left, then walk into it.
        client.Send("axis AxisX -0.5");
        // The turn lasts as long as the axis stays at -0.5, so this sleep sets the angle turned.
        Thread.Sleep(3214);
        client.Send("axis AxisX 0");
        client.Send("axis AxisY 1");
        client.WaitFor("^OnTriggerEnter$");
        // Walking stops only once the trigger entry is logged, so the player does not walk past
        // the teleporter.
        client.Send("axis AxisY 0");
        // The teleporter leads to world 12.
        server.WaitFor(@"recv 2 .*""wid"":12\}");
        client.WaitFor("WorldCloud が見つかりました", 60);
        client.Send("send Main LogoutTorraRex");
        // Logout sends 92 for the world the player is in, 12, not the world the session began in.
        server.WaitFor(@"recv 92 .*""wid"":12\}");
        client.WaitFor("^■ Logout$");
        client.WaitLoginWindow();
        // After logout no world is asked for until the next login.
        Assert.False(server.Sees(@"recv 2 ", 1));
        client.WaitTree(@"LoginCenter_is1_Email \[input ""alice@example.com""\]");
        client.Send("click LoginCenter_is3_Login");
        // The new login enters world 11 again, not world 12 where the last session ended.
        server.WaitFor(@"recv 2 .*""wid"":11\}");
        client.WaitFor("WorldCloud が見つかりました", 60);
        // The world's windows of the first session are gone, so each menu item is found once.
        client.Send("click profUI_is1_chatopen");
        client.WaitTree(@"^\s+Chat$");
        client.Send("type Chat_is3_ChatInput again");
        client.Send("click Chat_is3_chatsend");
        server.WaitFor(@"recv 32 .*""msg"":""again""");
        var tree = client.Tree();
        // One of each top canvas means the first session's windows are gone rather than kept
        // beside the new ones.
        Assert.Equal(1, MenuTests.Count(tree, @"^MainWindowCanvas\b"));
        Assert.Equal(1, MenuTests.Count(tree, @"^R_windowCanvas\b"));
    }
}
