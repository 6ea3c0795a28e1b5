// The start: what Unity does when the game is launched. Sets the device values, lists the build scenes, loads
// scene 0 (the boot scene, built by Boot) and steps frames until the game quits or the time limit passes.
// Usage: dotnet run --project host [seconds]   (the saves go to $GAME_DATA, or the user's local app data)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        Engine.Reset();
        Engine.SetDataPath(Environment.GetEnvironmentVariable("GAME_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RagdollGame"));
        Engine.SetScreen(1920, 1080);
        Engine.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        Boot.AddScenes(Path.Combine(AppContext.BaseDirectory, "Data"));
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene loaded: " + scene.name + " (build index " + scene.buildIndex + ")");
        Console.WriteLine("[host] saves in " + Application.persistentDataPath);
        SceneManager.LoadScene(0);
        Engine.Run(seconds);
        Console.WriteLine(Engine.QuitRequested ? "[host] the game quit" : "[host] stopped after " + seconds + " s in scene " + SceneManager.GetActiveScene().name);
    }
}
