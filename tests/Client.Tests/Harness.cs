// Test helpers: the server stand-in and the client's start (example/) run as child processes; their
// output is read line by line.
using System.Diagnostics;
using System.Text.RegularExpressions;

// One test at a time: each starts a server and clients, and the project's 3 s connect timeout is short on a busy machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests;

public class ChildProcess : IDisposable
{
    public static readonly string Root = FindRoot();
    private readonly Process process;
    private readonly List<string> lines = new();
    private int cursor;

    protected ChildProcess(string file, string args, params (string, string)[] env)
    {
        var info = new ProcessStartInfo(file, args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        foreach (var (k, v) in env) info.Environment[k] = v;
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (_, e) => Add(e.Data);
        process.ErrorDataReceived += (_, e) => Add(e.Data);
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    private void Add(string line)
    {
        if (line == null) return;
        lock (lines) { lines.Add(line); Monitor.PulseAll(lines); }
    }

    /// <summary>Waits for the next line after the last match that matches, and moves past it.</summary>
    public Match WaitFor(string pattern, int seconds = 30)
    {
        var re = new Regex(pattern);
        var until = DateTime.UtcNow.AddSeconds(seconds);
        lock (lines)
        {
            while (true)
            {
                for (; cursor < lines.Count; cursor++)
                {
                    var m = re.Match(lines[cursor]);
                    if (m.Success) { cursor++; return m; }
                }
                var left = until - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || process.HasExited && !Monitor.Wait(lines, 200))
                    throw new TimeoutException($"no line /{pattern}/ after:\n" + string.Join("\n", lines.TakeLast(60)));
                Monitor.Wait(lines, left);
            }
        }
    }

    /// <summary>Whether any line from the last match on matches, within the time given.</summary>
    public bool Sees(string pattern, int seconds = 3)
    {
        lock (lines)
        {
            var at = cursor;
            try { WaitFor(pattern, seconds); return true; }
            catch (TimeoutException) { cursor = at; return false; }
        }
    }

    /// <summary>The matches in every line printed so far, in order.</summary>
    public List<Match> Printed(string pattern)
    {
        var re = new Regex(pattern);
        lock (lines) return lines.Select(l => re.Match(l)).Where(m => m.Success).ToList();
    }

    public void Send(string line) { process.StandardInput.WriteLine(line); process.StandardInput.Flush(); }

    /// <summary>The console's `tree`: the open windows, one object a line.</summary>
    public List<string> Tree()
    {
        int from;
        lock (lines) from = lines.Count;
        Send("tree");
        Send("mark");
        WaitFor("unknown command: mark");
        lock (lines) return lines.Skip(from).TakeWhile(l => l != "unknown command: mark").ToList();
    }

    /// <summary>Sends `tree` until a line of it matches.</summary>
    public void WaitTree(string pattern, int seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!Tree().Any(l => Regex.IsMatch(l, pattern)))
        {
            if (DateTime.UtcNow > until) throw new TimeoutException($"no /{pattern}/ in tree:\n" + string.Join("\n", Tree()));
            Thread.Sleep(300);
        }
    }

    public bool WaitExit(int seconds) => process.WaitForExit(seconds * 1000);

    public void Dispose()
    {
        try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
        process.Dispose();
    }

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Client.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}

/// <summary>The game server stand-in on a free port (or the port given).</summary>
public class Server : ChildProcess
{
    public readonly int Port;

    public Server(string appVersion = null, int port = 0)
        : base("node", $"\"{Path.Combine(Root, "stubs", "server", "server.js")}\" {port}", ("APP_VERSION", appVersion ?? ""))
    {
        Port = int.Parse(WaitFor(@"listening on (\d+)").Groups[1].Value);
    }
}

/// <summary>The client as the start runs it, with its own data folder, pointed at a server.</summary>
public class Client : ChildProcess
{
    public readonly string DataPath;

    public Client(int port, string dataPath = null) : this(port, dataPath ?? Directory.CreateTempSubdirectory("client").FullName, 0) { }

    private Client(int port, string dataPath, int _)
        : base("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Example.dll")}\" \"{dataPath}\"",
            ("WORLD_SERVER_URL", $"http://127.0.0.1:{port}/"))
    {
        DataPath = dataPath;
    }

    /// <summary>Waits for the login window.</summary>
    public void WaitLoginWindow() => WaitFor("前回のuid", 60);

    public void LoginMember(string mail = "alice@example.com", string password = "alice123")
    {
        WaitLoginWindow();
        Send($"type LoginCenter_is1_Email {mail}");
        Send($"type LoginCenter_is1_Password {password}");
        Send("click LoginCenter_is3_Login");
    }

    /// <summary>Logs in and waits until the default world is loaded and its menus are shown.</summary>
    public void EnterWorld(string mail = "alice@example.com", string password = "alice123")
    {
        LoginMember(mail, password);
        WaitFor("WorldCloud が見つかりました", 90);
        WaitTree("^MainWindowCanvas");
    }
}
