using System;
using System.Diagnostics;
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host as the README starts it: a save folder of its own, commands on standard input.</summary>
public static class HostRun
{
    public static string NewSave()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string save, params string[] commands) { return RunScene(save, null, commands); }

    public static string RunScene(string save, string scene, params string[] commands)
    {
        string output = Refusing(save, scene, commands);
        Assert.DoesNotContain("\n! ", "\n" + output);
        return output;
    }

    /// <summary>A run whose commands the host may refuse (a line "! ..."); a throw in the game still fails it.</summary>
    public static string Refusing(string save, string scene, params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"" + (scene != null ? " " + scene : ""))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory, UseShellExecute = false,
        };
        start.Environment["GAME_SAVE_DIR"] = save;
        using (Process p = Process.Start(start))
        {
            p.StandardInput.Write(string.Join("\n", commands) + "\n");
            p.StandardInput.Close();
            // Standard error is read alongside, so a host that fills it (a stack overflow's trace) cannot block.
            System.Threading.Tasks.Task<string> error = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd() + error.Result;
            p.WaitForExit();
            Assert.DoesNotContain("Exception:", output);
            return output;
        }
    }

    /// <summary>
    /// Runs the game inside the test process, where the test itself can make the billing stand-in
    /// answer paid. The engine's state lives as long as the process: one such run per test process.
    /// </summary>
    public static string RunPaid(string save, params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
            System.Reflection.Assembly.Load("Game");
            Scenes.Register();
            Scenes.Start(null);
            SoomlaStore.AnswerPaidForTest();
            Commands run = new Commands();
            foreach (string command in commands) run.Run(command);
        }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("Exception:", output.ToString());
        return output.ToString();
    }
}
