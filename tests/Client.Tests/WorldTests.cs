// Issue 5: worlds and avatars (jobs 1-8): enter and leave a world, presence, movement and sync, avatars,
// teleporters, voice in the world, and the zip / bundle / image services they use.
namespace Client.Tests;

public class WorldTests
{
    /// <summary>
    /// These are the second user's credentials for the tests with two clients.
    /// </summary>
    private const string Bob = "bob@example.com", BobPw = "bob123";

    [Fact]
    public void EnterWorldDownloadsZipLoadsSceneSpawnsAvatarAndShowsMenus()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        alice.LoginMember();
        // The awaited messages come in order: entering wid 11 (2), its reply (102), the 13, the
        // world zip download, the 14 and the chat history (114).
        server.WaitFor(@"recv 2 .*""wid"":11");
        server.WaitFor(@"send 102 to 1 ");
        server.WaitFor(@"recv 13 ");
        server.WaitFor(@"http GET /world/11/mac/World11.zip 200");
        server.WaitFor(@"recv 14 .*""wid"":11");
        server.WaitFor(@"send 114 to 1 "); // chat history
        alice.WaitFor("Audio connected in 11");
        alice.WaitFor("zipdataDownload/");
        alice.WaitFor("1個の SpawnPoint が見つかりました");
        alice.WaitFor("LoadAvatar: .*/avatar/d1/");
        alice.WaitFor("Avatarprefab: casualman1");
        alice.WaitTree("^R_windowCanvas");
        alice.WaitTree("Header_is1_mic");
        // input mode player_move: the axis walks the player
        alice.Send("axis AxisY 1");
        // A 201 carrying wid 11 shows that the axis moved the player and its position was sent.
        server.WaitFor(@"recv 201 .*""wid"":11");
    }

    [Fact]
    public void LeaveWorldSavesTransformLogsOutLeavesChannelAndUnloads()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        alice.EnterWorld();
        alice.Send("send Main OnClickLeaveRoomButton");
        // Leaving sends the position at the origin (207), then 208, a 209 holding (1, 1, 1), and
        // 92 with its 192 reply.
        server.WaitFor(@"recv 207 .*""wid"":11,""x"":0,""y"":0,""z"":0");
        server.WaitFor(@"recv 208 .*""wid"":11");
        server.WaitFor(@"recv 209 .*""x"":1,""y"":1,""z"":1");
        server.WaitFor(@"recv 92 .*""wid"":11");
        server.WaitFor(@"send 192 to 1 ");
        alice.WaitFor("Leave All Channel");
        alice.WaitFor("Audio disconnected in 11");
        alice.WaitFor("UnloadWorld: World11");
        alice.WaitTree("ワールドを退室中");
    }

    [Fact]
    public void PresenceOtherUserAppearsAndLeaves()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        using var bob = new Client(server.Port);
        alice.EnterWorld();
        bob.LoginMember(Bob, BobPw);
        // Bob's arrival reaches Alice as a 103 with is_exist true for uid 2, and his leaving as a
        // 103 with is_exist false.
        server.WaitFor(@"send 103 to 1 .*""uid"":2.*""is_exist"":true");
        alice.WaitFor("Bobさんが入室しました");
        alice.WaitFor("SetUserName: Bob<<<"); // the user-list row
        alice.WaitFor("Avatarprefab: casualwoman1");
        bob.WaitFor("Avatarprefab: casualman1"); // Alice, already there
        bob.Send("send Main OnClickLeaveRoomButton");
        server.WaitFor(@"send 103 to 1 .*""uid"":2.*""is_exist"":false");
        alice.WaitFor("Bobさんが退室しました");
    }

    [Fact]
    public void MovementWalksFallsBackToSpawnJumpsAndSyncsToOtherClient()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        using var bob = new Client(server.Port);
        alice.EnterWorld();
        bob.EnterWorld(Bob, BobPw);
        alice.WaitFor("Bobさんが入室しました");
        alice.Send("axis AxisX 1");
        // Turning sends a 202 whose y field starts with a nonzero digit. The server passes it to
        // uid 2 as a 302.
        server.WaitFor(@"recv 202 .*""uid"":1,""wid"":11,""x"":0,""y"":[1-9]");
        server.WaitFor(@"send 302 to 2 .*""uid"":1");
        bob.WaitFor("CMD_CHANGE_ROTATION");
        alice.Send("axis AxisX 0");
        alice.Send("axis AxisY 1");
        // Walking forward sends a 201, which is passed on as a 301.
        server.WaitFor(@"recv 201 .*""uid"":1,.*""z"":[1-9]");
        server.WaitFor(@"send 301 to 2 .*""uid"":1");
        bob.WaitFor("CMD_CHANGE_POSITION");
        // off the 20x20 floor, falling, then back at the spawn point
        server.WaitFor(@"recv 201 .*""uid"":1,.*""y"":-", 40);
        // Back at the spawn, x and y are 0 and z begins "0.", so the z value has a fractional
        // part.
        server.WaitFor(@"recv 201 .*""uid"":1,.*""x"":0,""y"":0,""z"":0\.");
        alice.Send("axis AxisY 0");
        alice.Send("button Jump");
        server.WaitFor(@"recv 33 .*""text"":""Jump"""); // sent as the jump starts
        server.WaitFor(@"send 133 to 2 .*""from_uid"":1,""text"":""Jump""");
        bob.WaitFor("CMD_RECEIVE_ANIME");
        // The pattern `[01]\.\d*[1-9]` needs y to start with 0 or 1 and have a nonzero digit after
        // the point, as in 0.5 or 1.25, so a y of exactly 0 does not match.
        server.WaitFor(@"recv 201 .*""uid"":1,.*""y"":[01]\.\d*[1-9]"); // in the air
        server.WaitFor(@"recv 33 .*""uid"":1,.*""text"":""Stand"""); // sent on landing
    }

    [Fact]
    public void AvatarsOwnFromZipAndOtherUsersChangeRespawnsNewModel()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        using var bob = new Client(server.Port);
        alice.LoginMember();
        // Alice's own model comes from the d1 zip and is logged as casualman1.
        server.WaitFor("http GET /avatar/d1/mac/casualman1.zip 200");
        alice.WaitFor("Avatarprefab: casualman1");
        bob.LoginMember(Bob, BobPw);
        alice.WaitFor("Avatarprefab: casualwoman1");
        bob.WaitFor("Avatarprefab: casualwoman1");
        bob.Send("send Main ChangePlayerAvatar d3");
        server.WaitFor(@"recv 34 .*""uid"":2,""wid"":11,""aid"":""d3""");
        // The change to d3 reaches the server as a 34 and is passed to uid 1 as a 134. Both
        // clients then load the new model.
        server.WaitFor(@"send 134 to 1 .*""from_uid"":2,""aid"":""d3""");
        alice.WaitFor("アバター変更！2 - d3");
        alice.WaitFor("Avatarprefab: businessman1");
        bob.WaitFor("Avatarprefab: businessman1");
        bob.Send("button Jump"); // gravity is back after the change: the player lands
        server.WaitFor(@"recv 33 .*""uid"":2,.*""text"":""Jump""");
        server.WaitFor(@"recv 33 .*""uid"":2,.*""text"":""Stand""");
    }

    [Fact]
    public void TeleportersMoveAtOnceAlongNavMeshAndWorldTeleporterLeadsToNextWorld()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        alice.EnterWorld();
        // face the WorldTeleporter at (-6, 0, 6) and walk into its trigger
        alice.Send("axis AxisX -1");
        // The teleporter at (-6, 0, 6) lies at -45 degrees from the z axis at the origin, which is
        // a yaw of 315. The pattern accepts any y from 314 to 318.
        server.WaitFor(@"recv 202 .*""y"":31[4-8]");
        alice.Send("axis AxisX 0");
        alice.Send("axis AxisY 1");
        // Walking into the trigger makes the client send an enter request for wid 12.
        server.WaitFor(@"recv 2 .*""wid"":12");
        alice.Send("axis AxisY 0");
        alice.WaitFor("UnloadWorld: World11");
        alice.WaitFor("WorldCloud が見つかりました");
        // world 12: a few steps, along the NavMesh to the Teleporter at (0, 0, 8) (at (0, 0, 4) in a group at
        // (0, 0, 4)), a unit a second, then back there at once
        alice.Send("axis AxisY 1");
        server.WaitFor(@"recv 201 .*""wid"":12,");
        alice.Send("axis AxisY 0");
        alice.Send("send Main OnClickSelectTeleporterNaviMeshButton 0");
        alice.WaitFor("StartPlayerNavMesh");
        // A listener position whose z starts between 4 and 7 on the way shows that the NavMesh
        // walk passes through points between the start and the teleporter.
        alice.WaitFor(@"Vivox 3D position 12 .* listener \(0\.00, 0\.00, [4-7]\."); // on the way
        alice.WaitFor("StopPlayerNavMesh");
        // Once the walk stops, a 201 places the player exactly at (0, 0, 8).
        server.WaitFor(@"recv 201 .*""wid"":12,""x"":0,""y"":0,""z"":8}");
        alice.Send("axis AxisY 1");
        // The negative lookahead matches a 201 whose coordinates are not exactly (0, 0, 8). The
        // player has moved away before the instant teleport brings them back.
        server.WaitFor(@"recv 201 .*""wid"":12,(?!""x"":0,""y"":0,""z"":8})");
        alice.Send("axis AxisY 0");
        alice.Send("send Main OnClickSelectTeleporterInstantlyButton 0");
        server.WaitFor(@"recv 201 .*""wid"":12,""x"":0,""y"":0,""z"":8}");
    }

    [Fact]
    public void VoiceInWorldUpdatesPositionMicDialogMutesAndSavesVolumeSet()
    {
        using var server = new Server();
        using var alice = new Client(server.Port);
        alice.LoginMember();
        alice.WaitFor(@"Vivox 3D position 11 ");
        alice.WaitTree("Header_is1_mic");
        // The settings file is found by searching the data folder for the file that contains
        // VivoxMicMute. Single fails if there is no such file or more than one.
        var settings = Directory.GetFiles(alice.DataPath, "*", SearchOption.AllDirectories)
            .Single(f => File.ReadAllText(f).Contains("VivoxMicMute"));
        foreach (var (dialog, muted) in new[] { ("Dialog_MicON", false), ("Dialog_MicOff", true) })
        {
            alice.Send("click Header_is1_mic");
            alice.WaitTree(dialog);
            alice.Send("click " + dialog);
            alice.WaitFor("Vivox input muted " + muted);
            // SpinUntil waits up to 5000 ms. muted.ToString().ToLower() gives "true" or "false",
            // the same spelling as the JSON value.
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(settings).Contains($"\"VivoxMicMute\":{muted.ToString().ToLower()}"), 5000));
        }
        alice.Send("send Main SetVoiceChatVolume 0.5");
        // A volume of 0.5 is logged as an output volume of -25.
        alice.WaitFor("Vivox output volume -25");
    }

    [Fact]
    public void ZipAndImageCacheServeSecondEntryWithoutDownload()
    {
        using var server = new Server();
        string data;
        using (var first = new Client(server.Port))
        {
            first.LoginMember();
            first.WaitFor("Avatarprefab: casualman1");
            server.WaitFor("http GET /world/11/mac/World11.zip 200");
            server.WaitFor("http GET /avatar/d1/mac/casualman1.zip 200");
            server.WaitFor("http GET /img/icon_1.png 200");
            data = first.DataPath;
        }
        // The first client has been disposed by now, so its data folder can be examined and handed
        // to a second client.
        Assert.NotEmpty(Directory.GetFiles(data, "World11", SearchOption.AllDirectories));
        // the defaults from StreamingAssets/zip are seeded under their own names
        Assert.True(File.Exists(Path.Combine(data, "filesexample", "zip", ".keep")));
        Assert.True(File.Exists(Path.Combine(data, "worldhubexample", "zip", ".keep")));
        // The second client reuses the first one's data folder, so the world zip, the avatar zip
        // and the icon are already cached.
        using var again = new Client(server.Port, data);
        again.LoginMember();
        again.WaitFor("zipdataCache/"); // the world
        again.WaitFor("zipdataCache/"); // the avatar
        again.WaitFor("Imagecache/");
        again.WaitFor("Avatarprefab: casualman1");
        // For two seconds, the server must log no GET for the world, avatar or image paths.
        Assert.False(server.Sees("http GET /(world|avatar|img)/", 2));
    }
}
