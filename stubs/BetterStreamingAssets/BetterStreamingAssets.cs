// Stand-in for the BetterStreamingAssets plugin: reads the files under Application.streamingAssetsPath for real.
using System;
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    static string root;

    public static string Root => root ?? Application.streamingAssetsPath;

    public static void Initialize() => root = Application.streamingAssetsPath;

    public static byte[] ReadAllBytes(string path)
    {
        if (root == null) throw new InvalidOperationException("BetterStreamingAssets.Initialize() has not been called.");
        var full = Path.Combine(root, path.TrimStart('/', '\\'));
        if (!File.Exists(full)) throw new FileNotFoundException("File not found in streaming assets: " + path, full);
        return File.ReadAllBytes(full);
    }
}
