// Stand-in for the XNA Framework 3.1 sound (Microsoft.Xna.Framework.Audio). Nothing is heard:
// playing a cue prints "cue: name". A cue is prepared until it is played, plays until the next
// AudioEngine.Update(), then is stopped; Pause, Resume and Stop change its state as in XNA.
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
        /// Every cue that was playing has now finished.
        /// </summary>
        public void Update()
        {
            lock (playing)
            {
                foreach (Cue cue in playing)
                    cue.Finish();
                playing.Clear();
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

        private readonly string name;
        private readonly AudioEngine engine;
        private State state = State.Prepared;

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
            Start();
        }

        public void Pause()
        {
            if (state == State.Playing)
                state = State.Paused;
        }

        public void Resume()
        {
            if (state == State.Paused)
                Start();
        }

        public void Stop(AudioStopOptions options)
        {
            if (state != State.Prepared)
                state = State.Stopped;
        }

        internal void Finish()
        {
            if (state == State.Playing)
                state = State.Stopped;
        }

        private void Start()
        {
            state = State.Playing;
            lock (engine.playing)
                engine.playing.Add(this);
        }
    }
}
