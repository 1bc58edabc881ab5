#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Objectlibrary;
#endregion


namespace FenroRix
{
    /// <summary>
    /// Owns the XACT engine, its wave and sound banks, and every cue for the radio, menu, braking
    /// and car engines. Update must run each frame, or cues never advance and finished radio tracks
    /// are never replaced.
    /// </summary>
    public class SoundManager : GameComponent
    {
        AudioEngine engine;
        WaveBank soundEffects;
        WaveBank soundTrack;
        SoundBank soundBank;
        SoundBank effectBank;

        AudioCategory musicCategory;
        AudioCategory effectCategory;
        AudioCategory menuCategory;

        bool isMuted=false;

        // Instance corresponds to the sound you are currently playing
        public Cue Synergy;

        // Keeps track of the songs to play - Default is set to true
        public bool RepeatPlayList = true;

        // Looping variable that pauses and plays sound effect
        bool isPlayingRadio = false;

        // Player car sounds
        private Cue brakingSound;
        private Cue[] carSounds;
        private string[] carSoundNames;

        // Opponent car sounds
        private Cue[,] aiCarSounds;
        private short aiCarCounter;

        // audio emitters for 3D sounds:
        List<AudioEmitter> emitters;
        private AudioListener listener; // (there is only 1 listener in the world)

        private List<SoundEffect> motorEffects;
        private SoundEffect baseMotorSound;

        string SOUNDPATH = "Content\\";

        // Using 3D sounds:
        public bool has3DSounds;

        /// <summary>
        /// Constructor of Sound Manager
        /// </summary>
        /// <param name="game"></param>
        public SoundManager(Game game,ContentManager c): base(game) {
            //Loading audio engine, 2 wavebanks and 2 soundbanks
            engine = new AudioEngine(SOUNDPATH + "FenrelinSounds.xgs");
            soundEffects = new WaveBank(engine, SOUNDPATH + "Sound Effects.xwb");
            effectBank = new SoundBank(engine, SOUNDPATH + "Sound Effects.xsb");
            // The 0 and 16 arguments load this wave bank as a streaming bank, so the soundtrack is
            // read from disk while playing instead of being held in memory.
            soundTrack = new WaveBank(engine, SOUNDPATH + "Soundtrack.xwb",0,16);
            soundBank = new SoundBank(engine, SOUNDPATH + "Soundtrack.xsb");

            //setting listeners:
            has3DSounds = false;
            emitters = new List<AudioEmitter>();

            //loading various  motor noises:
            motorEffects = new List<SoundEffect>();

            // The radio is not playing at the beginning
            isPlayingRadio = false;
            
            #region Gaining categoryies
            // These category names must match those authored in the .xgs file. The menu category
            // is kept separate so menu sounds stay audible while effects are muted.
            musicCategory = engine.GetCategory("Music");
            effectCategory = engine.GetCategory("Default");
            menuCategory = engine.GetCategory("Menu");
            musicCategory.SetVolume(GeneralVariables.radioVolume);
            effectCategory.SetVolume(GeneralVariables.effectVolume);
            menuCategory.SetVolume(GeneralVariables.effectVolume);
            #endregion

            // Unmuted at the beginning of the game.
            isMuted = false;

            // Making sure that the XACT settings are applied
            engine.Update();

            // The cues:
            carSoundNames= new string[2];
            carSoundNames[0] = "PlayerCarMotor";
            carSoundNames[1] = "DrivingOnDirt";
            carSounds = new Cue[carSoundNames.Length];
            for(int i=0; i<carSoundNames.Length; i++){
                carSounds[i] = effectBank.GetCue(carSoundNames[i]);                
            }
            // One row per opponent, one column per entry of carSoundNames. The index passed to
            // playAICarSounds must be below GeneralVariables.aiCarCount.
            aiCarSounds = new Cue[GeneralVariables.aiCarCount,carSoundNames.Length];
            for(int i=0; i<GeneralVariables.aiCarCount; i++){
                for(int j=0; j<carSoundNames.Length; j++){
                    aiCarSounds[i,j] = effectBank.GetCue(carSoundNames[j]);
                }
            }
            aiCarCounter = 0;
        }

