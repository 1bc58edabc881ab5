// A stand-in for the XNA Framework 3.1's audio (see README.md). Nothing is heard: the engine,
// banks, cues and categories keep their state, and the speaker is standard output, where
// "cue NAME" tells that a cue starts playing and "volume CATEGORY VALUE" that a category's
// volume changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class SoundEffect
    {
    }

    public class AudioListener
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
        public float DopplerScale { get; set; }
    }

    public class AudioCategory
    {
        public string Name { get; private set; }
        public float Volume { get; private set; }

        internal AudioCategory(string name)
        {
            Name = name;
            Volume = 1;
        }

        public void SetVolume(float volume)
        {
            if (volume != Volume)
                Console.WriteLine("volume " + Name + " " + volume.ToString(CultureInfo.InvariantCulture));
            Volume = volume;
        }
    }

    public class AudioEngine
    {
        Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();

        public AudioEngine(string settingsFile) { open(settingsFile); }

        public AudioCategory GetCategory(string name)
        {
            if (!categories.ContainsKey(name))
                categories[name] = new AudioCategory(name);
            return categories[name];
        }

        public void Update() { }

        // The files hold no sound here, but they must be there, as for XNA.
        internal static void open(string path)
        {
            if (!File.Exists(path.Replace('\\', '/')))
                throw new FileNotFoundException("No such sound file: " + path);
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioEngine.open(nonStreamingWaveBankFilename); }
        public WaveBank(AudioEngine audioEngine, string streamingWaveBankFilename, int offset, short packetsize) { AudioEngine.open(streamingWaveBankFilename); }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioEngine.open(filename); }

        /// <summary>
        /// A prepared cue: neither preparing nor playing.
        /// </summary>
        public Cue GetCue(string name) { return new Cue(name); }

        public void PlayCue(string name) { GetCue(name).Play(); }
    }

    /// <summary>
    /// Plays from Play until it is paused or stopped.
    /// </summary>
    public class Cue
    {
        Dictionary<string, float> variables = new Dictionary<string, float>();

        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsPreparing { get { return false; } }
        public bool IsStopping { get { return false; } }

        internal Cue(string name) { Name = name; }

        public void Play() { start(); }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                IsPaused = true;
            }
        }

        public void Resume()
        {
            if (IsPaused)
                start();
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = IsPaused = false;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }

        public void SetVariable(string name, float value) { variables[name] = value; }

        void start()
        {
            IsPlaying = true;
            IsPaused = false;
            Console.WriteLine("cue " + Name);
        }
    }
}
