// Small working replacement for Bass.Net: streams keep a play state and a volume; with no sound device, play, pause and stop print a line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Un4seen.Bass
{
    public enum BASSInit { BASS_DEVICE_DEFAULT }
    public enum BASSFlag { BASS_MUSIC_LOOP }
    public enum BASSAttribute { BASS_ATTRIB_VOL }
    public enum BASSActive { BASS_ACTIVE_STOPPED, BASS_ACTIVE_PLAYING, BASS_ACTIVE_PAUSED }

    public static class Bass
    {
        /// <summary>
        /// Ignores all arguments and always returns true, even on a repeated call, where real BASS
        /// fails.
        /// </summary>
        private class Stream
        {
            public BASSActive State;
            public float From = 1, To = 1;
            public long SlideStart;
            public int SlideTime;

            public float Volume()
            {
                double elapsed = Stopwatch.GetElapsedTime(SlideStart).TotalMilliseconds;
                return elapsed >= SlideTime ? To : From + (To - From) * (float)(elapsed / SlideTime);
            }
        }

        private static readonly Dictionary<int, Stream> streams = new();
        private static bool initialized;

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win) => initialized = true;

        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            // Only checks that the file exists and never decodes it. Handles count up from 1
            // instead of being opaque BASS values.
            if (!initialized || !File.Exists(file.Replace('\\', Path.DirectorySeparatorChar)))
                return 0;
            streams[streams.Count + 1] = new Stream();
            return streams.Count;
        }

        /// <summary>
        /// The restart flag is ignored, whereas real BASS plays from the start when it is true.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart) => SetState(handle, BASSActive.BASS_ACTIVE_PLAYING);
        public static bool BASS_ChannelPause(int handle) => BASS_ChannelIsActive(handle) == BASSActive.BASS_ACTIVE_PLAYING && SetState(handle, BASSActive.BASS_ACTIVE_PAUSED);
        public static bool BASS_ChannelStop(int handle) => SetState(handle, BASSActive.BASS_ACTIVE_STOPPED);
        public static BASSActive BASS_ChannelIsActive(int handle) => Find(handle)?.State ?? BASSActive.BASS_ACTIVE_STOPPED;
        /// <summary>
        /// The attribute argument is ignored here and in the slide, so every attribute acts as the
        /// volume.
        /// </summary>
        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value) => BASS_ChannelSlideAttribute(handle, attrib, value, 0);

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            Stream stream = Find(handle);
            value = stream?.Volume() ?? value;
            return stream != null;
        }

        public static bool BASS_ChannelSlideAttribute(int handle, BASSAttribute attrib, float value, int time)
        {
            Stream stream = Find(handle);
            if (stream != null)
                (stream.From, stream.To, stream.SlideStart, stream.SlideTime) = (stream.Volume(), value, Stopwatch.GetTimestamp(), time);
            return stream != null;
        }

        private static Stream Find(int handle) => streams.GetValueOrDefault(handle);

        private static bool SetState(int handle, BASSActive state)
        {
            Stream stream = Find(handle);
            if (stream == null)
                return false;
            stream.State = state;
            Console.WriteLine("BASS stream " + handle + ": " + state + ", volume " + stream.Volume().ToString("0.###"));
            return true;
        }
    }
}
