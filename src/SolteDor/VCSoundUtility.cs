/*
 * Static sound facade. Each call first checks for a subscribed handler event and, if there is one,
 * delegates to it and returns. Otherwise it forwards to a single VCSoundManager GameObject, which
 * Play, SetVolume and SetMute create on first use, while Stop and UnloadSoundClips do nothing
 * until it exists. Volume and mute are also saved in PlayerPrefs under keys built from the sound
 * type name, and the getters read only PlayerPrefs.
 */
using System;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
public class VCSoundUtility
{
	///=================================
	/// 定数
	///=================================
	public enum SoundType
	{
		SE 			= 0, // SE用
		BGM			= 1, // BGM用
	}

	public struct BGMOption
	{
		public bool 	isCrossFade;// クロスフェードにするかどうか（falseの場合configで設定したfreezeObjectが使用される）
		public bool 	isLoop;		// ループするかどうか
		public float 	fadeTime;	// クロスフェードにかける時間
		/// <summary>
		/// Defaults used by the two-argument Play overloads: no crossfade, no loop and a 0.2 second
		/// fade. A BGMOption made with new without this call has fadeTime 0.
		/// </summary>
		public void defaultInit()
		{
			isCrossFade = false;
			isLoop = false;
			fadeTime = 0.2f;
		}
	}

 	///=================================
	/// 変数/プロパティ
	///=================================
	private static VCSoundManager		manager = null;

	/// <summary>
	/// A subscribed handler replaces the built-in behaviour completely; BGMOption and Stop's
	/// fadeTime are not passed to these handlers.
	/// </summary>
	public static event Action<string, SoundType> OnPlay;
	public static event Action<AudioClip, SoundType> OnPlayAudioClip;
	public static event Action<SoundType> OnStop;
	public static event Action<SoundType, float> OnSetVolume;
	public static event Func<SoundType, float> OnGetVolume;
	public static event Action<SoundType, bool> OnSetMute;
	public static event Func<SoundType, bool> OnGetMute;
	public static event Action<bool> OnUnloadSoundClips;

	///=================================
	/// メソッド
	///=================================
	private static void StartUp()
	{
		if ( manager == null )
		{
			// Initialize runs once, right after the component is added; after that the non-null
			// manager skips this block.
			manager = new GameObject( typeof( VCSoundManager ).ToString() ).AddComponent<VCSoundManager>();
			manager.Initialize();
		}
	}

	public static void Play( string fileName, SoundType type )
	{
		BGMOption option = new BGMOption();
		option.defaultInit();
		VCSoundUtility.Play( fileName, type, option );
	}

	public static void Play( string fileName, SoundType type, BGMOption option )
	{
		if (OnPlay != null)
		{
			OnPlay(fileName, type);
			return;
		}
		StartUp();
		manager.SetSound( fileName, type, option );
	}

	public static void Play( AudioClip audioClip, SoundType type )
	{
		BGMOption option = new BGMOption();
		option.defaultInit();
		VCSoundUtility.Play( audioClip, type, option );
	}

	public static void Play( AudioClip audioClip, SoundType type, BGMOption option )
	{
		if (OnPlayAudioClip != null)
		{
			OnPlayAudioClip(audioClip, type);
			return;
		}
		StartUp();
		manager.SetSound( audioClip, type, option );
	}

	public static void Stop( SoundType type, float fadeTime = 0.2f )
	{
		if (OnStop != null)
		{
			OnStop(type);
			return;
		}

		// Before the first Play, SetVolume or SetMute there is no manager, and Stop does nothing.
		if ( manager != null )
		{
			manager.Stop( type, fadeTime );
		}
	}

	public static void SetVolume( SoundType type, float volume )
	{
		if (OnSetVolume != null)
		{
			OnSetVolume(type, volume);
			return;
		}

		StartUp();
		manager.SetVolume( type, volume );

		// Saved only on the built-in path, so with OnSetVolume subscribed nothing is written. For
		// example, SoundType.BGM uses the key "SOUND_VOLUME_BGM".
		PlayerPrefs.SetFloat( ("SOUND_VOLUME_" + type.ToString()), volume);
	}

	public static float GetVolume( SoundType type )
	{
		if (OnGetVolume != null)
		{
			SoundType _type = type;
			return OnGetVolume(_type);
		}

		// Returns the saved value, or 1 if none was ever saved; the manager is not consulted.
		return PlayerPrefs.GetFloat( ("SOUND_VOLUME_" + type.ToString()), 1f );
	}

	public static void SetMute( SoundType type, bool mute )
	{
		if (OnSetMute != null)
		{
			OnSetMute(type, mute);
			return;
		}

		StartUp();
		manager.SetMute( type, mute );

		// Saved as bool.ToString, "True" or "False", which Convert.ToBoolean reads back in
		// GetMute.
		PlayerPrefs.SetString( ("SOUND_MUTE_" + type.ToString()), mute.ToString() );
	}

	public static bool GetMute( SoundType type )
	{
		if (OnGetMute != null)
		{
			SoundType _type = type;
			return OnGetMute(_type);
		}

		if ( PlayerPrefs.HasKey( "SOUND_MUTE_" + type.ToString() ) )
		{
			bool mute = false;
			try
			{
				mute = System.Convert.ToBoolean( PlayerPrefs.GetString( "SOUND_MUTE_" + type.ToString(), false.ToString() ) );
			}
			catch
			{
				// A stored string that cannot be parsed is logged and treated as not muted.
				Debug.LogError( "【SOLTEDOR】[VCSound]GetMute() System.Convert.ToBoolean( prefsData ) Error!!" );
			}
			return mute;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// サウンドクリップの破棄
	/// </summary>
	/// <param name="isAll">true:全部破棄; false:現在使用してないもののみ破棄;　Default:false</param>
	public static void UnloadSoundClips(bool isAll = false)
	{
		if (OnUnloadSoundClips != null)
		{
			OnUnloadSoundClips(isAll);
			return;
		}
		// As with Stop, this does nothing if no manager was ever created.
		if ( manager != null )
		{
			manager.UnloadSoundClips(isAll);
		}
	}
}
}
