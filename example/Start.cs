// The start: does the engine's part for the launcher's scene. It builds the scene's objects, applies the
// inspector values given as Field=value, sends Awake and Start, passes each other word as a button click, and prints
// the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class LauncherScene
{
    public static void Main(string[] args)
    {
        GameObject launcherObject = new GameObject();
        GameObject playerObject = new GameObject();
        RMLauncher launcher = launcherObject.AddComponent<RMLauncher>();
        Player player = playerObject.AddComponent<Player>();
        launcher.Target = playerObject;
        player.Target = launcherObject;
        launcher.Launcher_Version = new Text();
        launcher.Kb = new Text();
        launcher.Patcher = new Slider();
        launcher.Button_Games = new GameObject();
        launcher.Button_Games.SetActive(false);
        launcher.New_Versione_Mex = new GameObject();
        launcher.New_Versione_Mex.SetActive(false);
        launcher.Launcher_Path = Path.GetFullPath("C:/Users/Public");

        List<string> clicks = new List<string>();
        foreach (string arg in args)
        {
            string[] pair = arg.Split(new[] { '=' }, 2);
            FieldInfo field = pair.Length == 2 ? typeof(RMLauncher).GetField(pair[0]) ?? typeof(Player).GetField(pair[0]) : null;
            if (field == null)
            {
                clicks.Add(arg);
                continue;
            }
            field.SetValue(field.DeclaringType == typeof(Player) ? (object)player : launcher, Convert.ChangeType(pair[1], field.FieldType));
        }

        // The engine calls every Awake before any Start.
        launcherObject.SendMessage("Awake");
        playerObject.SendMessage("Start");
        foreach (string click in clicks)
        {
            launcherObject.SendMessage(click);
        }

        Console.WriteLine("Version: " + launcher.Launcher_Version.text);
        Console.WriteLine("Status: " + launcher.Kb.text);
        Console.WriteLine("Games button shown: " + launcher.Button_Games.activeSelf);
        Console.WriteLine("New version message shown: " + launcher.New_Versione_Mex.activeSelf);
    }
}
