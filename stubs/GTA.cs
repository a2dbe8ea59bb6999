// Plain stand-in for the game and its .NET script hook: the host (example/, tests/) sets the world and raises ticks and commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace GTA
{
    public class Script
    {
        public int Interval { get; protected set; }
        public event EventHandler Tick;
        public event EventHandler<ConsoleEventArgs> ConsoleCommand;
        protected SettingsFile Settings => new SettingsFile { Path = Path.Combine(Game.InstallFolder, "scripts", GetType().Assembly.GetName().Name + ".ini") };
        /// <summary>
        /// Blocks the calling thread, whereas the script hook's Wait yields so the game keeps
        /// running.
        /// </summary>
        protected void Wait(int ms) => Thread.Sleep(ms);
        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        public void RaiseConsoleCommand(string command) => ConsoleCommand?.Invoke(this, new() { Command = command });
    }

    public class ConsoleEventArgs : EventArgs { public string Command; }

    public class SettingsFile
    {
        public string Path;

        public float GetValueFloat(string section, string key, float defaultValue)
        {
            Match match = Regex.Match(File.Exists(Path) ? File.ReadAllText(Path) : "", @"^\[" + section + @"\][^\[]*?^" + key + @"\s*=\s*(\S+)", RegexOptions.Multiline);
            return match.Success && float.TryParse(match.Groups[1].Value, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }
    }

    public static class Game
    {
        public static string InstallFolder => AppContext.BaseDirectory;
        public static readonly Player LocalPlayer = new();
        public static readonly GameConsole Console = new();
        public static void DisplayText(string text, int duration) => System.Console.WriteLine(text);
    }

    public class GameConsole { public void Print(string text) => System.Console.WriteLine(text); }
    public class Player { public readonly Ped Character = new(); }
    public class Model { public bool isHelicopter; }

    public class Ped
    {
        public bool isAlive = true;
        public Vehicle CurrentVehicle;
        public bool isInVehicle() => CurrentVehicle != null;
    }

    public class Vehicle
    {
        public readonly Model Model = new();
        public bool isAlive = true, isOnAllWheels = true;
    }
}

namespace GTA.Native
{
    public static class Function
    {
        public static readonly Dictionary<string, object> Values = new() { ["IS_PAUSE_MENU_ACTIVE"] = false };
        /// <summary>
        /// Returns whatever the host stored under the name instead of calling a game native. A name
        /// missing from Values throws.
        /// </summary>
        public static T Call<T>(string name) => (T)Values[name];
    }
}
