// dotnet run --project example -- game [field] [platform] | fracture | light | serial
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Load(args.Length > 0 ? args[0] : "game", args.Length > 1 ? args[1..] : new string[0]);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Commands.Run(line, Console.Out)) return;
        Application.Quit();
    }
}
