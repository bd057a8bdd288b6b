/*
 * Wraps an XACT audio engine in static state shared by the whole game. Load creates the engine, a
 * music and an effects bank pair, and the two volume categories, then starts four effect cues at
 * once. Those cues are then made louder or quieter through engine global variables rather than
 * started and stopped. UpdateGameplaySoundEffects is called each update to ramp those variables up
 * or down from gameplay flags. Music runs through PlayMusic and StopMusic, which remember the
 * current song name, and through SetVolume and ChangeVolume on the music category. Load must run
 * before any other method, since all of them use the engine or the categories it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit
{
    public class Audio
    {
        /// <summary>
        /// Scales every effect ramp and sets the static effects category at load; while it is 0,
        /// every ramp step and cap is 0, so the ramped effects stay silent.
        /// </summary>
        public static float sfxVolume = 0;
        /// <summary>
        /// Base music level, applied by Load and by PlayMusic, and the factor on each ChangeVolume
        /// step.
        /// </summary>
        public static float musicVolume = 1;

        /// <summary>
        /// Current ramped volume of each effect, kept between 0 and 2 * sfxVolume and sent to the
        /// engine by SetDynamicSounds.
        /// </summary>
        public static float enemyAbsorbVol = 0;
        public static float playerAbsorbVol = 0;
        public static float shieldActiveVol = 0;
        public static float magicAbsorbVol = 0;
        /// <summary>
        /// Last clamped level applied to the music category; ChangeVolume adds to it.
        /// </summary>
        public static float musicCueVol = 0;
        

        /// <summary>
        /// Created by Load; the sound banks hand out cues by name.
        /// </summary>
        public static AudioEngine audioEngine;
        private static WaveBank musicWaveBank;
        public static SoundBank musicSoundBank;
        private static WaveBank sfxWaveBank;
        public static SoundBank sfxSoundBank;

        /// <summary>
        /// The four effect cues are played once in Load and not stopped in this class; their
        /// loudness comes from the global variables.
        /// </summary>
        public static Cue enemyAbsorb;
        public static Cue playerAbsorb;
        public static Cue shieldActive;
        public static Cue magicAbsorb;
        public static Cue musicCue;

        //categories
        public static AudioCategory levelMusicCategory;
        public static AudioCategory staticSFXCategory;

        /// <summary>
        /// Name of the song PlayMusic last started; empty means no song is playing.
        /// </summary>
        private static string currentSongName = "";

        // --------------------------------------------------------------
        public static void Load()
        {
            // The engine settings file must load first, because each bank is constructed against
            // the engine.
            audioEngine = new AudioEngine("Content/Audio/SSAudioLibrary.xgs");
            sfxWaveBank = new WaveBank(audioEngine, "Content/Audio/SFX.xwb");
            sfxSoundBank = new SoundBank(audioEngine, "Content/Audio/SFX.xsb");
            musicWaveBank = new WaveBank(audioEngine, "Content/Audio/Music.xwb");
            musicSoundBank = new SoundBank(audioEngine, "Content/Audio/Music.xsb");

            // These names must match the categories authored in the engine settings file.
            levelMusicCategory = audioEngine.GetCategory("Music");
            staticSFXCategory = audioEngine.GetCategory("StaticSFX");

            // Goes through SetVolume, so musicVolume is clamped to 0..1 and stored in musicCueVol.
            SetVolume(musicVolume);
            staticSFXCategory.SetVolume(sfxVolume);

            // Zeroes the volume variables before the cues start, so they begin inaudible.
            SilenceDynamicSounds();

            // Each effect cue starts playing now; from here on only UpdateGameplaySoundEffects
            // decides how loud it is.
            enemyAbsorb = sfxSoundBank.GetCue("Lev_Dyn_Siphon_Bad");
            enemyAbsorb.Play();
            magicAbsorb = sfxSoundBank.GetCue("Lev_Dyn_Siphon_Neutral");
            magicAbsorb.Play();
            playerAbsorb = sfxSoundBank.GetCue("Lev_Dyn_Siphon_Good");
            playerAbsorb.Play();
            shieldActive = sfxSoundBank.GetCue("Lev_Dyn_Shield_Active");
            shieldActive.Play();
        }


        public static void PlayMusic(string cueName)
        {
            // Asking for the song already playing returns at once, so callers can request it every
            // frame without restarting it.
            if (currentSongName.Equals(cueName))
                return;
            else
                currentSongName = cueName;

            musicCue = musicSoundBank.GetCue(cueName);
            musicCue.Play();
            // Reapplies musicVolume, which discards any change made through ChangeVolume.
            SetVolume(musicVolume);
        }

        public static void StopMusic()
        {
            // Needs a cue set by an earlier PlayMusic; clearing the name lets the same song be
            // started again.
            musicCue.Stop(AudioStopOptions.AsAuthored);
            currentSongName = "";
        }

        public static void SilenceDynamicSounds()
        {
            magicAbsorbVol = 0;
            enemyAbsorbVol = 0;
            playerAbsorbVol = 0;
            shieldActiveVol = 0;
            SetDynamicSounds();
        }

        public static void SetDynamicSounds()
        {
            audioEngine.SetGlobalVariable("lev_dyn_siphon_neutral_vol", magicAbsorbVol);
            audioEngine.SetGlobalVariable("lev_dyn_siphon_bad_vol", enemyAbsorbVol);
            audioEngine.SetGlobalVariable("lev_dyn_siphon_good_vol", playerAbsorbVol);
            audioEngine.SetGlobalVariable("lev_dyn_shield_active_vol", shieldActiveVol);
            // The shield ramp drives two variables, the effect one and one named for the music.
            audioEngine.SetGlobalVariable("lev_dyn_shield_active_music", shieldActiveVol);
        }

        public static void ChangeVolume(float change)
        {
            // Example: musicVolume 1, musicCueVol 0.5, change -0.1 gives 0.4; SetVolume then
            // clamps the result to 0..1.
            musicCueVol += change * musicVolume;
            SetVolume(musicCueVol);
        }

        public static void SetVolume(float newVolume)
        {
            musicCueVol = MathHelper.Clamp(newVolume, 0f, 1f);
            levelMusicCategory.SetVolume(musicCueVol);
        }

        /// <summary>
        /// Each flag moves its volume up by 0.2 * sfxVolume per call, to a cap of 2 * sfxVolume, or
        /// down by the same step to 0. With sfxVolume 0.5 the step is 0.1 and the cap is 1.0, so
        /// ten calls reach full volume. Only values below the cap are raised, so if sfxVolume drops
        /// while a sound is held, that volume stays above the new cap until the flag clears.
        /// </summary>
        public static void UpdateGameplaySoundEffects(bool playerSucking, bool enemySucking, bool magicSucking)
        {
            if (playerSucking)
            {
                if (playerAbsorbVol < 2 * sfxVolume)
                {
                    playerAbsorbVol += .2f * sfxVolume;
                    // Snaps any overshoot from the last step back to the cap.
                    if (playerAbsorbVol > 2 * sfxVolume)
                    {
                        playerAbsorbVol = 2 * sfxVolume;
                    }
                }
            }
            else if (playerAbsorbVol > 0)
            {
                playerAbsorbVol -= .2f * sfxVolume;
                if (playerAbsorbVol < 0)
                {
                    playerAbsorbVol = 0;
                }
            }

            if (enemySucking)
            {
                if (enemyAbsorbVol < 2 * sfxVolume)
                {

                    enemyAbsorbVol += .2f * sfxVolume;
                    if (enemyAbsorbVol > 2 * sfxVolume)
                    {
                        enemyAbsorbVol = 2 * sfxVolume;
                    }
                }
            }
            else if (enemyAbsorbVol > 0)
            {
                enemyAbsorbVol -= .2f * sfxVolume;

                if (enemyAbsorbVol < 0)
                {
                    enemyAbsorbVol = 0;
                }
            }

            if (magicSucking)
            {
                if (magicAbsorbVol < 2 * sfxVolume)
                {
                    magicAbsorbVol += .2f * sfxVolume;
                    if (magicAbsorbVol > 2 * sfxVolume)
                    {
                        magicAbsorbVol = 2 * sfxVolume;
                    }
                }
            }
            else if (magicAbsorbVol > 0)
            {
                magicAbsorbVol -= .2f * sfxVolume;
                if (magicAbsorbVol < 0)
                {
                    magicAbsorbVol = 0;
                }
            }

            // The shield state is read from the gameplay screen's player, so the player must exist
            // when this runs.
            if (Screens.GameplayScreen.player.shielded)
            {
                if (shieldActiveVol < 2 * sfxVolume)
                {
                    shieldActiveVol += .2f * sfxVolume;
                    if (shieldActiveVol > 2 * sfxVolume)
                    {
                        shieldActiveVol = 2 * sfxVolume;
                    }
                }
            }
            else if (shieldActiveVol > 0)
            {
                shieldActiveVol -= .2f * sfxVolume;
                if (shieldActiveVol < 0)
                {
                    shieldActiveVol = 0;
                }
            }

            // Sends all four ramped values to the engine in one pass.
            SetDynamicSounds();
        }
    }
}
