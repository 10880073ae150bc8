/*
 * Runs the menu scene as a state machine. Start finds the UI objects by name, copies the saved
 * settings from MB_PersistentData into the sliders, hides every menu panel and enters the state
 * stored in persistent data. On each frame Update advances the state timer, calls the Manage
 * method for the current state, and applies a pending wanted state once the fade reported by
 * MB_PersistentData.GetFade says GetWay is false. Button handlers play a sound and then either
 * write a setting and save prefs or request a new state through SetStateWanted, which also calls
 * SetGameFade. Every state change goes through SetState, which shows only the panel whose array
 * index equals the state's enum value.
 */
using UnityEngine;
using UnityEngine.UI;

public class MB_Menu : MonoBehaviour
{
    // PRIVATE properties
    public enum MB_MenuState
    {
        MB_MenuStateNone,
        MB_MenuStateIntro,
        MB_MenuStateMain,
        MB_MenuStateLevel,
        MB_MenuStateLeaderBoard,
        MB_MenuStateStore,
        MB_MenuStateSettings,
        MB_MenuStateCredits,
        MB_MenuStateHelp,
        MB_MenuStatePlay,
    }
	public enum MB_MenuStateSub
	{
		MB_MenuStateSub_Init,
		MB_MenuStateSub_Loop,
		MB_MenuStateSub_Exit
	}
	/// <summary>
	/// The int value of this field is also the index into m_menus.
	/// </summary>
	private MB_MenuState m_state = MB_MenuState.MB_MenuStateIntro;
	/// <summary>
	/// SetState resets this to Init; the Manage methods move it on.
	/// </summary>
	private MB_MenuStateSub m_stateSub;
	/// <summary>
	/// None means no change is pending. Any other value is applied by Update once the fade allows
	/// it.
	/// </summary>
	private MB_MenuState m_stateWanted = MB_MenuState.MB_MenuStateNone;
	/// <summary>
	/// Seconds since the last SetState. Most buttons ignore clicks until it reaches 0.4 seconds.
	/// </summary>
	private float m_stateTime = 0.0f;
	/// <summary>
	/// Panels indexed by MB_MenuState value. Start fills slots 0 to 8 and leaves slot 9 (Play)
	/// null, so the Play state shows no panel.
	/// </summary>
	private GameObject[] m_menus;
    private Text m_versionText,
                 m_loadingText;
    private Slider m_sliderMode,
                   m_sliderMusic,
                   m_sliderSound;

    // Use this for initialization
    void Start()
    {
        if ( MB_SplashScreen.m_splashScreen != null )
        {
            // The splash screen is optional, so it is hidden only when one exists.
            MB_SplashScreen.m_splashScreen.Hide();
        }

        // Prepare UI
        // Find loading Text
        m_loadingText = GameObject.Find( "Loading" ).GetComponent< Text >();
        // Stays hidden until OnButtonPlay_Play shows it.
        m_loadingText.gameObject.SetActive( false );

        // Find Modes slider
        m_sliderMode = GameObject.Find( "Slider_Mode" ).GetComponent< Slider >();
        // Stores the game type enum as a float slider value; OnButtonMode casts it back the same
        // way.
        m_sliderMode.value = (float)MB_PersistentData.m_instance.m_player.m_gameType;

        // Find Music slider
        m_sliderMusic = GameObject.Find( "Slider_Music" ).GetComponent< Slider >();
        // Maps the boolean to 0 or 1, and OnButtonMusic maps any nonzero value back to true.
        m_sliderMusic.value = ( MB_PersistentData.m_instance.m_settings.m_sound == true ? 1.0f : 0.0f );

        // Find Sounds slider
        m_sliderSound = GameObject.Find( "Slider_Sound" ).GetComponent< Slider >();
        m_sliderSound.value = ( MB_PersistentData.m_instance.m_settings.m_soundFx == true ? 1.0f : 0.0f );

        // Set slider texts
        Sliders_SetText();

		// Find version text
		m_versionText = GameObject.Find( "VersionText" ).GetComponent< Text >();
		m_versionText.text = "Version " + Application.version;

        // Find menu objects
        m_menus = new GameObject[10];

        // Menu_None
        m_menus[ 0 ] = GameObject.Find( "Menu_None" );

        // Menu_Intro
        m_menus[ 1 ] = GameObject.Find( "Menu_Intro" );

        // Menu_Main
        m_menus[ 2 ] = GameObject.Find( "Menu_Main" );

		// Menu_Level
		m_menus[ 3 ] = GameObject.Find( "Menu_Level" );

        // Menu_LeaderBoard
        m_menus[ 4 ] = GameObject.Find( "Menu_LeaderBoard" );

        // Menu_Store
        m_menus[ 5] = GameObject.Find( "Menu_Store" );

        // Menu_Settings
        m_menus[ 6] = GameObject.Find( "Menu_Settings" );

        // Menu_Credits
        m_menus[ 7] = GameObject.Find( "Menu_Credits" );

        // Menu_Help
        m_menus[ 8] = GameObject.Find( "Menu_Help" );

        // Hide all menus
        for ( int i = 0; i < m_menus.Length; ++i )
        {
            // GameObject.Find returns null for objects that are missing or inactive, so those
            // panels are skipped here and in SetState.
            if ( m_menus[ i ] != null )
            {
                m_menus[ i ].SetActive( false );
            }
        }

		// Set state
		SetState( MB_PersistentData.m_instance.m_menuState );
		// Set after entering the stored state, so the next start of this scene opens on Main
		// rather than, for example, Intro again.
		MB_PersistentData.m_instance.m_menuState = MB_MenuState.MB_MenuStateMain;

        // Play music
        MB_PersistentData.m_instance.EnableMusic( MB_PersistentData.m_instance.m_settings.m_sound );
    }
	
