// Issue 9: media and tools (video and web panels, clouds and flares, timeline, capture, layout export, small components).
namespace Client.Tests;

public class MediaTests
{
    [Fact]
    public void VideoPanelChecksOpensAndPlaysItsUrl()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        server.WaitFor("http HEAD /media/panel.mp4 200");
        client.WaitFor(@"AVPro OpenVideoFromFile http://\S+/media/panel\.mp4");
        client.WaitFor("AVPro: FirstFrameReady");
        client.WaitFor("AVPro: Started");
    }

    [Fact]
    public void WebPanelOpensItsUrl()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        // The web view logs each URL given to LoadUrl. \S+ accepts whatever host the client uses.
        client.WaitFor(@"WebView LoadUrl http://\S+/web/panel\.html");
    }

    [Fact]
    public void CloudsFollowTheWorldAndFlareAtlasGoesToCameraBatch()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        // The flare atlas and the clouds turning on come during login. Logout turns the clouds off
        // again.
        client.WaitFor("ProFlareBatch atlas ProFlare");
        client.WaitFor("MassiveClouds active True");
        client.WaitTree("^MainWindowCanvas");
        client.Send("send Main LogoutTorraRex");
        client.WaitFor("MassiveClouds active False");
    }

    [Fact]
    public void TimelineOpensWebViewOnMainWindow()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Main_is0_timeline");
        client.WaitFor("WebView LoadUrl https://pinterest.com");
        // Two leading spaces put the prefab directly under a top-level window in the tree.
        client.WaitTree("^  CanvasWebViewPrefab$");
        client.Send("click Main_is0_timeline"); // a second press replaces the view
        client.WaitFor("WebView LoadUrl https://pinterest.com");
        // A single entry after the second press shows the old view was replaced, not added to.
        Assert.Single(client.Tree(), l => l == "  CanvasWebViewPrefab");
    }

    [Fact]
    public void CaptureWritesScreenshotJpegAndRecording()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        client.Send("send Main OnClickTakeCameraScreenShotButton");
        var jpg = client.WaitFor(@"Saved at: (.*TORRAREX-\d+\.jpg)").Groups[1].Value;
        // The screenshot lands in the client's own data folder.
        Assert.Equal(client.DataPath, Path.GetDirectoryName(jpg));
        // A JPEG file starts with the bytes 0xFF 0xD8.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg)[..2]);
        client.Send("send Main OnClickRecStartButton");
        Thread.Sleep(500);
        client.Send("send Main OnClickRecStopButton");
        // Tree waits for the console to answer a later command, so the stop is handled before the
        // Captures folder is listed.
        client.Tree();
        var rec = Directory.GetFiles(Path.Combine(client.DataPath, "Captures"));
        Assert.Single(rec);
        Assert.True(new FileInfo(rec[0]).Length > 0);
    }

    [Fact]
    public void LayoutExportWritesWindowItemsAsLayoutJson()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "LayoutExport.json");
        // Deleting any file left by an earlier run keeps a stale export from passing.
        File.Delete(file);
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        client.Send("send LayoutExport CreateJson");
        client.WaitFor(@"^\{""name"":""LayoutExport""");
        // The file exists before its line is written; WriteLine ends it with a newline.
        var text = "";
        // The lambda assigns text as it checks, so the last read is the one parsed below. Until
        // gives up after ten seconds.
        MenuTests.Until(() => File.Exists(file) && (text = File.ReadAllText(file)).EndsWith('\n'));
        // read back as WindowManager.Create reads json/<name>
        var layout = UnityEngine.JsonUtility.FromJson<TorraRex.UI.WindowLayout>(text);
        Assert.Equal(("LayoutExport", "ExportWindow"), (layout.name, layout.layoutname));
        var item = Assert.Single(layout.layoutitemDatas);
        Assert.Equal(("Export_is2_ok", 1f, "ExportWindow", "Export", 2, "OK", "Dialog_Delete", "Button400ｘ80white"),
            (item.name, item.index, item.window, item.block, item.island, item.title, item.processName, item.type));
    }

    [Fact]
    public void ItemTestLogsTheItemList()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        client.Send("send Main OnClick");
        // Two dashed lines frame the logged item list.
        client.WaitFor("^----------$");
        client.WaitFor("^----------$");
    }
}
