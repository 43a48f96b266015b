/*
 * Scene-persistent singleton that plays background music on one AudioSource and effects on two
 * others. The music and effect switches are stored in PlayerPrefs and restored on Awake. A
 * periodic check, also run when the app regains focus, pauses the music while NativeCaller reports
 * other music playing. It resumes the music only after a quiet delay. Music requests only record
 * the wanted track; PlayMusicInner loads it from Resources under Audio/ once playback is allowed.
 */
using UnityEngine;

public class SoundMgr : MonoBehaviour
{
	static SoundMgr singleton;
	
	public AudioSource musicPlayer;
	public AudioSource effectPlayer;
	public AudioSource effectPlayer2;
	
	public float _PlayCheckCoolDown = 0.5f;
	private float _UpdateCoolDown;
	
	private float _LastPlayingTime;
	private bool _CanPlayMusic;
	public float _PlayDelay = 20;
	
	private string MUSICFOLDER = "Audio/";
	
	#region Property
	
	private string _MusicPath;
	#endregion
	
	public static SoundMgr instance()
	{
		return singleton;
	}
	
	public virtual void Awake()
	{
		// Any later instance destroys its own game object, leaving the first one as the singleton.
		if(singleton)
			Destroy(this.gameObject);
		else
		{
			SetMusicEnable(PlayerPrefs.GetInt("GAME_MUSIC", 1) == 1);
			SetEffectEnable(PlayerPrefs.GetInt("GAME_SFX", 1) == 1);
			singleton = this;
			GameObject.DontDestroyOnLoad(this.transform);
			
			_UpdateCoolDown = _PlayCheckCoolDown;
		}
	}
	
	public virtual void Update()
	{
		_UpdateCoolDown -= Time.deltaTime;
		// With the 0.5 s default the check runs about twice a second; UpdateCanPlayMusic resets
		// the countdown.
		if(_UpdateCoolDown < 0)
			UpdateCanPlayMusic();
		
	}
	
	public virtual void OnApplicationFocus(bool focus)
	{
		if(focus)
		{
			UpdateCanPlayMusic();
		}
	}
	
	private void UpdateCanPlayMusic()
	{
		_UpdateCoolDown = _PlayCheckCoolDown;
		if(NativeCaller.getInstance().IsOtherMusicPlaying())
		{
			_LastPlayingTime = Time.time;
			if(_CanPlayMusic)
			{
				_CanPlayMusic = false;
				musicPlayer.Pause();
			}
		}
		else
		{
			// Since _LastPlayingTime starts at 0, music is first allowed only after Time.time
			// passes _PlayDelay. Later, other music last seen at t=100 keeps it off until t>120
			// with the default 20.
			if(!_CanPlayMusic && ((_LastPlayingTime + _PlayDelay) < Time.time))
			{
				_CanPlayMusic = true;
				PlayMusicInner();
			}
		}
		
	}
	
	public virtual void PlayMusic(string fileName, bool loop, bool diffRace)
	{
		if(diffRace == true)
			fileName = fileName + "_" + Datas.instance().getRaceId();
		
		PlayMusic(fileName, loop);
	}
	
	public virtual void PlayMusic(string fileName, bool loop)
	{
		_MusicPath = fileName;
		musicPlayer.loop = loop;
		PlayMusicInner();
	}
	
	// A clip given as an asset (a PlayMaker action's) plays as the track or effect of its name.
	public virtual void PlayMusic(AudioClip clip, bool loop)
	{
		PlayMusic(clip.name, loop);
	}
	
	// A level's track kept in a downloaded (OTA) bundle: played from the bundle once it is loaded;
	// until then its download is started and the track waits.
	public virtual void PlayOTAMusic(string bundleName, string fileName, bool loop)
	{
		AssetBundle bundle = OTA.OTAManager.Instance().GetAssetBundle(bundleName, true);
		if (bundle == null)
			return;
		_MusicPath = fileName;
		musicPlayer.loop = loop;
		musicPlayer.clip = bundle.Load(fileName, typeof(AudioClip)) as AudioClip;
		musicPlayer.Play();
	}