        public override void Initialize(){
            base.Initialize();
        }

        /// <summary>
        /// Must add content-loaded sound effects after constructor is finished, as game Content has not been officially loaded yet.
        /// </summary>
        /// <param name="c"></param>
        public void addSoundEffects(ContentManager c)
        {
            // The asset name must match the content project exactly. This has to be called after
            // content loading, not from the constructor.
            baseMotorSound = c.Load<SoundEffect>("Prrrrrrrrrrrrrrrrr");
        }


        /// <summary>
        /// This method resets the listener. 
        /// The listener listens to the sounds generated in our game.
        /// It is just like the camera. reAdjust it if we move the camera to the car.
        /// </summary>
        /// <param name="l"></param>
        public void addListener(AudioListener l)
        {
            // playAICarSounds uses this listener for 3D positioning, so set it before any opponent
            // sounds play.
            listener = l;
        }

        /// <summary>
        /// This method adds a new audio emitter, which corresponds to a 3D sound affected by all the factors:
        /// velocity, position, orientation.
        /// Do not remove until the sound is completed.
        /// </summary>
        /// <param name="e"></param>
        public void addEmitter(AudioEmitter e)
        {
            // Emitters are read by position: emitters[index] belongs to opponent car index, so add
            // them in car order.
            emitters.Add(e);           
        }

        /// <summary>
        /// This method changes the volume of the radio.
        /// </summary>
        /// <param name="newVolume"></param>
        public void changeRadioVolume(float newVolume)
        {
            // While muted, the new radio volume is not applied here. unMute restores the level
            // from GeneralVariables.radioVolume, not from this argument.
            if (!isMuted)
            {
                musicCategory.SetVolume(newVolume);
            }
        }

        /// <summary>
        /// This changes the volume of all the game sound effects.
        /// Note: this does not affect the motor sounds.
        /// </summary>
        /// <param name="newVolume"></param>
        public void changeEffectVolume(float newVolume)
        {
            // Menu volume changes even while muted, because mute silences only the effect and
            // music categories.
            menuCategory.SetVolume(newVolume);
            if (!isMuted)
            {
                effectCategory.SetVolume(newVolume);
            }
        }

        /// <summary>
        /// This method mutes the game sound effects and the radio.
        /// </summary>
        public void mute()
        {
            effectCategory.SetVolume(0f);
            musicCategory.SetVolume(0f);
            isMuted = true;
        }

        /// <summary>
        /// This method unmutes the game sound effects and the radio.
        /// </summary>
        public void unMute()
        {           
                // Volumes come back from GeneralVariables, so a change made through
                // changeEffectVolume while muted is lost unless GeneralVariables was also updated.
                effectCategory.SetVolume(GeneralVariables.effectVolume);
                musicCategory.SetVolume(GeneralVariables.radioVolume);
            isMuted = false;
        }

        public void toggleMute()
        {
            if (isMuted)
            {
                unMute();
            }
            else
            {
                mute();
            }
        }

        /// <summary>
        /// This method plays the radio.
        /// </summary>
        public void playRadio()
        {
            // Synergy is created only by Update (through nextTrack), so this needs at least one
            // Update to have run first.
            if (Synergy.IsPaused)
            {
                Synergy.Resume();
            }
            
            // Update reads this flag to start or resume the track, so playback can begin a frame
            // late.
            isPlayingRadio = true;
        }

        /// <summary>
        /// This method stops the radio.
        /// </summary>
        public void stopRadio()
        {
            if (Synergy != null && !Synergy.IsPaused)
            {
                Synergy.Pause();
            }
            isPlayingRadio = false;
        }

        /// <summary>
        /// This method pauses and resumes the current cue according to the instance.
        /// </summary>
        public void toggleRadio()
        {
            if (Synergy.IsPlaying)
            {
                Synergy.Pause();
                isPlayingRadio = false;
            }
            else
            {
                Synergy.Resume();
                isPlayingRadio = true;
            }
        }

