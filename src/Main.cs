/*
 * Plays a music stream while the player sits in an airborne helicopter, using BASS volume slides
 * to fade it in and out. The constructor starts BASS, reads the volume setting, opens the stream
 * at zero volume, then hooks a once-per-second tick and a console command. Each tick checks the
 * pause menu, the player, the vehicle and ground contact, then resumes, fades in, fades out or
 * pauses the one shared channel handle.
 */
using System;
using GTA;
using GTA.Native;
using Un4seen.Bass;

namespace VFlyingMusic
{
    public class Main : Script
    {
        private int flyingMusic;
        /// <summary>
        /// Blocks a second fade-out from starting; it is cleared in the Stop and Pause branches
        /// once the volume reaches zero.
        /// </summary>
        private bool isCurrentlyFadingOut = false;
        /// <summary>
        /// A percentage. FadeMusicIn divides it by 100 for the BASS 0–1 volume scale, so the
        /// default 15 becomes 0.15.
        /// </summary>
        private float Volume;
        private enum PlayMode
        {
            Play,
            Pause,
            Stop,
        }

        private void FadeMusicOut(int handle, PlayMode after, int speed = 1000) //Fade out music
        {
            if (!isCurrentlyFadingOut)
            {
                isCurrentlyFadingOut = true;
                float currentVolume = 0;
                // The slide runs in the background over speed milliseconds; the loop below polls
                // until the volume hits zero.
                Bass.BASS_ChannelSlideAttribute(handle, BASSAttribute.BASS_ATTRIB_VOL, 0, speed);
                // Stopping or pausing the channel ends this loop. Wait(5) yields to the game
                // between polls, so the calling tick is held for about the fade length.
                while (Bass.BASS_ChannelIsActive(handle) == BASSActive.BASS_ACTIVE_PLAYING)
                {
                    Bass.BASS_ChannelGetAttribute(handle, BASSAttribute.BASS_ATTRIB_VOL, ref currentVolume);
                    if (currentVolume <= 0)
                    {
                        switch (after)
                        {
                            case PlayMode.Stop:
                                Bass.BASS_ChannelStop(handle);
                                isCurrentlyFadingOut = false;
                                break;

                            case PlayMode.Pause:
                                Bass.BASS_ChannelPause(handle);
                                isCurrentlyFadingOut = false;
                                break;
                        }
                    }
                    Wait(5);
                }
            }
        }
        private void FadeMusicIn(int handle, int fadingSpeed) //Fade in music
        {
            // Passing false resumes from the current position. The volume is still zero from the
            // constructor or the last fade-out, so the slide ramps up from silence.
            Bass.BASS_ChannelPlay(handle, false);
            Bass.BASS_ChannelSlideAttribute(handle, BASSAttribute.BASS_ATTRIB_VOL, Volume / 100, fadingSpeed);
        }

        public Main()
        {
            try
            {
                Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);

                Volume = Settings.GetValueFloat("Music", "Volume", 15f);

                flyingMusic = Bass.BASS_StreamCreateFile(Game.InstallFolder + @"\scripts\VFlyingMusic\FlyingMusic.mp3", 0, 0, BASSFlag.BASS_MUSIC_LOOP);
                // Starting silent lets the first FadeMusicIn ramp up rather than start at full
                // volume.
                Bass.BASS_ChannelSetAttribute(flyingMusic, BASSAttribute.BASS_ATTRIB_VOL, 0);

                Interval = 1000;
                Tick += Main_Tick;
                ConsoleCommand += Main_ConsoleCommand;
            }
            catch(Exception ex)
            {
                Game.DisplayText("Error in VFlyingMusic constructor. Check the console for details.", 3500);
                Game.Console.Print("VFlyingMusic error in constructor. Details: " + ex.Message);
            }
        }

        private void Main_ConsoleCommand(object sender, ConsoleEventArgs e)
        {
            // ToLower makes the match case-insensitive. The new volume is only used by the next
            // fade-in, not by a slide already in progress.
            if (e.Command.ToLower() == "vflyingmusic:reloadvolume")
            {
                Volume = Settings.GetValueFloat("Music", "Volume", 15f);
                Game.Console.Print("VFlyingMusic volume reloaded. New volume: " + Volume.ToString());
            }
        }

        private void Main_Tick(object sender, EventArgs e)
        {
            // While the pause menu is open the music is only paused. Closing the menu reaches the
            // PAUSED case below, which resumes without a fade.
            if (!Function.Call<bool>("IS_PAUSE_MENU_ACTIVE"))
            {
                if (Game.LocalPlayer.Character.isInVehicle() && Game.LocalPlayer.Character.isAlive)
                {
                    if (Game.LocalPlayer.Character.CurrentVehicle.Model.isHelicopter && Game.LocalPlayer.Character.CurrentVehicle.isAlive)
                    {
                        // A landed helicopter fades the music out over 5 s; once it lifts off, the
                        // music is resumed or faded in.
                        if (Game.LocalPlayer.Character.CurrentVehicle.isOnAllWheels)
                        {
                            if (Bass.BASS_ChannelIsActive(flyingMusic) == BASSActive.BASS_ACTIVE_PLAYING)
                            {
                                FadeMusicOut(flyingMusic, PlayMode.Stop, 5000);
                            }
                        }
                        else
                        {
                            switch (Bass.BASS_ChannelIsActive(flyingMusic))
                            {
                                case BASSActive.BASS_ACTIVE_PAUSED:
                                    // Resumes at whatever volume the channel had when paused.
                                    Bass.BASS_ChannelPlay(flyingMusic, false);
                                    break;

                                case BASSActive.BASS_ACTIVE_STOPPED:
                                    // A stopped channel restarts with a 10-second fade-in.
                                    FadeMusicIn(flyingMusic, 10000);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (Bass.BASS_ChannelIsActive(flyingMusic) == BASSActive.BASS_ACTIVE_PLAYING)
                        {
                            FadeMusicOut(flyingMusic, PlayMode.Stop, 5000);
                        }
                    }
                }
                else
                {
                    if (Bass.BASS_ChannelIsActive(flyingMusic) == BASSActive.BASS_ACTIVE_PLAYING)
                    {
                        FadeMusicOut(flyingMusic, PlayMode.Stop, 5000);
                    }
                }
            }
            else
            {
                if (Bass.BASS_ChannelIsActive(flyingMusic) == BASSActive.BASS_ACTIVE_PLAYING)
                {
                    Bass.BASS_ChannelPause(flyingMusic);
                }
            }
        }
    }
}
