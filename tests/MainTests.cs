/*
 * Each test drives Main through the stubs: it builds a Main, sets the player's vehicle and the
 * pause flag, raises ticks or console commands, and reads the music channel's state and volume
 * back through Bass. The channel handle comes from Main's private flyingMusic field via
 * reflection. The constructor clears the pause flag before every test, and Dispose writes back the
 * ini text read at construction, so a test that rewrites the ini leaves the next one unaffected.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GTA;
using GTA.Native;
using Un4seen.Bass;
using Xunit;

namespace VFlyingMusic.Tests
{
    public class MainTests : IDisposable
    {
        private static readonly string ini = Path.Combine(Game.InstallFolder, "scripts", "VFlyingMusic.ini");
        /// <summary>
        /// Read once per test instance. The ini must already exist, or construction throws.
        /// </summary>
        private readonly string shippedIni = File.ReadAllText(ini);
        private readonly Ped player = Game.LocalPlayer.Character;
        private Main main;

        public MainTests() => Function.Values["IS_PAUSE_MENU_ACTIVE"] = false;

        public void Dispose() => File.WriteAllText(ini, shippedIni);

        private void Fly()
        {
            main = new Main();
            player.CurrentVehicle = new Vehicle { isOnAllWheels = false, Model = { isHelicopter = true } };
            main.RaiseTick();
        }

        private int Track => (int)typeof(Main).GetField("flyingMusic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        private BASSActive State => Bass.BASS_ChannelIsActive(Track);

        private float Volume()
        {
            // Keeps -1 when no stream matches the handle, because the stub then leaves the value
            // unchanged.
            float volume = -1;
            Bass.BASS_ChannelGetAttribute(Track, BASSAttribute.BASS_ATTRIB_VOL, ref volume);
            return volume;
        }

        [Fact]
        public void LoadsTheVolumeAndFadesInWhileFlying()
        {
            File.WriteAllText(ini, "[Music]\nVolume=40\n");
            Fly();
            Assert.Equal(1000, main.Interval);
            Assert.Equal(BASSActive.BASS_ACTIVE_PLAYING, State);
            Assert.InRange(Volume(), 0f, 0.01f);
            // Sleeping just over 10 s is meant to outlast the fade-in, after which Volume=40 reads
            // back as 0.4.
            Thread.Sleep(10100);
            Assert.Equal(0.4f, Volume());
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, false)]
        public void LandingOrLeavingFadesOutAndStops(bool inVehicle, bool helicopter)
        {
            Fly();
            // Covers landing in a helicopter (a new vehicle is on all wheels), switching to a car,
            // and leaving the vehicle.
            player.CurrentVehicle = inVehicle ? new Vehicle { Model = { isHelicopter = helicopter } } : null;
            main.RaiseTick();
            Assert.Equal(BASSActive.BASS_ACTIVE_STOPPED, State);
            Assert.Equal(0f, Volume());
        }

        [Fact]
        public void PauseMenuPausesAndFlyingResumes()
        {
            Fly();
            Function.Values["IS_PAUSE_MENU_ACTIVE"] = true;
            main.RaiseTick();
            Assert.Equal(BASSActive.BASS_ACTIVE_PAUSED, State);
            Function.Values["IS_PAUSE_MENU_ACTIVE"] = false;
            main.RaiseTick();
            Assert.Equal(BASSActive.BASS_ACTIVE_PLAYING, State);
        }

        [Fact]
        public void ReloadVolumeCommandRereadsTheIniAndOtherCommandsAreIgnored()
        {
            main = new Main();
            File.WriteAllText(ini, "[Music]\nVolume=55\n");
            StringWriter output = new StringWriter();
            TextWriter standardOutput = Console.Out;
            // Captures console output so the reply can be compared. Expecting exactly one line
            // shows that "help" printed nothing.
            Console.SetOut(output);
            main.RaiseConsoleCommand("VFlyingMusic:ReloadVolume");
            main.RaiseConsoleCommand("help");
            Console.SetOut(standardOutput);
            Assert.Equal("VFlyingMusic volume reloaded. New volume: 55" + Environment.NewLine, output.ToString());
        }
    }
}
