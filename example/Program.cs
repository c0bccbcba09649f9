// The game's start, run from the game folder: loads the plugins under GameData, starts a flight with
// a kerbal on EVA and plays the player's commands from standard input, one a line.
using System;

var scene = new FlightScene(FlightScene.LoadPlugins(), args.Length > 0 ? args[0] : "Kerbal");
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        var state = scene.Command(line);
        if (state != null) Console.WriteLine(state);
    }
    catch (Exception)
    {
        Console.WriteLine("Can't read: " + line);
    }
}
