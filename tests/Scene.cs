using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scenes share the engine stand-in's one player loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    /// <summary>A fresh copy of Assets as Application.dataPath, so that no export lands in the repository.</summary>
    public static string NewAssets()
    {
        var assets = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(assets, "Resources"));
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources")))
        {
            File.Copy(file, Path.Combine(assets, "Resources", Path.GetFileName(file)));
        }
        Application.dataPath = assets;
        return assets;
    }

    /// <summary>The Player's scene on a fresh copy of Assets, up to its first frame, as the Player starts it.</summary>
    public static Player Start(string scene)
    {
        NewAssets();
        var player = new Player(scene);
        PlayerLoop.Frame();
        return player;
    }

    /// <summary>Typed commands with a frame after each, as the Player runs them; returns what was printed.</summary>
    public static string Run(this Player player, params string[] lines)
    {
        var (output, error) = (Console.Out, Console.Error);
        var printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(printed);
        try
        {
            foreach (var line in lines)
            {
                player.Command(line);
                PlayerLoop.Frame();
            }
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return printed.ToString();
    }
}
