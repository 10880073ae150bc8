/*
 * The game's levels, laid out by code as the engine stand-in loads them: each holds just the
 * objects that the scripts find by name or take components from, with the inspector values that
 * the scripts imply. Splash is the first level; the scripts load Menus and World01 by name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layouts only create objects: Engine.Load holds back every Awake until the layout returns, so a
/// behaviour's Awake can find objects made after it in the same layout.
/// </summary>
public static class MB_Levels
{
	public const string m_firstLevel = "Splash";

	public static void Register()
	{
		// Load looks a level up by exactly this name, so an unregistered name throws
		// KeyNotFoundException; registering a name again replaces its layout.
		Engine.RegisterLevel( m_firstLevel, Splash );
		Engine.RegisterLevel( "Menus", Menus );
		Engine.RegisterLevel( "World01", World01 );
	}

	/// <summary>
	/// A RectTransform in components replaces the plain Transform; the object starts at the world
	/// origin, and SetParent keeps that world position.
	/// </summary>
	private static GameObject Add( string name, Transform parent, params Type[] components )
	{
		GameObject gameObject = new GameObject( name, components );
		gameObject.transform.SetParent( parent );
		return gameObject;
	}

	private static void Splash()
	{
		GameObject persistent = Add( "PersistentData", null, typeof( MB_PersistentData ), typeof( MB_Fade ), typeof( AudioSource ), typeof( MB_FPSCounter ) );
		persistent.GetComponent< MB_Fade >().m_fadeBackground = new Texture2D( 1, 1 );
		persistent.GetComponent< MB_PersistentData >().m_leaderBoardName = "HighScores";
		foreach ( string sound in new string[] { "Button_01", "Button_02", "Button_03", "Button_04", "Game_01", "Game_02", "Game_03", "Game_04", "Game_05", "Game_06", "Game_07" } )
		{
			Add( "Sound_" + sound, persistent.transform, typeof( AudioSource ) );
		}
		Add( "SplashScreen", null, typeof( MB_SplashScreen ) ).GetComponent< MB_SplashScreen >().m_levelName = "Menus";
	}

	private static void Menus()
	{
		Add( "Canvas", null, typeof( MB_Menu ) );
		Add( "Loading", null, typeof( Text ) ).GetComponent< Text >().text = "Loading...";
		Add( "VersionText", null, typeof( Text ) );
		// The inner Add runs first, so Slider_Mode exists to parent its text.
		Add( "Slider_Mode_Text", Add( "Slider_Mode", null, typeof( Slider ) ).transform, typeof( Text ) );
		Add( "Slider_Music", null, typeof( Slider ) );
		Add( "Slider_Sound", null, typeof( Slider ) );
		foreach ( string menu in new string[] { "Intro", "Main", "Level", "LeaderBoard", "Store", "Settings", "Credits", "Help" } )
		{
			Add( "Menu_" + menu, null );
		}
	}

	// One entry for each MB_ItemType, from Blank to Joker: weights that add up to 100, caps in percent
	private static MB_Item.RandomItem_Value[] Table()
	{
		// Entry i pairs choices[i] with maxima[i]: the second entry weighs 55 of 100 with a cap of
		// 100.
		int[] choices = { 10, 55, 5, 5, 7, 6, 4, 4, 4 };
		int[] maxima = { 20, 100, 10, 10, 12, 10, 8, 8, 8 };
		// Each call builds new arrays, so the four tables the game gets are separate arrays.
		return choices.Select( ( choice, i ) => new MB_Item.RandomItem_Value { m_choice = choice, m_max = maxima[ i ] } ).ToArray();
	}

	private static void World01()
	{
		// At the origin, so the screen centre (360, 640) is world (0, 0).
		Add( "Main Camera", null, typeof( Camera ) );
		MB_Game game = Add( "Game", null, typeof( MB_Game ), typeof( MB_TouchPhase ) ).GetComponent< MB_Game >();
		game.m_itemWidth = game.m_itemHeigh = 100.0f;
		game.m_spaceX = game.m_spaceY = 20.0f;
		game.m_decalY = -100.0f;
		game.m_randomCreation = Table();
		game.m_randomDefault = Table();
		game.m_randomBomb = Table();
		game.m_randomBombC = Table();

		Add( "Canvas_02", null );
		foreach ( string text in new string[] { "Operation", "Score", "Loading" } )
		{
			Add( text, null, typeof( Text ) );
		}
		Add( "ScoreAddTextT", Add( "ScoreAddText", null, typeof( Animation ) ).transform, typeof( Text ) );
		Add( "TopScoreIcon", null, typeof( Animation ) );
		Add( "Board", null, typeof( RectTransform ) );
		GameObject inputArea = Add( "InputArea", null, typeof( RectTransform ) );
		// Centred at world (0, −100), the 720-pixel square spans screen x 0 to 720 and y 180 to
		// 900.
		inputArea.transform.position = new Vector3( 0.0f, game.m_decalY, 0.0f );
		inputArea.GetComponent< RectTransform >().sizeDelta = new Vector2( Screen.width, Screen.width );

		// The boards wait off screen where the game slides them from
		GameObject pause = Add( "MenuPause", null );
		// World x −1400 is screen x −1040, left of the screen.
		pause.transform.position = new Vector3( -1400.0f, 0.0f, 0.0f );
		// Made after its board moved, it stays at the world origin through SetParent, 1400 to the
		// right of the board, and then moves with the board.
		Add( "PauseScore", pause.transform, typeof( Text ) );
		Add( "PauseScoreHi", pause.transform, typeof( Text ) );
		GameObject gameOver = Add( "MenuGameOver", null );
		gameOver.transform.position = new Vector3( -1400.0f, 0.0f, 0.0f );
		Add( "GameOverScore", gameOver.transform, typeof( Text ) );
		Add( "GameOverScoreHi", gameOver.transform, typeof( Text ) );
		Add( "ButtonExit", null );
		// World y 1000 is screen y 1640, above the 1280-high screen.
		Add( "GetReady", null ).transform.position = new Vector3( 0.0f, 1000.0f, 0.0f );
		// A plain load drops every object whose root is not marked kept; these sliders are this
		// level's own.
		Add( "Slider_Music", null, typeof( Slider ) );
		Add( "Slider_Sound", null, typeof( Slider ) );
		Add( "Alpha_Img", null, typeof( RawImage ) );
	}
}
