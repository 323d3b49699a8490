/*
 * Plays music and sounds on AudioSources of one hidden object kept across scenes. Clips come and
 * go only through the load and release methods given to Init. PlayMusic loops one music clip at
 * volumeMusic and releases the one before; PlayAudio plays a one-shot sound at its volume times
 * volumeSound, keeping each sound clip once loaded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalvinix.Common.Sound
{
    public abstract class SoundManagerBase
    {
        public delegate void AudioLoadedDelegate(AudioClip clip);
        public delegate void LoadAudioDelegate(string folder, string sfx, AudioLoadedDelegate callback);
        public delegate void ReleaseAudioDelegate(AudioClip clip);

        /// <summary>
        /// mLoader and mReleaser stay null until Init is called, and PlayMusic and PlayAudio call
        /// mLoader without checking it, so Init has to come before any playing.
        /// </summary>
        private LoadAudioDelegate mLoader;
        private ReleaseAudioDelegate mReleaser;

        private GameObject mSourceObject;
        private AudioSource mMusicSource;
        private AudioSource mSoundSource;
        /// <summary>
        /// mMusicClip is the clip now set on the music source, and the release delegate gets it
        /// once another music takes its place.
        /// </summary>
        private AudioClip mMusicClip;
        /// <summary>
        /// mMusicName holds the last name passed to PlayMusic. It is set before loading ends, so a
        /// late callback for an earlier request can tell that it is out of date.
        /// </summary>
        private string mMusicName;
        /// <summary>
        /// Sound clips are kept by name, and nothing in this class hands them to mReleaser.
        /// </summary>
        private Dictionary<string, AudioClip> mSounds = new Dictionary<string, AudioClip>();

        private float mVolumeMusic = 1f;
        private float mVolumeSound = 1f;

        protected abstract string musicFolder { get; }
        protected abstract string soundFolder { get; }

        /// <summary>
        /// The setter writes the value straight to the music source. PlayMusic instead multiplies
        /// it by the clip's own volume, so a clip volume of 0.5 with volumeMusic 0.8 starts at 0.4
        /// and becomes 0.8 after this setter runs.
        /// </summary>
        public float volumeMusic
        {
            get { return mVolumeMusic; }
            set
            {
                mVolumeMusic = value;
                if (mMusicSource != null)
                {
                    mMusicSource.volume = value;
                }
            }
        }

        /// <summary>
        /// The value is read only when a one-shot starts, so sounds that are already playing keep
        /// their volume.
        /// </summary>
        public float volumeSound
        {
            get { return mVolumeSound; }
            set { mVolumeSound = value; }
        }

        public void Init(LoadAudioDelegate load, ReleaseAudioDelegate release)
        {
            mLoader = load;
            mReleaser = release;
        }

        public void PlayMusic(string name)
        {
            SfxData sfx = SfxData.GetSfxData(musicFolder, name);
            sfx.loop = true;
            mMusicName = name;
            mLoader(sfx.folder, sfx.sfx, (clip) =>
            {
                if (mMusicName != name)
                {
                    // Another music was asked for while this one loaded.
                    mReleaser(clip);
                    return;
                }
                CheckSources();
                // The source is stopped before the old clip is released, so that clip is not
                // released while it still plays.
                mMusicSource.Stop();
                if (mMusicClip != null)
                {
                    mReleaser(mMusicClip);
                }
                mMusicClip = clip;
                mMusicSource.clip = clip;
                mMusicSource.loop = sfx.loop;
                mMusicSource.volume = sfx.volume * mVolumeMusic;
                mMusicSource.Play();
            });
        }

        public void PlayAudio(string name, float volume = 1f)
        {
            SfxData sfx = SfxData.GetSfxData(soundFolder, name);
            // The caller's volume replaces the one that GetSfxData gave. PlaySound then scales it:
            // 0.5 with volumeSound 0.8 plays at 0.4.
            sfx.volume = volume;
            AudioClip cached;
            if (mSounds.TryGetValue(name, out cached) && cached != null)
            {
                PlaySound(cached, sfx);
                return;
            }
            // Two calls for a sound that is not yet cached each start their own load. The entry
            // keeps whichever clip arrives last.
            mLoader(sfx.folder, sfx.sfx, (clip) =>
            {
                mSounds[name] = clip;
                PlaySound(clip, sfx);
            });
        }

        private void PlaySound(AudioClip clip, SfxData sfx)
        {
            CheckSources();
            mSoundSource.PlayOneShot(clip, sfx.volume * mVolumeSound);
        }

        private void CheckSources()
        {
            if (mSourceObject != null)
            {
                return;
            }
            // The object is created on the first play. DontDestroyOnLoad keeps both sources alive
            // across scene loads.
            mSourceObject = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(mSourceObject);
            // Music and sounds use separate sources, so stopping the music or changing its clip,
            // loop or volume leaves one-shots alone.
            mMusicSource = mSourceObject.AddComponent<AudioSource>();
            mSoundSource = mSourceObject.AddComponent<AudioSource>();
        }
    }
}
