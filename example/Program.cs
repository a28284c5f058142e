// The start: does Unity's part. It loads the first scene, Main, and runs the frame loop, with the
// console device on standard input. An optional argument names the app's data folder.
using System;
using UnityEngine;
using UnityEngine.StandIn;

if (args.Length > 0)
{
    Application.persistentDataPath = args[0];
}
ConnectCompletion.Apply();
Engine.Start("Main");
Engine.RunConsole(Console.In);
