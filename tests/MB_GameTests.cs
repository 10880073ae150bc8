/*
 * Drives the whole game through text commands given to MB_Console.Run: wait, key, press, slide,
 * tap and swipe. Each test then checks the scene by object names, Text contents, PlayerPrefs and
 * captured log lines. MB_Tests.Play starts a board, MB_Tests.Place puts a chosen item on a grid
 * cell, and MB_Tests.Settle lets play run until the board comes to rest, so each test sets a
 * layout, lets it resolve and reads the result. Cells are numbered row by row from 0, five to a
 * row on the default board, as the wrap-arounds in the swipe test show.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MB_GameTests
{
	private static void Run( string line )
	{
		MB_Console.Run( line );
	}

	private static string Text( string name )
	{
		return GameObject.Find( name ).GetComponent< Text >().text;
	}

	private static int Target()
	{
		// The Operation text ends in "=" followed by the target, as in ".  +  .  =  7". The part
		// after the only "=" is parsed, and int.Parse accepts the spaces around the number.
		return int.Parse( Text( "Operation" ).Split( '=' )[ 1 ] );
	}

	private static string Names( MB_Game game, params int[] indices )
	{
		// Lists the names of the items at the given grid indexes, separated by spaces, for
		// comparing a whole layout in one assert.
		return string.Join( " ", indices.Select( index => MB_Tests.Items( game )[ index ].name ) );
	}

	private static void Swipe( MB_Game game, int index, float dx, float dy )
	{
		// Drags from the cell's screen point by (dx, dy), then settles the board so the caller can
		// read the result at once. Tap does not settle.
		Vector2 cell = MB_Tests.Cell( game, index );
		Run( "swipe " + cell.x + " " + cell.y + " " + ( cell.x + dx ) + " " + ( cell.y + dy ) );
		MB_Tests.Settle( game );
	}

	private static void Tap( MB_Game game, int index )
	{
		Vector2 cell = MB_Tests.Cell( game, index );
		Run( "tap " + cell.x + " " + cell.y );
	}

	[Fact]
	public void Splash_GivesWayToTheMenusAfterThreeSecondsOrAKey()
	{
		MB_Tests.Start();
		// At 2.9 seconds the splash is still showing. Another 0.2 seconds passes the three-second
		// mark and a menu appears, and 0.1 seconds later the SplashScreen object is gone.
		Run( "wait 2.9" );
		Assert.Null( UnityEngine.Object.FindObjectOfType( typeof( MB_Menu ) ) );
		Run( "wait 0.2" );
		Assert.NotNull( UnityEngine.Object.FindObjectOfType( typeof( MB_Menu ) ) );
		Run( "wait 0.1" );
		Assert.Null( GameObject.Find( "SplashScreen" ) );

		// A key press right after the first frame brings up the menu without the three-second
		// wait.
		MB_Tests.Start();
		Engine.Step();
		Run( "key" );
		Assert.NotNull( UnityEngine.Object.FindObjectOfType( typeof( MB_Menu ) ) );
	}

	[Fact]
	public void Menu_ShowsEachMenuOnceTheFadeIsHalfDone()
	{
		MB_Tests.Start();
		Run( "key" );
		Run( "wait 0.5" );
		Assert.NotNull( GameObject.Find( "Menu_Main" ) );
		foreach ( string menu in new string[] { "Help", "Settings", "Main" } )
		{
			// After each button press the new menu is absent at 0.15 seconds and present by 0.25.
			// The extra 0.5 seconds lets the fade finish before the next press.
			Run( "press OnButton" + menu );
			Run( "wait 0.15" );
			Assert.Null( GameObject.Find( "Menu_" + menu ) );
			Run( "wait 0.1" );
			Assert.NotNull( GameObject.Find( "Menu_" + menu ) );
			Run( "wait 0.5" );
		}
	}

	[Fact]
	public void Menu_SlidersStoreAndSaveTheSettings()
	{
		MB_Tests.Start();
		Run( "key" );
		Run( "wait 0.5" );
		string[] modes = { "Small", "Medium", "Normal" };
		for ( int mode = 0; mode < 3; ++mode )
		{
			// Slider values 0, 1 and 2 pick Small, Medium and Normal, and each choice is saved at
			// once under Mode.
			Run( "slide Slider_Mode " + mode );
			Assert.Equal( modes[ mode ], Text( "Slider_Mode_Text" ) );
			Assert.Equal( mode, PlayerPrefs.GetInt( "Mode", -1 ) );
		}

		AudioSource music = GameObject.Find( "PersistentData" ).GetComponent< AudioSource >();
		// The music slider saves its value under Sound and stops or starts the music source on the
		// PersistentData object.
		Run( "slide Slider_Music 0" );
		Assert.Equal( ( 0, false ), ( PlayerPrefs.GetInt( "Sound", -1 ), music.isPlaying ) );
		Run( "slide Slider_Music 1" );
		Assert.Equal( ( 1, true ), ( PlayerPrefs.GetInt( "Sound", -1 ), music.isPlaying ) );
		Run( "slide Slider_Sound 0" );
		Assert.Equal( 0, PlayerPrefs.GetInt( "SoundFx", -1 ) );
	}

	[Fact]
	public void Menu_PlayShowsLoadingAndLoadsTheGame()
	{
		MB_Tests.Start();
		Run( "key" );
		Run( "wait 0.5" );
		// The Loading screen appears at once, and the level load is logged within 0.3 seconds.
		Run( "press OnButtonPlay_Play" );
		Assert.NotNull( GameObject.Find( "Loading" ) );
		Assert.Contains( "Level loaded: World01", MB_Tests.Output( () => Run( "wait 0.3" ) ) );
		Assert.NotNull( UnityEngine.Object.FindObjectOfType( typeof( MB_Game ) ) );
	}

	[Fact]
	public void Game_StartsWithTheChosenBoardAndGetReadyThenWaitsForATouch()
	{
		// Game types 0, 1 and 2 give boards of 4 by 4, 4 by 5 and 5 by 5, each filled with one
		// item per cell.
		int[,] sizes = { { 4, 4 }, { 4, 5 }, { 5, 5 } };
		MB_Game game = null;
		for ( int type = 0; type < 3; ++type )
		{
			game = MB_Tests.Play( (MB_Game.MB_GameType)type, false );
			Assert.Equal( ( sizes[ type, 0 ], sizes[ type, 1 ] ), ( game.m_width, game.m_heigh ) );
			Assert.Equal( game.m_width * game.m_heigh, MB_Tests.Items( game ).Count( item => item != null ) );
		}
		// GetReady appears while the game is in its start state and is gone once the state
		// changes. After settling and one more second, the game waits in its Init sub-state.
		MB_Tests.Until( () => GameObject.Find( "GetReady" ) != null );
		MB_Tests.Until( () => game.GetState() != MB_Game.MB_GameState.MB_GameStateStart );
		Assert.Null( GameObject.Find( "GetReady" ) );
		MB_Tests.Settle( game );
		Run( "wait 1" );
		Assert.Equal( ( MB_Game.MB_GameState.MB_GameStateWait, MB_Game.MB_GameStateSub.MB_GameStateSub_Init ), ( game.GetState(), game.GetStateSub() ) );
	}

	[Fact]
	public void Swipe_MovesARowOrAColumnWithWrapAround()
	{
		MB_Game game = MB_Tests.Play();
		MB_Tests.Place( game, 0, MB_ItemType.MB_ItemTypeNumber, 1 );
		MB_Tests.Place( game, 19, MB_ItemType.MB_ItemTypeNumber, 2 );
		MB_Tests.Settle( game );

		Tap( game, 19 );
		Run( "wait 0.1" );
		// Dragging right by 120 moves the 1 from cell 0 to cell 1.
		Swipe( game, 0, 120, 0 );
		Assert.Equal( "Blank Number_1", Names( game, 0, 1 ) );
		// Dragging left by 240 from cell 1 wraps around the five-cell row: 1 - 2 = -1, which
		// becomes cell 4.
		Swipe( game, 1, -240, 0 );
		Assert.Equal( "Blank Number_1", Names( game, 1, 4 ) );
		// Dragging cell 19 by -120 shifts its column, cells 4, 9, 14, 19 and 24, back one index.
		// The 2 moves from 19 to 14, and the 1 at 4 wraps to 24.
		Swipe( game, 19, 0, -120 );
		Assert.Equal( "Blank Blank Number_2 Number_1", Names( game, 4, 19, 14, 24 ) );

		// After the moves, each item's grid index must equal its slot and its position must match
		// that slot's grid position.
		MB_Item[] items = MB_Tests.Items( game );
		for ( int i = 0; i < items.Length; ++i )
		{
			Assert.Equal( i, items[ i ].m_gridIndex );
			Assert.Equal( game.GetGrid()[ i ].m_position.x, items[ i ].transform.position.x, 2 );
			Assert.Equal( game.GetGrid()[ i ].m_position.y, items[ i ].transform.position.y, 2 );
		}
	}

	[Fact]
	public void Numbers_ThatMakeTheTargetAreClearedAndScored()
	{
		MB_Game game = MB_Tests.Play();
		// PlacePair at cell 0 is expected to clear cells 0 and 1 and to score 1.
		MB_Tests.PlacePair( game, 0 );
		MB_Tests.Settle( game );
		Assert.Equal( "1", Text( "Score" ) );
		Assert.Equal( "Blank Blank", Names( game, 0, 1 ) );

		game = MB_Tests.Play();
		// Operation 1 is subtraction, as the switch later in this file shows. Each pair is first
		// and first minus target, whose difference is the target.
		game.ResetOperation( 1 );
		game.ResetResult();
		int target = Target();
		// first stays above zero even for a negative target. Target 7 gives the pair 8 and 1, and
		// target -3 gives 1 and 4.
		int first = target >= 0 ? target + 1 : 1;
		foreach ( int index in new int[] { 0, 10 } )
		{
			MB_Tests.Place( game, index, MB_ItemType.MB_ItemTypeNumber, first );
			MB_Tests.Place( game, index + 1, MB_ItemType.MB_ItemTypeNumber, first - target );
		}
		MB_Tests.Settle( game );
		// The two pairs score 12 in all, which is also shown as "12 Pts".
		Assert.Equal( "12", Text( "Score" ) );
		Assert.Equal( "12 Pts", Text( "ScoreAddTextT" ) );
	}

	[Fact]
	public void Bombs_ExplodeBesideAFlameAndAreDefusedByScissors_KeysFreeJailedItems()
	{
		MB_Game game = MB_Tests.Play();
		// The bomb at 12 beside the flame at 13 explodes and clears the 5 above it at cell 7. It
		// also clears the bomb at 11 and the key at 10, which sits beside 11 but not beside 12.
		// The 5 at cell 0 survives, and Sound_Game_01 plays.
		MB_Tests.Place( game, 12, MB_ItemType.MB_ItemTypeBomb );
		MB_Tests.Place( game, 13, MB_ItemType.MB_ItemTypeFlame );
		MB_Tests.Place( game, 7, MB_ItemType.MB_ItemTypeNumber, 5 );
		MB_Tests.Place( game, 11, MB_ItemType.MB_ItemTypeBomb );
		MB_Tests.Place( game, 10, MB_ItemType.MB_ItemTypeKey );
		MB_Tests.Place( game, 0, MB_ItemType.MB_ItemTypeNumber, 5 );
		Assert.Contains( "Sound play: Sound_Game_01", MB_Tests.Output( () => MB_Tests.Settle( game ) ) );
		Assert.Equal( "Blank Blank Blank Blank Blank Number_5", Names( game, 7, 10, 11, 12, 13, 0 ) );

		game = MB_Tests.Play();
		MB_Tests.Place( game, 12, MB_ItemType.MB_ItemTypeBomb );
		// Scissors beside the bomb defuse it: both items are cleared and the 5 above stays.
		MB_Tests.Place( game, 13, MB_ItemType.MB_ItemTypeScissors );
		MB_Tests.Place( game, 7, MB_ItemType.MB_ItemTypeNumber, 5 );
		MB_Tests.Settle( game );
		Assert.Equal( "Blank Blank Number_5", Names( game, 12, 13, 7 ) );

		game = MB_Tests.Play();
		// A key beside a jailed number frees it and is used up, while the number stays in place.
		MB_Tests.Place( game, 12, MB_ItemType.MB_ItemTypeNumber, 5 ).SetJailed( true );
		MB_Tests.Place( game, 13, MB_ItemType.MB_ItemTypeKey );
		MB_Tests.Settle( game );
		Assert.Equal( "Number_5 Blank", Names( game, 12, 13 ) );
		Assert.False( MB_Tests.Items( game )[ 12 ].GetJailed() );
	}

	[Fact]
	public void Taps_RecheckSwitchTheOperationAndPlayTheJoker_ResetCheckJails()
	{
		MB_Game game = MB_Tests.Play();
		MB_Tests.Place( game, 0, MB_ItemType.MB_ItemTypeRecheck );
		MB_Tests.Place( game, 2, MB_ItemType.MB_ItemTypeOperation, 0 );
		MB_Tests.Place( game, 4, MB_ItemType.MB_ItemTypeOperation, 1 );
		MB_Tests.Place( game, 12, MB_ItemType.MB_ItemTypeJoker );
		MB_Tests.Settle( game );

		// The Operation text is blanked first, so the match below proves that tapping the recheck
		// item wrote it again.
		GameObject.Find( "Operation" ).GetComponent< Text >().text = string.Empty;
		Tap( game, 0 );
		MB_Tests.Settle( game );
		Assert.Matches( "^\\. [+-] \\.  =  -?\\d+$", Text( "Operation" ) );
		Assert.Equal( "Blank", Names( game, 0 ) );

		// Starting from operation 1, tapping the operation item of value 0 switches to "+" and the
		// one of value 1 switches to "-".
		game.ResetOperation( 1 );
		Tap( game, 2 );
		MB_Tests.Settle( game );
		Assert.StartsWith( ". + .", Text( "Operation" ) );
		Tap( game, 4 );
		MB_Tests.Settle( game );
		Assert.StartsWith( ". - .", Text( "Operation" ) );

		// One frame after the joker is tapped, two items carry the joker action. Settling then
		// clears the joker and plays Sound_Game_06.
		Tap( game, 12 );
		Engine.Step();
		Assert.Equal( 2, MB_Tests.Items( game ).Count( item => item.GetAction() == MB_ItemAction.MB_ItemActionJoker ) );
		Assert.Contains( "Sound play: Sound_Game_06", MB_Tests.Output( () => MB_Tests.Settle( game ) ) );
		Assert.Equal( "Blank", Names( game, 12 ) );

		game = MB_Tests.Play();
		MB_Tests.Place( game, 0, MB_ItemType.MB_ItemTypeNumber, 1 );
		MB_Tests.Place( game, 24, MB_ItemType.MB_ItemTypeNumber, 1 );
		MB_Tests.Settle( game );
		GameObject.Find( "Operation" ).GetComponent< Text >().text = string.Empty;
		// OnResetCheck writes a new operation and puts the game in its check state, leaving
		// exactly one jailed number on the board.
		Run( "press OnResetCheck" );
		Assert.NotEmpty( Text( "Operation" ) );
		Assert.Equal( MB_Game.MB_GameState.MB_GameStateCheck, game.GetState() );
		Assert.Single( MB_Tests.Items( game ), item => item.GetJailed() && item.m_type == MB_ItemType.MB_ItemTypeNumber );
	}

	[Fact]
	public void GameOver_ShowsTheScoresAndSavesAHigherOne()
	{
		// With a saved best of 0, the single point becomes the new best. With 50, the best stays
		// 50. PlayerPrefs Score holds whichever is higher.
		foreach ( int best in new int[] { 0, 50 } )
		{
			MB_Game game = MB_Tests.Play();
			MB_PersistentData.m_instance.m_player.m_score = best;
			MB_Tests.PlacePair( game, 0 );
			MB_Tests.Settle( game );
			Assert.Equal( MB_Game.MB_GameState.MB_GameStateEnd, game.GetState() );
			Run( "wait 1" );
			// After a second the game-over menu has slid to x = 0.
			Assert.Equal( 0.0f, GameObject.Find( "MenuGameOver" ).transform.position.x );
			Assert.Equal( ( "1", "" + Math.Max( best, 1 ) ), ( Text( "GameOverScore" ), Text( "GameOverScoreHi" ) ) );
			Assert.Equal( Math.Max( best, 1 ), PlayerPrefs.GetInt( "Score", -1 ) );
		}
	}

	[Fact]
	public void Pause_IgnoresTouchesUntilItIsOff()
	{
		MB_Game game = MB_Tests.Play();
		MB_Tests.Place( game, 0, MB_ItemType.MB_ItemTypeNumber, 1 );
		MB_Tests.Place( game, 24, MB_ItemType.MB_ItemTypeNumber, 1 );
		MB_Tests.Settle( game );

		// While the game is paused, the swipe below leaves the 1 at cell 0.
		Run( "press OnPauseOn" );
		Run( "wait 1" );
		Assert.NotNull( GameObject.Find( "MenuPause" ) );
		Swipe( game, 0, 120, 0 );
		Run( "wait 1" );
		Assert.Equal( "Number_1", Names( game, 0 ) );

		Run( "press OnPauseOff" );
		Run( "wait 1" );
		Assert.Null( GameObject.Find( "MenuPause" ) );
		// After the pause is off, the same swipe moves the 1 to cell 1.
		Swipe( game, 0, 120, 0 );
		Assert.Equal( "Number_1", Names( game, 1 ) );
	}

	[Fact]
	public void Game_RestartsShowsAdsSavesSettingsAndGoesBackToTheMenus()
	{
		MB_Game game = MB_Tests.Play();
		// The first reset shows no advert and the second one does, leaving the ad count at
		// m_adsMax.
		Assert.DoesNotContain( "Advertisement shown", MB_Tests.Output( () => Run( "press OnResetAll" ) ) );
		Assert.Equal( MB_Game.MB_GameState.MB_GameStateStart, game.GetState() );
		Assert.Contains( "Advertisement shown", MB_Tests.Output( () => Run( "press OnResetAll" ) ) );
		Assert.Equal( MB_PersistentData.m_instance.m_adsMax, MB_PersistentData.m_instance.m_adsNb );

		// The in-game sliders and vibration button save the same keys as the menu versions.
		Run( "slide Slider_Music 0" );
		Assert.Equal( ( 0, false ), ( PlayerPrefs.GetInt( "Sound", -1 ), GameObject.Find( "PersistentData" ).GetComponent< AudioSource >().isPlaying ) );
		Run( "slide Slider_Sound 0" );
		Assert.Equal( 0, PlayerPrefs.GetInt( "SoundFx", -1 ) );
		Run( "press OnButtonVibration" );
		Assert.Equal( 0, PlayerPrefs.GetInt( "Vibration", -1 ) );

		// OnButtonMenu shows Loading at once. The menus then come back with no MB_Game left in the
		// scene.
		Run( "press OnButtonMenu" );
		Assert.NotNull( GameObject.Find( "Loading" ) );
		MB_Tests.Until( () => UnityEngine.Object.FindObjectOfType( typeof( MB_Menu ) ) != null );
		Assert.Null( UnityEngine.Object.FindObjectOfType( typeof( MB_Game ) ) );
	}
}
