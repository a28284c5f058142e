// Issue 3: the start, connect and version check.
namespace Client.Tests;

public class StartTests
{
    [Fact]
    public void StartConnectsAndShowsLoginWhenVersionIsCurrent()
    {
        using var server = new Server();
        using var client = new Client(server.Port);
        client.WaitLoginWindow();
        server.WaitFor(@"recv 5 ");
        client.WaitTree("LoginCenter_is3_Login");
    }
}
