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
        server.WaitFor(@"recv 17 .*""wid"":11");
        server.WaitFor(@"send 117 to 1 .*""wiid"":1,.*""x"":2,""y"":0,""z"":3");
        client.WaitFor("^OnRecieveWorldItemList$", 60);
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
            client.WaitTree(@"^\s+6$");
            var tree = client.Tree();
            Assert.Equal(6, MenuTests.Count(tree, @"^\s+\d$"));
            Assert.Contains(tree, l => l.Contains("Text: \"welcome.txt\""));
            client.Send("click IS_R_is1_right");
            client.WaitTree(@"^\s+7$");
            Assert.Equal(1, MenuTests.Count(client.Tree(), @"^\s+\d$"));
            client.Send("click IS_R_is1_left");
            client.WaitTree(@"^\s+1$");
            client.Send("click IS_Title_is1_close");
            MenuTests.WaitTreeGone(client, "^ItemSelectCanvas");
            client.Send("send Main OnClick"); // ItemTest logs ItemManager's list
            client.WaitFor("^1 : welcome.txt : ");
            client.WaitFor("^7 : list.txt : ");
        }
        using var guest = new Client(server.Port);
        guest.WaitLoginWindow();
        guest.Send("send LoginScreen OnClickGuestLoginButton");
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
        client.Send("mouse 1400 300");
        var saved = server.WaitFor(@"recv 57 .*""iid"":2,""x"":([\d.]+),""y"":0,""z"":([\d.]+)");
        Assert.True(float.Parse(saved.Groups[1].Value) > 1 && float.Parse(saved.Groups[2].Value) > 1); // right of and ahead of the player
        server.WaitFor(@"send 157 to 1 .*""q"":2,");
        Assert.False(client.Sees("Exception in", 2)); // the reply handed on to WorldManager
        client.Send("mouse 1400 300"); // one item a choice: the next click only walks
        Assert.False(server.Sees("recv 57", 2));
        client.Send("send Main RemoveWorldItem 2");
        server.WaitFor(@"recv 59 .*""wiid"":2");
        server.WaitFor(@"send 159 to 1 .*""q"":2,");
        client.WaitFor("^OnDeletedWorldItem$");
        client.Send("send Main RemoveWorldItem 1"); // the seed's item
        server.WaitFor(@"send 159 to 1 .*""q"":1,");
        client.WaitFor("^OnDeletedWorldItem$");
        Assert.False(client.Sees("Exception in", 1));
    }
}
