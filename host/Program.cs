// The start: plays Unity's part for the game. Registers the scenes, loads scene 0 (or the scene
// named on the command line, after scene 0's boot object), then reads commands from standard input,
// one a line, running frames of 1/30 s. Debug.Log prints to standard output.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // The game's types are looked up by name (content, commands): load its assemblies first.
        System.Reflection.Assembly.Load("Game");
        System.Reflection.Assembly.Load("Plugins");
        Scenes.Register();
        if (args.Length > 0 && Array.IndexOf(Scenes.ChosenFirst, args[0]) >= 0)
        {
            Console.WriteLine(args[0] + " needs a level and a character chosen first: start from MainMenu or Map and play a level (or a run of the endless panel).");
            return 1;
        }
        Scenes.Start(args.Length > 0 ? args[0] : null);
        Commands commands = new Commands();
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            try { commands.Run(line); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
        }
        Engine.Broadcast("OnApplicationQuit", null);
        return 0;
    }
}