        /// <summary>
        /// This method will stop the current song and skip to the next. If you set RepeatPlaylist to true it will loop
        /// the cues repeatedly
        /// </summary>
        public void nextTrack()
        {
            if (Synergy != null)
            {
                
                // An XACT cue cannot be replayed once stopped, so a fresh cue is fetched. It is
                // only prepared here; callers must call Play.
                Synergy.Stop(AudioStopOptions.Immediate);
            }
            Synergy = soundBank.GetCue("Synergy");
        }

        /// <summary>
        /// This method plays the player car sounds.
        /// </summary>
        /// <param name="speed">The car speed.</param>
        public void playPlayerCarSounds(float speed){

            for(int i=0; i<carSoundNames.Length; i++){
                // A cue that has finished cannot be restarted, so it is replaced by a new one. The
                // three state checks stop a cue from being swapped while it is still starting up
                // or fading out.
                if (!carSounds[i].IsPlaying && !carSounds[i].IsPreparing && !carSounds[i].IsStopping){
                    carSounds[i] = effectBank.GetCue(carSoundNames[i]);
                    carSounds[i].Play();
                }
            }

            // Only the motor cue gets the speed variable, which drives its pitch and volume. The
            // dirt cue plays unchanged.
            carSounds[0].SetVariable("CarSpeed",speed);
        }

        /// <summary>
        /// This method plays the opponent car sounds.
        /// </summary>
        /// <param name="speed">The opponent car speed.</param>
        public void playAICarSounds(int index, float speed){
            for(int i=0; i<carSoundNames.Length; i++){
                if (!aiCarSounds[index,i].IsPlaying && !aiCarSounds[index,i].IsPreparing && !aiCarSounds[index,i].IsStopping){
                    aiCarSounds[index,i] = effectBank.GetCue(carSoundNames[i]);
                    aiCarSounds[index,i].Apply3D(listener, emitters[index]);
                    aiCarSounds[index,i].Play();
                }
                // The speed and the 3D position follow the opponent every frame.
                aiCarSounds[index,i].Apply3D(listener, emitters[index]);
                aiCarSounds[index,i].SetVariable("CarSpeed",speed);
            }
        }

        public void menuSound()
        {
            effectBank.PlayCue("MenuPlink");
            return;
        }

        public void playEffect(String cueName)
        {
            effectBank.PlayCue(cueName);
        }

        public void startBraking(){
            // A new braking cue starts only when none exists or the previous one has fully
            // finished, which stops repeated calls from layering the sound.
            if(brakingSound==null || (!brakingSound.IsPlaying && !brakingSound.IsPreparing && !brakingSound.IsStopping)){
                brakingSound = effectBank.GetCue("BrakeOnDirt");
                brakingSound.Play();
            }
        }

        public void stopBraking(){
            if(brakingSound!=null && brakingSound.IsPlaying){
                // AsAuthored lets the cue fade out or release as designed in XACT, instead of
                // cutting off.
                brakingSound.Stop(AudioStopOptions.AsAuthored);
            }
        }

        /// <summary>
        /// This calls the element of 3d sounds of XACT,
        /// like the doppler effect ---> It could be used to decrease the sound according to distance
        /// Call this in the Update.
        /// </summary>
        public void play3DSounds() {
            foreach(AudioEmitter e in emitters){
                e.DopplerScale = 0.1f; // Notice this is Setting the Doppler effect
            }
        }

        /// <summary>
        /// This updates/controls the engine of the sound manager.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The engine must update every frame for cue states, category volumes and 3D settings
            // to take effect.
            engine.Update(); // Updating the XACT settings at all times

            // Plays radio right away
            if (Synergy == null) { nextTrack(); }

            // Goes to the next track when the previous track ends if Repeat equals true.  
            if (isPlayingRadio == true && Synergy.IsPlaying == false && !Synergy.IsPreparing && !Synergy.IsStopping)
            {
                // A track that was paused by stopRadio is resumed rather than skipped when the
                // radio is switched back on.
                if (Synergy.IsPaused)
                {
                    Synergy.Resume();
                }
                else
                {
                    nextTrack();
                    Synergy.Play();              
                }                
            }
            if (has3DSounds)
            {
                play3DSounds();
            }
            base.Update(gameTime);
        }
    }
}
