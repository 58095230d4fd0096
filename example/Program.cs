using System;
using System.Linq;
using UnityEngine;

// The start: loads the game's scene, then reads one command per line and prints the screen.
var debug = args.Contains("--debug");
Scene.Load(debug);
Engine.Run(0.1f);
Console.WriteLine("commands: move X Z SECONDS | attack | dream | click TEXT | gui LABEL | wait SECONDS");
Console.Write(Engine.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "") continue;
    Console.WriteLine("> " + line.Trim());
    var problem = Scene.Do(line);
    if (problem != null)
    {
        Console.WriteLine(problem);
        continue;
    }
    Console.Write(Engine.Screen());
}
