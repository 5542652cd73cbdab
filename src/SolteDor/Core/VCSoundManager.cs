using System.Collections;
using System.IO;
using UnityEngine;

namespace SolteDor.Core
{
    /// <summary>
    /// Plays what VCSoundUtility asks for: one AudioSource for SE and one for BGM on the manager's
    /// own object, which is kept across scenes. The stored volume and mute settings apply from
    /// Initialize on.
    /// </summary>
    public class VCSoundManager : MonoBehaviour
    {
        private AudioSource seSource;
        private AudioSource bgmSource;

        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);
            seSource = gameObject.AddComponent<AudioSource>();
            bgmSource = gameObject.AddComponent<AudioSource>();
            foreach (VCSoundUtility.SoundType type in new VCSoundUtility.SoundType[] { VCSoundUtility.SoundType.SE, VCSoundUtility.SoundType.BGM })
            {
                Source(type).playOnAwake = false;
                Source(type).volume = VCSoundUtility.GetVolume(type);
                Source(type).mute = VCSoundUtility.GetMute(type);
            }
        }

        /// <summary>
        /// fileName is a file path (a downloaded sound) or a Resources path.
        /// </summary>
        public void SetSound(string fileName, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            if (Path.IsPathRooted(fileName))
            {
                StartCoroutine(LoadAndPlay(fileName, type, option));
            }
            else
            {
                SetSound(Resources.Load<AudioClip>(Path.ChangeExtension(fileName, null)), type, option);
            }
        }

        public void SetSound(AudioClip audioClip, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            AudioSource source = Source(type);
            source.Stop();
            source.clip = audioClip;
            source.loop = option.isLoop;
            source.Play();
        }

        public void Stop(VCSoundUtility.SoundType type, float fadeTime)
        {
            Source(type).Stop();
        }

        public void SetVolume(VCSoundUtility.SoundType type, float volume)
        {
            Source(type).volume = volume;
        }

        public void SetMute(VCSoundUtility.SoundType type, bool mute)
        {
            Source(type).mute = mute;
        }

        /// <summary>
        /// isAll: drop the clips of both sources; otherwise only a stopped source's clip.
        /// </summary>
        public void UnloadSoundClips(bool isAll)
        {
            foreach (AudioSource source in new AudioSource[] { seSource, bgmSource })
            {
                if (isAll || !source.isPlaying)
                {
                    source.Stop();
                    source.clip = null;
                }
            }
        }

        private AudioSource Source(VCSoundUtility.SoundType type)
        {
            return type == VCSoundUtility.SoundType.BGM ? bgmSource : seSource;
        }

        private IEnumerator LoadAndPlay(string path, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            WWW www = new WWW(VCConfig.PROTOCOL_FILE + path);
            while (!www.isDone)
            {
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                SetSound(www.GetAudioClip(), type, option);
            }
            www.Dispose();
        }
    }
}
