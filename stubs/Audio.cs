// Stand-in for the XNA Framework 3.1 sound (Microsoft.Xna.Framework.Audio). Nothing is heard:
// playing a cue prints "cue: name". A cue is prepared until it is played, plays until the next
// AudioEngine.Update(), then is stopped; Pause, Resume and Stop change its state as in XNA.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine : IDisposable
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

        public void Dispose() { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }

        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        private readonly AudioEngine engine;

        public SoundBank(AudioEngine audioEngine, string filename) { engine = audioEngine; }

        public Cue GetCue(string name) { return new Cue(name, engine); }

        public void PlayCue(string name) { GetCue(name).Play(); }

        public void Dispose() { }
    }

    public class Cue : IDisposable
    {
        private enum State { Prepared, Playing, Paused, Stopped }

        private readonly AudioEngine engine;
        private State state = State.Prepared;

        internal Cue(string name, AudioEngine engine)
        {
            Name = name;
            this.engine = engine;
        }

        public string Name { get; private set; }
        public bool IsPrepared { get { return state == State.Prepared; } }
        public bool IsPlaying { get { return state == State.Playing; } }
        public bool IsPaused { get { return state == State.Paused; } }
        public bool IsStopped { get { return state == State.Stopped; } }

        public void Play()
        {
            if (state != State.Prepared)
                throw new InvalidOperationException("Cue " + Name + " has already been played.");
            Console.Out.WriteLine("cue: " + Name);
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

        public void Dispose() { }
    }
}