	// Update is called once per frame
	void Update()
    {
		m_stateTime += Time.deltaTime;

        // None has no case, so nothing runs for it.
        switch ( m_state )
        {
            case MB_MenuState.MB_MenuStateIntro:
                {
                    ManageIntro();      
                    break;
                }
            case MB_MenuState.MB_MenuStateMain:
                {
					ManageMain();
                    break;
                }
			case MB_MenuState.MB_MenuStateLevel:
				{
					ManageLevel();
					break;
				}
            case MB_MenuState.MB_MenuStateLeaderBoard:
                {
					ManageLeaderBoard();
                    break;
                }
			case MB_MenuState.MB_MenuStateStore:
				{
					ManageStore();
					break;
				}
            case MB_MenuState.MB_MenuStateSettings:
                {
                    ManageSettings();
                    break;
                }
            case MB_MenuState.MB_MenuStateCredits:
                {
                    ManageCredits();
                    break;
                }
			case MB_MenuState.MB_MenuStateHelp:
				{
					ManageHelp();
					break;
				}
			case MB_MenuState.MB_MenuStatePlay:
				{
					ManagePlay();
					break;
				}
		}

		// Check wanted state
		if ( (m_stateWanted != MB_MenuState.MB_MenuStateNone) &&
             (MB_PersistentData.m_instance.GetFade().GetWay() == false) )
		{
			// SetState clears m_stateWanted, so each request is applied once. If no fade is
			// running when the request is made, this can happen on the very next frame.
			SetState( m_stateWanted );
		}
    }

    // HIDE / SHOW MENU
    public void Menu_ResetAll()
    {
        // Hide all menus
        for ( int i = 0; i < m_menus.Length; ++i )
        {
            // Leaves null slots alone, so panels that were never found cause no error.
            if ( m_menus[ i ] != null )
            {
                m_menus[ i ].SetActive( false );
            }
        }
    }

