using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the engine's part: registers the scenes, runs frames and gives a player's input. The first
/// run plays level 1 to its finish screen on a fresh save; the second starts again from that save.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string save = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example-save");
        if (Directory.Exists(save)) Directory.Delete(save, true);
        try
        {
            PlayThrough.FirstRun(save);
            Console.WriteLine("== The finish screen shows. Starting again from the save.");
            PlayThrough.SecondRun(save);
            Console.WriteLine("== Level 1 shows completed; the power puzzle and the fuse came back solved and used.");
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("FAILED: " + e.Message);
            return 1;
        }
    }
}
