/*
 * Plays the game's sounds through one XACT audio engine, wave bank and sound bank held in static
 * fields. Initialize loads them and sets the three category volumes; if it fails they stay null
 * and the play calls return without playing, so the game runs silent. PlaySound maps a sound to a
 * cue name and an optional voice cue, rolls the shared random generator to decide on the voice,
 * and lets each sound through once until ResetSoundsPlayedThisFrame, which the game loop calls
 * every tick. Update must run each frame, and Shutdown releases the audio objects.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CymeVan
{
    public static class SoundPlayer
    {
        /// <summary>
        /// NumSounds is a count marker, not a sound: it sizes SoundsPlayedThisFrame, so any new
        /// entry has to go before it.
        /// </summary>
        public enum WelmeLiaSound
        {
	        ExtraBomb,
	        ExtraGas,
	        EatBeans,
            BeansFarts,
            Explosion,
            BoxDeath,
            Elevator,
            BombDrop,
            Death,
            Win,
            GameStart,
            Ghost,
            TenSecondWarning,
	        Music,
	        NumSounds
        }

        static AudioEngine engine;
        static WaveBank wavebank;
        static SoundBank soundbank;
        public static AudioCategory Category_Music, Category_SoundEffects, Category_Voice;
        public static float m_Volume_Music = 1;
        public static float m_Volume_SoundEffects = 1;
        /// <summary>
        /// Voice defaults above 1, louder than music and effects; Initialize and
        /// UpdateEngineVolumes push these values to the categories.
        /// </summary>
        public static float m_Volume_Voice = 1.6f;

        public static bool m_Initialized = false;

        /// <summary>
        /// One flag per sound, indexed by the enum value.
        /// </summary>
        static bool[] SoundsPlayedThisFrame = new bool[(int)WelmeLiaSound.NumSounds];

        public static void ResetSoundsPlayedThisFrame()
        {
            for (int i = 0; i < (int)WelmeLiaSound.NumSounds; ++i)
            {
                SoundsPlayedThisFrame[i] = false;
            }
        }

        public static Cue PlaySound(WelmeLiaSound sound)
        {
            if (engine == null)
            {
                return null;
            }

            // For example, three bombs exploding in one tick each call PlaySound(Explosion), and
            // only the first gets through until the flags are reset.
            if (SoundsPlayedThisFrame[(int)sound])
            {
                // filter sounds played more than once from a detonation, ect.
                return null;
            }

            // Set before the voice roll, so the sound stays blocked for the rest of the frame even
            // when nothing ends up playing.
            SoundsPlayedThisFrame[(int)sound] = true;

#region cues ...
            string SoundName = "";
            string VoiceName = "";
            // Chance from 0 to 1 that the voice cue plays. NextDouble gives a value from 0 up to
            // but not including 1, so sounds left at 0 never get a voice and 1 always does;
            // Explosion's 0.005 gives about one voice per 200 explosions.
            double ChanceOfVoice = 0;
            bool PlayTheSound = true;

            switch (sound)
            {
                case WelmeLiaSound.ExtraBomb:
                    SoundName = "ExtraBomb";
                    VoiceName = "ExtraBomb_Voice";
                    ChanceOfVoice = 0.2;
                    break;
                case WelmeLiaSound.ExtraGas:
                    SoundName = "ExtraGas";
                    VoiceName = "ExtraGas_Voice";
                    ChanceOfVoice = 0.2;
                    break;
                case WelmeLiaSound.EatBeans:
                    SoundName = "EatBeans";
                    VoiceName = "EatBeans_Voice";
                    ChanceOfVoice = 0.2;
                    break;
                case WelmeLiaSound.Explosion:
                    SoundName = "Explosion";
                    VoiceName = "Explosion_Voice";
                    ChanceOfVoice = 0.005;
                    break;
                case WelmeLiaSound.Death:
                    SoundName = "Death";
                    VoiceName = "Death_Voice";
                    ChanceOfVoice = 0.01;
                    break;
                case WelmeLiaSound.Win:
                    VoiceName = "Win_Voice";
                    PlayTheSound = false;
                    ChanceOfVoice = 1;
                    break;
                case WelmeLiaSound.BeansFarts:
                    SoundName = "BeansFarts";
                    VoiceName = "BeansFarts_Voice";
                    ChanceOfVoice = 0.2;
                    break;
                case WelmeLiaSound.BoxDeath:
                    SoundName = "BoxDeath";
                    break;
                case WelmeLiaSound.Elevator:
                    SoundName = "Elevator";
                    break;
                case WelmeLiaSound.BombDrop:
                    SoundName = "BombDrop";
                    break;
                case WelmeLiaSound.GameStart:
                    VoiceName = "GameStart_Voice";
                    PlayTheSound = false;
                    ChanceOfVoice = 1;
                    break;
                case WelmeLiaSound.Ghost:
                    VoiceName = "Ghost_Voice";
                    PlayTheSound = false;
                    ChanceOfVoice = 0.0001;
                    break;
                case WelmeLiaSound.TenSecondWarning:
                    SoundName = "10SecondWarning";
                    break;

                case WelmeLiaSound.Music:
                    SoundName = "Music";
                    break;
                // DO NOT ADD MORE!!
            }

            bool PlayTheVoice = false;
            // The shared generator advances on every call that reaches here, whether or not the
            // sound has a voice, which shifts later random results elsewhere in the game.
            if (global.m_ActiveGameInfo != null &&
                global.m_ActiveGameInfo.m_Rand != null &&
                global.m_ActiveGameInfo.m_Rand.NextDouble() < ChanceOfVoice)
            {
                // Let's play voice
                PlayTheVoice = true;
            }

            // Stupid hack to get around knowing which sound it is.
            if (global.m_ActiveGameInfo != null &&
                global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // Minefield turns voices off for every sound, so Win and GameStart, which have no
                // plain sound, stay silent there, and Death plays only its plain cue.
                PlayTheVoice = false;
            }

            // Win returns the voice Cue so the caller can keep it; if Play gets no cue it falls
            // through to the general path below.
            if (sound == WelmeLiaSound.Win)
            {
                // Voices play instead
                if (PlayTheVoice)
                {
                    Cue sCueWin = SoundPlayer.Play(VoiceName);
                    if (sCueWin != null)
                    {
                        return sCueWin;
                    }
                }
            }

            // Overhead
            if (sound == WelmeLiaSound.Death)
            {
                // Death plays either the voice or the plain sound, never both, and returns
                // whichever Cue it got.
                if (PlayTheVoice)
                {
                    Cue sCueVoice = SoundPlayer.Play(VoiceName);
                    if (sCueVoice != null)
                    {
                        return sCueVoice;
                    }
                }

                return SoundPlayer.Play(SoundName);
            }

            // The general path fires cues through PlayCue without keeping them, so these sounds
            // return null and the caller has nothing to stop.
            Cue ReturnThisCue = null;
            // play voice over
            {
                if (PlayTheSound)
                {
                    // Overlap
                    SoundPlayer.PlayCue(SoundName);
                }

                // Doesnt matter if they are both playing
                if (PlayTheVoice)
                {
                    SoundPlayer.PlayCue(VoiceName);
                }
            }

            return ReturnThisCue;
#endregion
        }

        /// <summary>
        /// Plays the named cue without returning it, and does nothing when no sound bank is loaded.
        /// </summary>
        public static void PlayCue(String name)
        {
            if (soundbank != null)
            {
                soundbank.PlayCue(name);
            }
        }

        /// <summary>
        /// Function that simply plays the sound
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Cue Play(String name)
        {
            Cue cue;

            // Any exception from GetCue, including the one raised when no sound bank is loaded,
            // returns null instead of reaching the caller.
            try
            {
                cue = soundbank.GetCue(name);
            }
            catch
            {
                return null;
            }

            cue.Play();

            return cue;
        }

        /// <summary>
        /// Function that stops the given cue immediately
        /// </summary>
        /// <param name="cue"></param>
        public static void Stop(Cue cue)
        {
            // The cue must not be null; Immediate cuts it off without a fade.
            cue.Stop(AudioStopOptions.Immediate);
        }

        public static void Initialize()
        {
            try
            {
                //Create a new SoundBank
                engine = new AudioEngine("CymeVan4.xgs");
                // Both banks are created on the engine, so the engine has to exist first.
                wavebank = new WaveBank(engine, "WaveBank.xwb");
                soundbank = new SoundBank(engine, "SoundBank.xsb");

                //Get handles on categories
                Category_Music = engine.GetCategory("Music");
                Category_SoundEffects = engine.GetCategory("SoundEffects");
                Category_Voice = engine.GetCategory("Voice");

                // Volumes set in the static fields before this call take effect here.
                Category_Music.SetVolume(m_Volume_Music);
                Category_SoundEffects.SetVolume(m_Volume_SoundEffects);
                Category_Voice.SetVolume(m_Volume_Voice);

                m_Initialized = true;
            }
            catch
            {
                // On any failure the audio objects made so far are released and all three are
                // cleared, so the game keeps running without sound instead of crashing.
                MyAssert.assert(false);

                if (soundbank != null) soundbank.Dispose();
                if (wavebank != null) wavebank.Dispose();
                if (engine != null) engine.Dispose();
                engine = null;
                wavebank = null;
                soundbank = null;
                m_Initialized = false;
            }
        }

        /// <summary>
        /// Call this after changing the volume fields to apply them; it needs a successful
        /// Initialize, since the categories come from the engine.
        /// </summary>
        public static void UpdateEngineVolumes()
        {
            Category_Music.SetVolume(m_Volume_Music);
            Category_SoundEffects.SetVolume(m_Volume_SoundEffects);
            Category_Voice.SetVolume(m_Volume_Voice);
        }

        public static void Update()
        {
            //Needs to be called once a frame so the audio engine can keep track of fade ins and such
            if (engine != null)
            {
                engine.Update();
            }
        }

        /// <summary>
        /// Releases the banks before the engine they were built on.
        /// </summary>
        public static void Shutdown()
        {
            //Pack up any sounds
            if (soundbank != null)
            {
                soundbank.Dispose();
            }

            if (wavebank != null)
            {
                wavebank.Dispose();
            }

            if (engine != null)
            {
                engine.Dispose();
            }
        }
    }
}
