// The game's part: creates VFlyingMusic.Main as the game would, then sets the world from standard input, a word a line, and ticks it.
using System;
using System.Threading;
using GTA;
using GTA.Native;

Ped player = Game.LocalPlayer.Character;
VFlyingMusic.Main script = new VFlyingMusic.Main();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Splitting into at most two parts keeps everything after the first word, spaces included, as
    // the argument for console and wait.
    string[] words = line.Trim().Split(' ', 2);
    switch (words[0])
    {
        case "heli" or "car":
            // A new vehicle starts alive and on all wheels, so a takeoff line is needed to leave
            // the ground.
            player.CurrentVehicle = new Vehicle { Model = { isHelicopter = words[0] == "heli" } };
            break;
        case "exit":
            player.CurrentVehicle = null;
            break;
        case "die":
            player.isAlive = false;
            break;
        case "wreck":
            player.CurrentVehicle.isAlive = false;
            break;
        case "takeoff" or "land":
            player.CurrentVehicle.isOnAllWheels = words[0] == "land";
            break;
        case "pause" or "unpause":
            Function.Values["IS_PAUSE_MENU_ACTIVE"] = words[0] == "pause";
            break;
        case "console":
            script.RaiseConsoleCommand(words[1]);
            break;
        case "wait":
            int ms = int.Parse(words[1]);
            // Ticks once per full Interval, then sleeps the remainder: with Interval 1000, "wait
            // 2500" sleeps and ticks at 1000 and 2000, then sleeps 500 more.
            for (int time = script.Interval; time <= ms; time += script.Interval)
            {
                Thread.Sleep(script.Interval);
                script.RaiseTick();
            }
            Thread.Sleep(ms % script.Interval);
            break;
    }
}