	public virtual AudioClip LoadAudio(string name)
	{
		return Resources.Load(MUSICFOLDER + name) as AudioClip;
	}
	
	private void PlayMusicInner()
	{
		// While music is not allowed, the check runs instead; if it allows music, it calls back
		// here, so the track still starts.
		if(!_CanPlayMusic)
		{
			UpdateCanPlayMusic();
			return ;
		}
		if(musicPlayer.mute)
			return ;
		// An empty path, as left by StopMusic, with a clip still set stops and clears the player
		// instead of loading a new clip.
		if(musicPlayer.clip != null && string.IsNullOrEmpty(_MusicPath))
		{
			musicPlayer.Stop();
			musicPlayer.clip = null;
			return ;
		}
		// The same track already playing is left alone, so repeated requests do not restart it.
		if((musicPlayer.clip != null) && musicPlayer.clip.name == _MusicPath && musicPlayer.isPlaying)
		{
			return ;
		}
		
		musicPlayer.clip = LoadAudio(_MusicPath);
		musicPlayer.Play();
	}
	
	public virtual void PlayEffect(string fileName, bool loop)
	{
		if(!effectPlayer || effectPlayer.mute)
			return ;
		// The tap sound has its own source, loaded once and kept, so taps do not cut off the
		// effect playing on effectPlayer.
		if(fileName == "on_tap")
		{
			if(effectPlayer2.clip == null)
				effectPlayer2.clip = LoadAudio(fileName);
			effectPlayer2.Play();
			effectPlayer2.loop = false;
		}
		else
		{
			effectPlayer.clip = LoadAudio(fileName);
			effectPlayer.loop = loop;
			effectPlayer.Play();
		}
	}
	
	/// <summary>
	/// Plays a clip the caller holds itself (a mini-game's sound), on the effect source.
	/// </summary>
	public virtual void PlayEffect(AudioClip clip, bool loop)
	{
		if(!effectPlayer || effectPlayer.mute)
			return ;
		effectPlayer.clip = clip;
		effectPlayer.loop = loop;
		effectPlayer.Play();
	}
	
	//切换到启动界面
	public virtual void PlaySplashMusic()
	{
		PlayMusic("KoCM_Splash_Loop", false);
	}
	
	//切换到PVE主界面
	public virtual void PlayPVEMusic()
	{
		PlayMusic("SelsaRen_Prestige_Music", true);
	}
	
	public virtual void SetMusicVolum(float value)
	{
		musicPlayer.volume = value;
	}
	
	public virtual void SetEffectVolum(float value)
	{
		effectPlayer.volume = value;
		effectPlayer2.volume = value;
	}
	
	public virtual void SetMusicEnable(bool enable)
	{
		// Stored under the key Awake reads, where a missing key counts as enabled.
		PlayerPrefs.SetInt("GAME_MUSIC", enable ? 1 : 0);
		musicPlayer.mute = !enable;
		if(enable)
			PlayMusicInner();
		else
			musicPlayer.Pause();
	}
	
	public virtual void SetEffectEnable(bool enable)
	{
		PlayerPrefs.SetInt("GAME_SFX", enable ? 1 : 0);
		effectPlayer.mute = !enable;
		effectPlayer2.mute = !enable;
	}
	
	//如果音乐正在播放，会停止
	public virtual void StopMusic()
	{
		_MusicPath = null;
		musicPlayer.Stop();
		effectPlayer.clip = null;
	}
	
	public virtual void StopEffect()
	{
		
	}
	
	public virtual void pause()
	{
		if(musicPlayer)	musicPlayer.Pause();
	}
	
	public virtual void resume()
	{
		if(musicPlayer)	musicPlayer.Play();
	}
	
	public virtual void PlayRelativeToGear(string audioName)
	{
		fortress.Data.DeviceInfo information = Datas.instance().getDeviceInfo();
		
		// Gear sounds are skipped on low-end devices; others load from Audio/Gear/ through
		// PlayEffect.
		if(information.LowendDevices())
			return;
			
		string fileName;
		if(audioName != null)
			fileName = "Gear/" + audioName;
		else
			return ;
		PlayEffect(fileName, false);
	}
}
