// Stand-in for the Unity player's entry: boots the first scene and reads commands from a script or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null, data = null, resUrl = null, configUrl = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--res-url": resUrl = args[++i]; break;
                case "--config-url": configUrl = args[++i]; break;
                default: script = args[i]; break;
            }
        }
        // Save data defaults to match3war in local application data, not Unity's company/product
        // folder.
        data ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3war");
        Host.Boot(data, resUrl, configUrl);
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (!Host.Execute(line, Console.Out)) break;
        }
        if (!Application.QuitRequested) Application.Quit();
        return 0;
    }
}
