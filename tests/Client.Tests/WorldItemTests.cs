// Issue 8: world items: list and show, the item window, place, delete.
using System.Text.RegularExpressions;

namespace Client.Tests;

public class WorldItemTests
{
    [Fact]
    public void EnteringAWorldListsItsItemsAndShowsThem()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.LoginMember();
        // Entering world 11 asks for its items with a 17. The 117 reply must hold item 1 at (2, 0,
        // 3).
        server.WaitFor(@"recv 17 .*""wid"":11");
        server.WaitFor(@"send 117 to 1 .*""wiid"":1,.*""x"":2,""y"":0,""z"":3");
        client.WaitFor("^OnRecieveWorldItemList$", 60);
        // Sees watches the log for two seconds, and no line containing "Exception in" may appear.
        Assert.False(client.Sees("Exception in", 2)); // kept in WorldManager, the text file's 3D icon made
    }

    [Fact]
    public void ItemWindowListsSixAPageKeepsTheListAndRefusesGuests()
    {
        using var server = new Server();
        using (var client = new Client(server.Port))
        {
            client.EnterWorld();
            client.Send("click Main_is0_document");
            server.WaitFor("send 116 to 1");
            // The rows' number labels are lines of indentation plus digits. Seeing the sixth label
            // means the first page is built, and the count then checks that it holds six
            // single-digit labels and no more.
            client.WaitTree(@"^\s+6$");
            var tree = client.Tree();
            Assert.Equal(6, MenuTests.Count(tree, @"^\s+\d$"));
            Assert.Contains(tree, l => l.Contains("Text: \"welcome.txt\""));
            client.Send("click IS_R_is1_right");
            client.WaitTree(@"^\s+7$");
            // The next page holds only the seventh item, so a single label is counted.
            Assert.Equal(1, MenuTests.Count(client.Tree(), @"^\s+\d$"));
            client.Send("click IS_R_is1_left");
            client.WaitTree(@"^\s+1$");
            client.Send("click IS_Title_is1_close");
            MenuTests.WaitTreeGone(client, "^ItemSelectCanvas");
            client.Send("send Main OnClick"); // ItemTest logs ItemManager's list
            // After the window is closed, the logged list still holds items 1 and 7, the first row
            // of the first page and the lone row of the second.
            client.WaitFor("^1 : welcome.txt : ");
            client.WaitFor("^7 : list.txt : ");
        }
        // The first client's using block has ended before the guest is created, so the guest is
        // the only client connected.
        using var guest = new Client(server.Port);
        guest.WaitLoginWindow();
        guest.Send("send LoginScreen OnClickGuestLoginButton");
        // Logging in as a guest and loading the world gets 90 seconds.
        guest.WaitFor("WorldCloud が見つかりました", 90);
        guest.WaitTree("^MainWindowCanvas");
        guest.Send("click Main_is0_document");
        guest.WaitTree("ゲストユーザーはアイテムはご利用になれません");
        Assert.DoesNotContain(guest.Tree(), l => l.StartsWith("ItemSelectCanvas"));
    }

    [Fact]
    public void ChosenItemIsPlacedWhereTheFloorIsClickedAndCanBeDeleted()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.EnterWorld();
        client.Send("click Main_is0_document");
        client.WaitTree(@"^\s+2$");
        client.Send("click 2");
        MenuTests.WaitTreeGone(client, "^ItemSelectCanvas");
        client.Send("mouse 960 300"); // the ray meets the player's box first: only the Floor layer counts
        // The capture group takes the z coordinate of the saved item, iid 2. The item is saved
        // with x and y at 0 and no rotation.
        var saved = server.WaitFor(@"recv 57 .*""iid"":2,""q"":0,""x"":0,""y"":0,""z"":([\d.]+)");
        Assert.True(float.Parse(saved.Groups[1].Value) > 1); // on the floor ahead of the player
        server.WaitFor(@"send 157 to 1 .*""q"":2,");
        Assert.False(client.Sees("Exception in", 2)); // the reply handed on to WorldManager
        client.Send("mouse 1400 300"); // one item a choice: the next click only walks
        // For two seconds, the server must see no further 57.
        Assert.False(server.Sees("recv 57", 2));
        client.Send("send Main RemoveWorldItem 2");
        server.WaitFor(@"recv 59 .*""wiid"":2");
        server.WaitFor(@"send 159 to 1 .*""q"":2,");
        client.WaitFor("^OnDeletedWorldItem$");
        client.Send("send Main RemoveWorldItem 1"); // the seed's item
        // Removing item 1 gets a 159 reply whose q is 1.
        server.WaitFor(@"send 159 to 1 .*""q"":1,");
        client.WaitFor("^OnDeletedWorldItem$");
        Assert.False(client.Sees("Exception in", 1));
    }

    /// <summary>MoveWorldItem has no console route, so this one runs the start in the test process and
    /// calls it on the loop thread, then reads WorldManager there.</summary>
    [Fact]
    public void MovedPlacedAndDeletedItemsAreFollowedByWorldManager()
    {
        using var server = new Server();
        // The server URL and a fresh temporary data folder are set before the engine starts in
        // this process.
        Environment.SetEnvironmentVariable("WORLD_SERVER_URL", $"http://127.0.0.1:{server.Port}/");
        UnityEngine.Application.persistentDataPath = Directory.CreateTempSubdirectory("client").FullName;
        ConnectCompletion.Apply();
        UnityEngine.StandIn.Engine.Start("Main");
        try
        {
            // On runs a read on the engine's loop thread through Invoke and returns its value.
            // Until retries up to 600 times 100 ms apart, about a minute.
            T On<T>(Func<T> read) => UnityEngine.StandIn.Engine.Invoke(read);
            void Until(Func<bool> done)
            {
                for (int i = 0; !On(done); i++)
                {
                    Assert.True(i < 600, "timed out");
                    Thread.Sleep(100);
                }
            }
            // The item list is fetched once, and the same dictionary is then read on the loop
            // thread as it changes.
            var items = TorraRex.WorldManager.GetCurrentWorldItemList();
            Until(() => UnityEngine.GameObject.Find("LoginCenter_is1_Email") != null);
            UnityEngine.StandIn.Engine.Command("type LoginCenter_is1_Email alice@example.com");
            UnityEngine.StandIn.Engine.Command("type LoginCenter_is1_Password alice123");
            UnityEngine.StandIn.Engine.Command("click LoginCenter_is3_Login");
            Until(() => items.ContainsKey(1));
            // The lambda returns 0 only because On needs a value. The move is to (5, 0, 6) with a
            // rotation of 90 about y.
            On(() => { TorraRex.WorldController.Instance.MoveWorldItem(1, 5, 0, 6, 0, 90, 0); return 0; });
            server.WaitFor(@"recv 58 .*""wiid"":1");
            Until(() => items[1].x == 5 && items[1].z == 6 && items[1].ry == 90);
            Assert.Equal("welcome.txt", On(() => items[1].file_name));
            On(() => { TorraRex.WorldController.Instance.AddWorldItem(3, 1, 0, 2, 0, 0, 0); return 0; });
            // The new item's wiid is read from the q field of the 157 reply.
            var wiid = int.Parse(server.WaitFor(@"send 157 to 1 .*""q"":(\d+),").Groups[1].Value);
            Until(() => items.ContainsKey(wiid) && items[wiid].iid == 3 && items[wiid].z == 2);
            On(() => { TorraRex.WorldController.Instance.RemoveWorldItem(1); return 0; });
            Until(() => !items.ContainsKey(1));
        }
        finally
        {
            // The engine is stopped in finally, so it also stops when an assertion fails.
            UnityEngine.StandIn.Engine.Stop();
        }
    }
}
