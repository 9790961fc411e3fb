// Stand-in for the XNA Framework 3.1 music player (Microsoft.Xna.Framework.Media). Nothing is
// heard: MediaPlayer.Play prints "music: name", MediaPlayer.Stop prints "music: stop", and
// MediaPlayer.Queue.ActiveSong is the song playing.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public class Song
    {
        public Song(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class MediaQueue
    {
        public Song ActiveSong { get; internal set; }
    }

    public static class MediaPlayer
    {
        private static readonly MediaQueue queue = new MediaQueue();

        public static MediaQueue Queue { get { return queue; } }

        public static void Play(Song song)
        {
            queue.ActiveSong = song;
            Console.Out.WriteLine("music: " + song.Name);
        }

        public static void Stop()
        {
            queue.ActiveSong = null;
            Console.Out.WriteLine("music: stop");
        }
    }
}
