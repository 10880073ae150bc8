/*
 * Keeps one MB_PersistentData object alive across scene loads and routes the stored profile and
 * settings, sound playback, vibration, the screen fade and ad display through it. Awake keeps the
 * first instance and destroys later copies, so every scene that contains the object still shares a
 * single one. Start then loads PlayerPrefs, binds the sound sources by scene object name and shows
 * an ad. The loaded settings flags gate every PlaySound and PlayVibration call, and changes are
 * written back through SavePrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

public class MB_PersistentData : MonoBehaviour
{
	/// <summary>
	/// Each value indexes m_sounds, and MB_SoundType_MAX is the array length, so a new sound must
	/// be declared before MAX and bound in Start.
	/// </summary>
	public enum MB_SoundType
	{
		MB_SoundType_Button_01 = 0,
		MB_SoundType_Button_02,
		MB_SoundType_Button_03,
		MB_SoundType_Button_04,
		MB_SoundType_Game_01,
		MB_SoundType_Game_02,
		MB_SoundType_Game_03,
		MB_SoundType_Game_04,
		MB_SoundType_Game_05,
		MB_SoundType_Game_06,
		MB_SoundType_Game_07,
		MB_SoundType_MAX
	}
	
	[Serializable]
	public class MB_PlayerData
	{
		public string			m_name		= string.Empty;
		public string			m_id		= string.Empty;
		public int				m_score		= 0;
		public MB_Game.MB_GameType	m_gameType	= MB_Game.MB_GameType.MB_GameType5x5;
		public int				m_language	= 0;
	}
	
	[Serializable]
	public class MB_Settings
	{
		public bool						m_sound		= true;
		public bool						m_soundFx	= true;
		public bool						m_vibration	= true;
	}
	
	// Language définition
	[Serializable]
	public class MB_Language
	{			
		public string					m_language	= "_En";
		public List<string>				m_texts;
	}
	
	/// <summary>
	/// Static handle to the surviving instance, set in Awake, so other scripts can use it only
	/// after that Awake has run.
	/// </summary>
	public static MB_PersistentData 			m_instance;
	private MB_Fade             m_fade;
	[HideInInspector]
	public AudioSource[]        m_sounds;
	public 	string		m_leaderBoardName = string.Empty;
	[HideInInspector]
	public MB_PlayerData		m_player		= new MB_PlayerData();
	[HideInInspector]
	public MB_Settings			m_settings		= new MB_Settings();
	public int					m_adsMax		= 3;
	public int					m_adsNb			= 3;
	public MB_Menu.MB_MenuState	m_menuState		= MB_Menu.MB_MenuState.MB_MenuStateMain;
	
	/// <summary>
	/// A later copy destroys its whole GameObject, not just this component, so any other components
	/// placed on a duplicate go with it.
	/// </summary>
	public void Awake()
	{
		if (m_instance == null)
		{
			m_instance	= this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
  
	public void Start()
	{
        // A null here (no MB_Fade on this object) makes SetFade do nothing.
        m_fade  = GetComponent<MB_Fade>();
        // Charger les options
        LoadPrefs();
		// GameObject.Find returns null for a missing or inactive object, and calling GetComponent
		// on that throws, so every Sound_* object must exist and be active in the scene where
		// Start runs.
		m_sounds = new AudioSource[(int)MB_SoundType.MB_SoundType_MAX];
		m_sounds[(int)MB_SoundType.MB_SoundType_Button_01] = GameObject.Find("Sound_Button_01").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Button_02] = GameObject.Find("Sound_Button_02").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Button_03] = GameObject.Find("Sound_Button_03").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Button_04] = GameObject.Find("Sound_Button_04").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_01] = GameObject.Find("Sound_Game_01").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_02] = GameObject.Find("Sound_Game_02").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_03] = GameObject.Find("Sound_Game_03").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_04] = GameObject.Find("Sound_Game_04").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_05] = GameObject.Find("Sound_Game_05").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_06] = GameObject.Find("Sound_Game_06").GetComponent<AudioSource>();
		m_sounds[(int)MB_SoundType.MB_SoundType_Game_07] = GameObject.Find("Sound_Game_07").GetComponent<AudioSource>();
		
		// Charger les résultats
		LeaderBoard_Get();
		// Afficher la pub
		ShowAd();
	}
	
	///////////////////////////////////////////////////////////
	// Fade
	
	public MB_Fade GetFade()
	{
		return m_fade;
	}
	
	public void SetFade(MB_Fade.MB_FadeType type, bool enable, Color color, float timerMax = 0.5f, float timerStart = 0.0f)
	{
		if (m_instance.GetFade() != null)
		{
			m_instance.GetFade().SetState(type, enable, color, timerMax, timerStart);
		}
	}
    
	///////////////////////////////////////////////////////////
	// Fade

	public void SetGameFade()
	{
		// A 0.2-second fade to a fixed opaque color, started from timer 0.
		m_instance.SetFade(MB_Fade.MB_FadeType.MB_FadeColor, true, new Color32(8,8,23,255),0.2f,0.0f);
	}

	public void SetLanguage(int val)
	{		
		// Written to PlayerPrefs at once, whereas the other fields persist only when SavePrefs is
		// called.
		PlayerPrefs.SetInt("Language",val);
		m_player.m_language = val;
	}
	
	public void ChangeVibration()
	{
		// The click plays before the toggle and is gated by the sound-effect flag, not by
		// vibration.
		PlaySound(MB_SoundType.MB_SoundType_Button_03, true);
		m_settings.m_vibration = !m_settings.m_vibration;
		SavePrefs(false);
	}
	
	// Récuperer les derniers scores
	public void LeaderBoard_Get()
	{
		Social.localUser.Authenticate(success =>
		{
			if (success)
			{
				Social.LoadScores(m_leaderBoardName, scores =>
				{
					foreach (IScore score in scores)
					{
						if (score.userID == Social.localUser.id && score.value > m_player.m_score)
						{
							m_player.m_score = (int)score.value;
						}
					}
				});
			}
		});
	}
	
	// Envoyer à leaderBoard
	public void LeaderBoard_Send(int score)
	{
		Social.ReportScore(score, m_leaderBoardName, success => {});
	}

	// Afficher le leaderBoard
	public void LeaderBoard_Show()
	{
		Social.ShowLeaderboardUI();
	}

	public void PlaySound(MB_SoundType type, bool fx = true)
	{
		// fx chooses which flag applies: false checks m_sound, true checks m_soundFx. For example,
		// with m_sound true, m_soundFx false and fx true, nothing plays. The null checks cover
		// calls made before Start has filled m_sounds.
		if ((!fx && m_settings.m_sound) || (fx && m_settings.m_soundFx))
		{
			if (m_sounds != null && m_sounds[(int)type] != null)
			{
				m_sounds[(int)type].Play();
			}
		}
	}
	
	public void PlaySound(AudioSource source, bool fx)
	{
		if ((!fx && m_settings.m_sound) || (fx && m_settings.m_soundFx))
		{
			if (source != null)
			{
				source.Play();
			}
		}		
	}
	
	public void PlaySound(string name, bool fx)
	{
		if ((!fx && m_settings.m_sound) || (fx && m_settings.m_soundFx))
		{
			// Loads the clip by name from Resources/Sounds on every call and replaces the clip on
			// this object's own AudioSource. StopSound and EnableMusic use that same source, so
			// all three share one channel.
			GetComponent<AudioSource>().clip = Resources.Load("Sounds/" + name) as AudioClip;
			GetComponent<AudioSource>().Play();
		}		
	}
	
	public void StopSound()
	{
		GetComponent<AudioSource>().Stop();
	}
	
	public void EnableMusic(bool enable)
	{
		if (enable)
		{
			GetComponent<AudioSource>().Play();
		}
		else
		{
			GetComponent<AudioSource>().Stop();
		}
	}
	
	public void PlayVibration()
	{
		if (m_settings.m_vibration)
		{
			Handheld.Vibrate();
		}
	}

	public void SavePrefs(bool reset = false)
	{
		// With reset true, every key except Language gets its default: name "Player", mode 0,
		// score 0, all toggles on. The in-memory fields are left unchanged, so LoadPrefs must run
		// afterwards to apply a reset.
		PlayerPrefs.SetString("Name"		, (!reset ? m_player.m_name				: "Player"));
		PlayerPrefs.SetInt("Language"		, (m_player.m_language));
		PlayerPrefs.SetInt("Mode"			, (!reset ? (int)m_player.m_gameType	: 0));
		PlayerPrefs.SetInt("Score"			, (!reset ? m_player.m_score			: 0));
		PlayerPrefs.SetInt("Sound"			, (!reset ? (m_settings.m_sound ? 1 : 0): 1));
		PlayerPrefs.SetInt("SoundFx"		, (!reset ? (m_settings.m_soundFx ? 1 : 0): 1));
		PlayerPrefs.SetInt("Vibration"		, (!reset ? (m_settings.m_vibration ? 1 : 0): 1));
	}

	public void LoadPrefs()
	{
		m_player.m_name				= PlayerPrefs.GetString("Name", "Player");
		// When no key has been saved, the language falls back to the phone's system language, so a
		// first run follows the device setting.
		m_player.m_language			= PlayerPrefs.GetInt("Language", GetPhoneLanguage());
		m_player.m_gameType			= (MB_Game.MB_GameType)PlayerPrefs.GetInt("Mode"	, 2);
		m_player.m_score			= PlayerPrefs.GetInt("Score"		, 0);
		// Booleans are stored as ints, and any nonzero value reads as true.
		m_settings.m_sound			= PlayerPrefs.GetInt("Sound"		, 1) == 0 ? false : true;
        m_settings.m_soundFx        = PlayerPrefs.GetInt("SoundFx"		, 1) == 0 ? false : true;
        m_settings.m_vibration      = PlayerPrefs.GetInt("Vibration"	, 1) == 0 ? false : true;
	}
	
	public void LoadLevel(string scene)
	{
		Application.LoadLevel(scene);
	}

	public int GetPhoneLanguage()
	{
		// Maps the system language to the stored language index, for example French gives 1. Any
		// language not listed returns 0, the same as English.
		switch (Application.systemLanguage)
		{
		case SystemLanguage.English: 	return 0;
		case SystemLanguage.French: 	return 1;
		case SystemLanguage.German: 	return 2;
		
		case SystemLanguage.Spanish: 	return 3;
		case SystemLanguage.Italian: 	return 4;
		case SystemLanguage.Dutch: 		return 5;		
		
		case SystemLanguage.Russian: 	return 6;
		case SystemLanguage.Portuguese:	return 8;
		}
		return 0;
	}

	public void ShowAd()
	{
	    // Does nothing when no ad is ready at the time of the call.
	    if (Advertisement.IsReady())
		{
	        Advertisement.Show();
	    }
    }
}
