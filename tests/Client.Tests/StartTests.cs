// Issue 3: the start, connect and version check, connect error and retry, quit, the window system.
using System.Net;
using System.Net.Sockets;

namespace Client.Tests;

public static class Probe
{
    /// <summary>Whether the object NAME is active: `send` finds active objects only.</summary>
    public static bool Active(this Client client, string name)
    {
        // No component has a Probe method. When the object is active, Unity's SendMessage finds it
        // and logs that there is no receiver. Otherwise the console answers that there is no
        // active object.
        client.Send($"send {name} Probe");
        // The first alternative of the pattern is the one that starts with "SendMessage", so a
        // true result means the object is active.
        return client.WaitFor($"SendMessage Probe has no receiver!|send {name} Probe: no active object").Value.StartsWith("SendMessage");
    }

    /// <summary>Sends `tree` until no line of it is LINE.</summary>
    public static void WaitGone(this Client client, string line)
    {
        // Contains compares whole lines. Polling stops after 50 tries 200 ms apart, about ten
        // seconds, and fails with the line's text.
        for (int i = 0; client.Tree().Contains(line); i++)
        {
            Assert.True(i < 50, line + " stays");
            Thread.Sleep(200);
        }
    }
}

public class StartTests
{
    [Fact]
    public void Start_ShowsBackground_ConnectsAsksVersion_AndLoadsLoginWhenVersionIsCurrent()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        // The 100 reply carrying a token answers the version check, and the request numbered 5
        // follows it.
        server.WaitFor(@"send 100 to \S+ .*""token""");
        server.WaitFor(@"recv 5 ");
        client.WaitTree("LoginCenter_is3_Login");
        var tree = client.Tree();
        Assert.Contains("BackGroundCanvas", tree);
        Assert.DoesNotContain("AlertWindowCanvas", tree); // the connecting alert goes on 100
        Assert.True(client.Active("LoginScreen"));
    }

    [Fact]
    public void VersionCheck_NewerServer_OpensVersionUpdate_WhoseButtonOpensTheUpdatePage()
    {
        using var server = new Server(appVersion: "9.0.0");
        using var client = new Client(server.Port);
        // Each pass waits up to 60 seconds for either the update prompt or a connect error. A
        // connect error is retried up to three times, and the loop ends as soon as the prompt's
        // text is seen.
        for (int i = 0; client.WaitFor("最新版に更新してください|OnSocketConnectError", 60).Value == "OnSocketConnectError" && i < 3; i++)
        {
            client.Send("send Main RetrySocketConnect"); // as WaitLoginWindow does on a busy machine
        }
        client.WaitTree("VersionUpdate_is0_update");
        Assert.False(client.Active("LoginScreen"));
        client.Send("click VersionUpdate_is0_update");
        // The pattern is anchored at both ends, so only a line holding exactly this URL matches.
        client.WaitFor(@"^OpenURL https://app-portal\.example/app\.php$");
    }

    [Fact]
    public void ConnectError_ShowsRetryUI_AndRetryConnectsOnceTheServerIsUp()
    {
        // Binding to port 0 lets the system pick a free port. The listener is stopped at once, so
        // nothing listens there until the Server is created on that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var client = new Client(port);
        client.WaitFor("^OnSocketConnectError$", 60);
        Assert.True(client.Active("RetryUI"));
        client.Send("send Main RetrySocketConnect");
        client.WaitFor("^OnSocketConnectError$", 60);
        var tree = client.Tree();
        // Assert.Single with a value requires exactly one line equal to it.
        Assert.Single(tree, "AlertWindowCanvas"); // the retry's alert replaces the first one
        Assert.Contains(tree, l => l.Contains("SHERPA WORLDサーバーに接続中..."));
        using var server = new Server(port: port);
        client.Send("send Main RetrySocketConnect");
        client.WaitLoginWindow();
        server.WaitFor(@"recv 5 ");
        Assert.False(client.Active("RetryUI"));
    }

    [Fact]
    public void Escape_OpensOneQuitDialog_CancelClosesIt_YesEndsTheProgram()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        client.Send("key Escape");
        client.WaitTree("DialogEsc_is2_Yes");
        // The second Escape comes while the dialog is open. "mark" is an unknown command, and its
        // error line shows that the Escape before it has been handled before the tree is read.
        client.Send("key Escape");
        client.Send("mark");
        client.WaitFor("unknown command: mark");
        var tree = client.Tree();
        Assert.Single(tree, "DialogWindowCanvas");
        Assert.Contains(tree, l => l.Contains("シェルパワールドを終了しますか？"));
        client.Send("click Dialog_Delete");
        client.WaitGone("DialogWindowCanvas");
        client.Send("key Escape");
        client.WaitTree("DialogEsc_is2_Yes");
        client.Send("click DialogEsc_is2_Yes");
        // WaitExit waits up to ten seconds for the process to end.
        Assert.True(client.WaitExit(10));
    }

    [Fact]
    public void WindowSystem_ErrorWindowShows_OkHidesIt_QuitEndsTheProgram()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember(password: "wrong");
        client.WaitFor("^OnErrorLogin$");
        Assert.True(client.Active("ErrorWindow"));
        client.Send("send ErrorWindow OnClickCloseButton");
        // This is checked with no wait. Probe's command is sent after the close command and waits
        // for its own answer.
        Assert.False(client.Active("ErrorWindow"));
        client.Send("click LoginCenter_is3_Login");
        client.WaitFor("^OnErrorLogin$");
        client.Send("send ErrorWindow OnClickQuitButton");
        Assert.True(client.WaitExit(10));
    }
}
