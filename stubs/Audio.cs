// Stand-in for the XNA Framework 3.1 sound (Microsoft.Xna.Framework.Audio). Nothing is heard:
// playing a cue prints "cue: name". A cue is prepared until it is played, then plays for five
// seconds of game time, 300 AudioEngine.Update() calls (one a frame; calls while it is paused do
// not count), then is stopped; Pause, Resume and Stop change its state as in XNA, and Stop ends it
// at once.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine
    {
        internal readonly List<Cue> playing = new List<Cue>();

        public AudioEngine(string settingsFile) { }

        /// <summary>
        /// One frame more of every cue that is playing; cues that have stopped are let go.
        /// </summary>
        public void Update()
        {
            lock (playing)
            {
                foreach (Cue cue in playing)
                    cue.Advance();
                playing.RemoveAll(cue => cue.IsStopped);
            }
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
    }

    public class SoundBank
    {
        private readonly AudioEngine engine;

        public SoundBank(AudioEngine audioEngine, string filename) { engine = audioEngine; }

        public Cue GetCue(string name) { return new Cue(name, engine); }

        public void PlayCue(string name) { GetCue(name).Play(); }
    }

    public class Cue
    {
        private enum State { Prepared, Playing, Paused, Stopped }

        /// <summary>
        /// Five seconds of game time, in AudioEngine.Update() calls.
        /// </summary>
        private const int Length = 300;

        private readonly string name;
        private readonly AudioEngine engine;
        private State state = State.Prepared;
        private int played;

        internal Cue(string name, AudioEngine engine)
        {
            this.name = name;
            this.engine = engine;
        }

        public bool IsPrepared { get { return state == State.Prepared; } }
        public bool IsPlaying { get { return state == State.Playing; } }
        public bool IsPaused { get { return state == State.Paused; } }
        public bool IsStopped { get { return state == State.Stopped; } }

        public void Play()
        {
            if (state != State.Prepared)
                throw new InvalidOperationException("Cue " + name + " has already been played.");
            Console.Out.WriteLine("cue: " + name);
            state = State.Playing;
            lock (engine.playing)
                engine.playing.Add(this);
        }

        public void Pause()
        {
            if (state == State.Playing)
                state = State.Paused;
        }

        public void Resume()
        {
            if (state == State.Paused)
                state = State.Playing;
        }

        public void Stop(AudioStopOptions options)
        {
            if (state != State.Prepared)
                state = State.Stopped;
        }

        internal void Advance()
        {
            if (state == State.Playing && ++played == Length)
                state = State.Stopped;
        }
    }
}