	// STATE
	public MB_MenuState GetState()
	{
		return m_state;
	}
	public void SetState( MB_MenuState state )
	{
		m_state = state;
		m_stateSub = MB_MenuStateSub.MB_MenuStateSub_Init;
		// Restarts the 0.4-second input guard used by the button handlers.
		m_stateTime = 0.0f;
		// Drops any pending request, so a change made directly here cancels an earlier
		// SetStateWanted.
		m_stateWanted = MB_MenuState.MB_MenuStateNone;

        // Hide all menus
        Menu_ResetAll();

        // Show specific menu
	    if ( m_menus[ (int)m_state ] != null )
        {
		    // Only reached when the slot for this state is non-null. The enum order must match the
		    // order in which Start fills the array: for example, Store (5) shows m_menus[5].
		    switch ( m_state )
		    {
			    case MB_MenuState.MB_MenuStateNone:
				    {
					    // The Menu_None panel, if found, stays hidden.
					    break;
				    }
			    case MB_MenuState.MB_MenuStateIntro:
				    {
					    m_menus[ 1 ].SetActive( true );
					    break;
				    }
			    case MB_MenuState.MB_MenuStateMain:
				    {
					    m_menus[ 2 ].SetActive( true );
					    break;
				    }
				case MB_MenuState.MB_MenuStateLevel:
				    {
					    m_menus[ 3 ].SetActive( true );
					    break;
				    }
			    case MB_MenuState.MB_MenuStateLeaderBoard:
				    {
					    m_menus[ 4 ].SetActive( true );
					    break;
				    }
				case MB_MenuState.MB_MenuStateStore:
                    {
                        m_menus[ 5 ].SetActive( true );
                        break;
                    }
                case MB_MenuState.MB_MenuStateSettings:
                    {
                        m_menus[ 6 ].SetActive( true );
                        break;
                    }
                case MB_MenuState.MB_MenuStateCredits:
                    {
                        m_menus[ 7 ].SetActive( true );
                        break;
                    }
				case MB_MenuState.MB_MenuStateHelp:
                    {
                        m_menus[ 8 ].SetActive( true );
                        break;
                    }
                case MB_MenuState.MB_MenuStatePlay:
                    {
                        break;
                    }
				}
			}
	}
	public MB_MenuStateSub GetStateSub()
	{
		return m_stateSub;
	}
	public void SetStateSub( MB_MenuStateSub state )
	{
		m_stateSub = state;
	}

	// WANTED STATE
	public MB_MenuState GetStateWanted()
	{
		return m_stateWanted;
	}
	public void SetStateWanted( MB_MenuState state )
	{
		m_stateWanted = state;
		// Each request also calls SetGameFade. Update then waits on the fade's GetWay before
		// switching.
		MB_PersistentData.m_instance.SetGameFade();
	}

    // SLIDER
    public void Sliders_SetText()
    {
        string[] ModeStrings = new string[] {   "Small",
                                                "Medium",
                                                "Normal" };
        // The slider value is truncated to an index: for example, 1.0 selects "Medium".
        m_sliderMode.GetComponentInChildren< Text >().text = ModeStrings[ (int)m_sliderMode.value ];
    }

    // SPECIAL
    public void OnButtonPlay_Play()
    {
        // Clicks within 0.4 seconds of entering a state are ignored. The same guard appears in
        // most handlers below.
        if ( m_stateTime >= 0.4f )
        {
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_04, true );

            // Show loading
            m_loadingText.gameObject.SetActive( true );

            // Set wanted state to play
            SetStateWanted( MB_MenuState.MB_MenuStatePlay );
        }
    }
    public void OnButtonMode()
    {
        if ( m_stateTime >= 0.4f )
        {
            // Saves the chosen mode at once, then refreshes the mode label.
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, true );

            // Store game type
            MB_PersistentData.m_instance.m_player.m_gameType = (MB_Game.MB_GameType)m_sliderMode.value;

            // Save prefs
            MB_PersistentData.m_instance.SavePrefs( false );

            // Set texts
            Sliders_SetText();
        }
    }

    public void OnButtonMusic()
    {
        if ( m_stateTime >= 0.4f )
        {
            // Writes the music flag and saves it, then turns music on or off to match.
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_03, true );

            // Store music boolean
            MB_PersistentData.m_instance.m_settings.m_sound = ((m_sliderMusic.value == 0.0f) ? false : true);

            // Save prefs
            MB_PersistentData.m_instance.SavePrefs( false );

            // Play music
            MB_PersistentData.m_instance.EnableMusic( MB_PersistentData.m_instance.m_settings.m_sound );
        }
    }

    public void OnButtonSound()
    {
        if ( m_stateTime >= 0.4f )
        {
            // Changes only the effects flag. Unlike the music handler, it starts or stops no
            // audio.
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_03, true );

            // Store sound boolean
            MB_PersistentData.m_instance.m_settings.m_soundFx = ((m_sliderSound.value == 0.0f) ? false : true);

            // Save prefs
            MB_PersistentData.m_instance.SavePrefs( false );
        }
    }

    public void OnButtonHelp()
    {
        if ( m_stateTime >= 0.4f )
        { 
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, true );
            SetStateWanted( MB_MenuState.MB_MenuStateHelp );
        }
    }

    public void OnButtonMain()
    {
        // Has no 0.4-second guard, so a click here works immediately after a state change.
        MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_03, true );
        SetStateWanted( MB_MenuState.MB_MenuStateMain );
    }

	public void OnButtonSettings()
	{
		if ( m_stateTime >= 0.4f )
		{
			MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, true );
			SetStateWanted( MB_MenuState.MB_MenuStateSettings );
		}
	}

	public void OnButtonLeaderBoard()
	{
		if ( m_stateTime >= 0.4f )
		{
            MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, true );
            // Hands off to MB_PersistentData without changing the menu state.
            MB_PersistentData.m_instance.LeaderBoard_Show();
        }
	}

    public void OnButtonLaugh()
    {
        // Plays only a sound, with no guard and no state change.
        MB_PersistentData.m_instance.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Game_07, true );
    }

    // *** INTRO ***
    public void ManageIntro()
    {
		switch ( m_stateSub )
		{
		case MB_MenuStateSub.MB_MenuStateSub_Init:
			{
				// Requests Main once and moves to Loop, so later frames in Intro do nothing while
				// the fade runs.
				SetStateWanted( MB_MenuState.MB_MenuStateMain );
				SetStateSub( MB_MenuStateSub.MB_MenuStateSub_Loop );
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Loop:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Exit:
			{
				break;
			}
        }
	}

	// *** MAIN ***
	public void ManageMain()
	{
		// Every sub-state is empty here and in the following Manage methods, except Intro and
		// Play. The default label sends unknown values to Init.
		switch ( m_stateSub )
		{
		default:
		case MB_MenuStateSub.MB_MenuStateSub_Init:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Loop:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Exit:
			{
				break;
			}
		}
	}

	// *** LEVEL ***
	public void ManageLevel()
	{
		switch ( m_stateSub )
		{
		default:
		case MB_MenuStateSub.MB_MenuStateSub_Init:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Loop:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Exit:
			{
				break;
			}
		}
	}

	// *** LEADERBOARD ***
	public void ManageLeaderBoard()
	{
		switch ( m_stateSub )
		{
		default:
		case MB_MenuStateSub.MB_MenuStateSub_Init:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Loop:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Exit:
			{
				break;
			}
		}
    }

    // *** STORE ***
    public void ManageStore()
	{
		switch ( m_stateSub )
		{
		default:
		case MB_MenuStateSub.MB_MenuStateSub_Init:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Loop:
			{
				break;
			}
		case MB_MenuStateSub.MB_MenuStateSub_Exit:
			{
				break;
			}
		}
    }

    // *** SETTINGS ***
    public void ManageSettings()
    {
        switch ( m_stateSub )
        {
            default:
            case MB_MenuStateSub.MB_MenuStateSub_Init:
                {
                    break;
                }
            case MB_MenuStateSub.MB_MenuStateSub_Loop:
                {
                    break;
                }
            case MB_MenuStateSub.MB_MenuStateSub_Exit:
                {
                    break;
                }
        }
    }

    // *** CREDITS ***
    public void ManageCredits()
    {
        switch ( m_stateSub )
        {
            default:
            case MB_MenuStateSub.MB_MenuStateSub_Init:
                {
                    break;
                }
            case MB_MenuStateSub.MB_MenuStateSub_Loop:
                {
                    break;
                }
            case MB_MenuStateSub.MB_MenuStateSub_Exit:
                {
                    break;
                }
        }
    }

    // *** INGAME HELP ***
    public void ManageHelp()
    {
        switch ( m_stateSub )
        {
        default:
        case MB_MenuStateSub.MB_MenuStateSub_Init:
            {
                break;
            }
        case MB_MenuStateSub.MB_MenuStateSub_Loop:
            {
                break;
            }
        case MB_MenuStateSub.MB_MenuStateSub_Exit:
            {
                break;
            }
        }
    }

    // *** PLAY ***
    public void ManagePlay()
    {
        switch ( m_stateSub )
        {
        case MB_MenuStateSub.MB_MenuStateSub_Init:
            {
                // Moving to Loop right after the request ensures the level load is asked for only
                // once.
                MB_PersistentData.m_instance.LoadLevel( "World01" );
                SetStateSub( MB_MenuStateSub.MB_MenuStateSub_Loop );
                break;
            }
        case MB_MenuStateSub.MB_MenuStateSub_Loop:
            {
                break;
            }
        case MB_MenuStateSub.MB_MenuStateSub_Exit:
            {
                break;
            }
        }
    }
}
