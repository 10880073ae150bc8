/*
 * Checks single game components one at a time: the screen-scaling and GUI drawing helpers, the
 * colour fade, the frame counter, touch handling, board items and the persistent settings object.
 * Most tests build a small scene with MB_Tests.Load or MB_Tests.Start and advance frames with
 * Engine.Step. They then read back the draw calls recorded in GUI.m_draws, component fields or
 * PlayerPrefs, or the log text captured by MB_Tests.Output. The screen is 720 by 1280 unless a
 * test changes it, and such a test puts the size back in a finally block so later tests see the
 * same screen.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MB_ComponentTests
{
	/// <summary>
	/// Treats p as the homogeneous point (x, y, 0, 1) and returns a single row of the product: row
	/// 0 gives the new x and row 1 gives the new y. Column 2 is skipped because z is zero.
	/// </summary>
	private static float Transform( Matrix4x4 m, Vector2 p, int row )
	{
		return m[ row, 0 ] * p.x + m[ row, 1 ] * p.y + m[ row, 3 ];
	}

	[Fact]
	public void Misc_ScalesDimensionsToTheScreenAndBack()
	{
		// This is half of the usual 720 by 1280, so every expected rect below is the input halved
		// or the scaled rect doubled.
		Screen.width = 360;
		Screen.height = 640;
		try
		{
			Rect scaled = MB_Misc.GetDimension( new Rect( 72, 128, 720, 1280 ) );
			// (72, 128, 720, 1280) at half scale becomes (36, 64, 360, 640), and GetDimensionInv
			// must turn that back into the original rect.
			MB_Tests.Near( new Rect( 36, 64, 360, 640 ), scaled );
			MB_Tests.Near( new Rect( 72, 128, 720, 1280 ), MB_Misc.GetDimensionInv( scaled ) );
			// The expected rect is the scaled position (36, 64) moved back by the (20, 20) offset
			// at half scale, 10 each way, giving (26, 54). The offset has zero size, so the size
			// stays 360 by 640.
			MB_Tests.Near( new Rect( 26, 54, 360, 640 ), MB_Misc.UpdateDimension( new Rect( 72, 128, 720, 1280 ), new Rect( 20, 20, 0, 0 ) ) );
		}
		finally
		{
			// Restored even if an assert fails, because other tests, such as the fade's
			// full-screen rect, expect 720 by 1280.
			Screen.width = 720;
			Screen.height = 1280;
		}
	}

	[Fact]
	public void Misc_FindsAChildByName()
	{
		MB_Tests.Load( () => { } );
		GameObject parent = new GameObject( "Parent" );
		GameObject child = new GameObject( "Child" );
		child.transform.SetParent( parent.transform );
		Assert.Same( child, MB_Misc.FindChildByName( parent.transform, "Child" ) );
		// A name that no child has gives null rather than an exception.
		Assert.Null( MB_Misc.FindChildByName( parent.transform, "Other" ) );
	}

	[Fact]
	public void Misc_DrawsTextWithItsShadowAndRestoresTheStyle()
	{
		GUIStyle style = new GUIStyle();
		// Emptied so that index 0 below is the first draw made by this call.
		GUI.m_draws.Clear();
		// With the shadow flag on, the text is drawn twice. The first draw uses the shadow colour
		// at the rect moved by (2, 3), which gives (12, 23). The second uses the main colour at
		// the original rect.
		MB_Misc.DrawText( new Rect( 10, 20, 100, 30 ), "Hi", style, true, 2, 3, Color.green, Color.black, TextAnchor.MiddleCenter, Vector3.one );

		Assert.Equal( new[] { "Hi", "Hi" }, GUI.m_draws.Select( draw => draw.text ) );
		Assert.Equal( new Rect( 12, 23, 100, 30 ), GUI.m_draws[ 0 ].rect );
		Assert.Equal( Color.black, GUI.m_draws[ 0 ].color );
		Assert.Equal( new Rect( 10, 20, 100, 30 ), GUI.m_draws[ 1 ].rect );
		Assert.Equal( Color.green, GUI.m_draws[ 1 ].color );
		// The style passed in must come back with its default white colour and UpperLeft
		// alignment, and GUI.matrix must be back to identity, so the call leaves no drawing state
		// behind.
		Assert.Equal( Color.white, style.normal.textColor );
		Assert.Equal( TextAnchor.UpperLeft, style.alignment );
		Assert.Equal( Matrix4x4.identity, GUI.matrix );
	}

	[Fact]
	public void Misc_DrawsTextAndTexturesRotatedAboutThePoint()
	{
		// Two text draws with different offsets and one texture draw, each turned 90 degrees.
		// Their matrices are read back from GUI.m_draws in this order.
		GUI.m_draws.Clear();
		MB_Misc.DrawTextRotation( new Rect( 100, 200, 50, 50 ), new Rect( 10, 0, 0, 0 ), 90, "Turn", new GUIStyle() );
		MB_Misc.DrawTextureRotation( new Rect( 100, 200, 50, 50 ), new Rect( 0, 0, 0, 0 ), 90, new Texture2D( 1, 1 ) );
		MB_Misc.DrawTextRotation( new Rect( 100, 200, 50, 50 ), new Rect( 10, 20, 0, 0 ), 90, "Turn", new GUIStyle() );

		// Expected pivots. The text pivot is the rect corner minus the offset: (100 - 10, 200 - 0)
		// and (100 - 10, 200 - 20). The texture turns about the centre of its 50 by 50 rect: (100
		// + 25, 200 + 25).
		Vector2[] pivots = { new Vector2( 90, 200 ), new Vector2( 125, 225 ), new Vector2( 90, 180 ) };
		// Each recorded matrix must leave its pivot fixed. For the 90 degree turn, a point 10 to
		// the right of the pivot must land 10 below it, in screen coordinates where y grows
		// downward.
		for ( int i = 0; i < 3; ++i )
		{
			Matrix4x4 m = GUI.m_draws[ i ].matrix;
			Assert.Equal( pivots[ i ].x, Transform( m, pivots[ i ], 0 ), 3 );
			Assert.Equal( pivots[ i ].y, Transform( m, pivots[ i ], 1 ), 3 );
			Vector2 right = new Vector2( pivots[ i ].x + 10, pivots[ i ].y );
			Assert.Equal( pivots[ i ].x, Transform( m, right, 0 ), 3 );
			Assert.Equal( pivots[ i ].y + 10, Transform( m, right, 1 ), 3 );
			// GUI.matrix itself must have no rotation or shift left once the calls return.
			Assert.Equal( 1.0f, GUI.matrix.m00, 3 );
			Assert.Equal( 0.0f, GUI.matrix.m01, 3 );
			Assert.Equal( 0.0f, GUI.matrix.m03, 3 );
		}
		// The texture is drawn at its own rect. The second text is drawn at its rect moved back by
		// its (10, 20) offset.
		MB_Tests.Near( new Rect( 100, 200, 50, 50 ), GUI.m_draws[ 1 ].rect );
		MB_Tests.Near( new Rect( 90, 180, 50, 50 ), GUI.m_draws[ 2 ].rect );
	}

	[Fact]
	public void Fade_ClimbsThenFallsAndSwitchesItselfOff_OrClearsWhenSwitchedOff()
	{
		MB_Fade fade = null;
		MB_Tests.Load( () => fade = new GameObject( "Fade", typeof( MB_Fade ) ).GetComponent< MB_Fade >() );
		// A red fade of 0.5 is switched on. The loop below shows it climbing to full alpha, then
		// falling and switching itself off, all within 65 frames.
		fade.SetState( MB_Fade.MB_FadeType.MB_FadeColor, true, new Color( 1, 0, 0 ), 0.5f );

		float top = 0.0f;
		int halfWays = 0;
		for ( int frame = 0; frame < 65; ++frame )
		{
			Engine.Step();
			halfWays += fade.GetHalfWay() ? 1 : 0;
			if ( GUI.m_draws.Count > 0 )
			{
				// Every frame's draw must keep the chosen red and change only alpha, and it must
				// cover the whole 720 by 1280 screen.
				Assert.Equal( new Color( 1, 0, 0, GUI.m_draws[ 0 ].color.a ), GUI.m_draws[ 0 ].color );
				Assert.Equal( new Rect( 0, 0, 720, 1280 ), GUI.m_draws[ 0 ].rect );
				top = Math.Max( top, GUI.m_draws[ 0 ].color.a );
			}
		}
		Assert.Equal( 1.0f, top, 2 );
		// GetHalfWay must be true on exactly one frame of the whole run.
		Assert.Equal( 1, halfWays );
		Assert.False( fade.GetState() );
		// Once the fade has switched itself off, the last frame records no draw.
		Assert.Empty( GUI.m_draws );

		// Switching the fade off 10 frames into its climb stops drawing on the very next frame,
		// with no fall back down.
		fade.SetState( MB_Fade.MB_FadeType.MB_FadeColor, true, new Color( 1, 0, 0 ), 0.5f );
		Engine.Step( 10 );
		fade.SetState( MB_Fade.MB_FadeType.MB_FadeColor, false, new Color( 1, 0, 0 ), 0.5f );
		Engine.Step();
		Assert.Empty( GUI.m_draws );
	}

	[Fact]
	public void FPSCounter_CountsFramesPerSecondPastTheInterval()
	{
		MB_FPSCounter counter = null;
		MB_Tests.Load( () => counter = new GameObject( "FPS", typeof( MB_FPSCounter ) ).GetComponent< MB_FPSCounter >() );
		// After 100 frames no reading has been made yet, so GetFPS is still 0.
		Engine.Step( 100 );
		Assert.Equal( 0.0f, counter.GetFPS() );
		// Thirty more frames carry the counter past its interval. The rate read back is 60 to the
		// nearest whole number.
		Engine.Step( 30 );
		Assert.Equal( 60.0f, counter.GetFPS(), 0 );
		// The only draw is the rate cut to a whole number after "FPS:", in green.
		Assert.Equal( "FPS:" + (int)counter.GetFPS(), GUI.m_draws.Single().text );
		Assert.Equal( Color.green, GUI.m_draws.Single().color );
	}

	/// <summary>
	/// Builds a scene with a camera named Main Camera, an MB_Game on the same object as the
	/// MB_TouchPhase, and a 200 by 200 InputArea. It then calls Start directly once the scene is
	/// loaded.
	/// </summary>
	private static MB_TouchPhase TouchLevel()
	{
		MB_TouchPhase touch = null;
		MB_Tests.Load( () =>
		{
			new GameObject( "Main Camera", typeof( Camera ) );
			touch = new GameObject( "Game", typeof( MB_Game ), typeof( MB_TouchPhase ) ).GetComponent< MB_TouchPhase >();
			new GameObject( "InputArea", typeof( RectTransform ) ).GetComponent< RectTransform >().sizeDelta = new Vector2( 200, 200 );
		} );
		touch.Start();
		return touch;
	}

	[Fact]
	public void TouchPhase_LocksTheSwipeAndTellsAClick()
	{
		MB_TouchPhase touch = TouchLevel();
		touch.Touch_Movement( 0, Vector2.zero, TouchPhase.Began );
		touch.Touch_Movement( 0, new Vector2( 30, 30 ), TouchPhase.Moved );
		// A move of (30, 30) leans to neither axis, so the direction is not locked yet.
		Assert.Equal( MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Wait, touch.m_way );
		touch.Touch_Movement( 0, new Vector2( 40, 35 ), TouchPhase.Moved );
		// At (40, 35) x leads, and the swipe locks horizontal.
		Assert.Equal( MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz, touch.m_way );
		touch.Touch_Movement( 0, new Vector2( 10, 90 ), TouchPhase.Moved );
		// Once the swipe is locked horizontal, a later move to (10, 90) keeps only its x part,
		// (10, 0).
		Assert.Equal( new Vector2( 10, 0 ), touch.m_directionTouch );
		touch.Touch_Movement( 0, new Vector2( 10, 90 ), TouchPhase.Ended );
		// A touch that swiped is not counted as a click when it ends.
		Assert.False( touch.m_cliked );

		touch.Touch_Movement( 0, Vector2.zero, TouchPhase.Began );
		touch.Touch_Movement( 0, new Vector2( 10, 60 ), TouchPhase.Moved );
		// A fresh touch moving (10, 60), mostly along y, locks vertical.
		Assert.Equal( MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Vt, touch.m_way );

		// A touch that begins and ends at (50, 50) counts as a click.
		touch.Touch_Movement( 0, new Vector2( 50, 50 ), TouchPhase.Began );
		touch.Touch_Movement( 0, new Vector2( 50, 50 ), TouchPhase.Ended );
		Assert.True( touch.m_cliked );
		// The same tap 100 further right, at (150, 50), must not count as a click.
		touch.Touch_Movement( 0, new Vector2( 150, 50 ), TouchPhase.Began );
		touch.Touch_Movement( 0, new Vector2( 150, 50 ), TouchPhase.Ended );
		Assert.False( touch.m_cliked );
	}

	[Fact]
	public void TouchPhase_TellsWhichObjectIsTouched()
	{
		MB_TouchPhase touch = TouchLevel();
		GameObject target = new GameObject( "Game", typeof( Collider2D ) );
		// The target's 40 by 40 box around (100, 100) spans 80 to 120 on each axis. The press
		// below is the screen centre (360, 640) plus (110, 90), and it is expected to land inside
		// that box.
		target.transform.position = new Vector3( 100, 100, 0 );
		target.GetComponent< Collider2D >().size = new Vector2( 40, 40 );
		Touch press = new Touch();
		press.position = new Vector2( 360 + 110, 640 + 90 );
		Engine.SetInput( new[] { press } );
		Assert.True( touch.Touch_IsObjectTouched( target ) );
		Assert.True( touch.Touch_IsObjectTouched() );

		// The bare screen centre misses the box, so both forms of the check give false.
		press.position = new Vector2( 360, 640 );
		Engine.SetInput( new[] { press } );
		Assert.False( touch.Touch_IsObjectTouched( target ) );
		Assert.False( touch.Touch_IsObjectTouched() );
	}

	private static MB_Item ItemLevel()
	{
		MB_Item item = null;
		// Resources.Load reads Prefabs/Items_2D/Number_3.json into a GameObject, and the clone is
		// taken from it. Label and Text children are then added, and one frame is stepped before
		// the test uses the item.
		MB_Tests.Load( () => item = ( (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/Items_2D/Number_3" ) ) ).GetComponent< MB_Item >() );
		new GameObject( "Label", typeof( Image ) ).transform.SetParent( item.transform );
		new GameObject( "Text", typeof( Text ) ).transform.SetParent( item.transform );
		Engine.Step();
		return item;
	}

	[Fact]
	public void Item_PhasesEndInTheirDoneStatesAfterHalfASecond()
	{
		MB_Item item = ItemLevel();
		// Each phase must still hold after 20 frames and must have moved to the next enum value
		// after 32. The test relies on each phase's done state following it directly in
		// MB_ItemState, with the item back at full alpha.
		MB_ItemState[] phases = { MB_ItemState.MB_ItemStateDestroy, MB_ItemState.MB_ItemStateRebirth, MB_ItemState.MB_ItemStateWait };
		foreach ( MB_ItemState phase in phases )
		{
			item.SetState( phase );
			Engine.Step( 20 );
			Assert.Equal( phase, item.GetState() );
			Engine.Step( 12 );
			Assert.Equal( phase + 1, item.GetState() );
			Assert.Equal( 1.0f, item.GetColor().a );
		}
	}

	[Fact]
	public void Item_JailShowsFadesApartAndHoldsTheItemAtFourTenths()
	{
		MB_Item item = ItemLevel();
		Image jailed = item.transform.FindChild( "Jail" ).FindChild( "Jailed" ).GetComponent< Image >();
		Image imageJail = item.transform.FindChild( "Jail" ).FindChild( "ImageJail" ).GetComponent< Image >();

		// With false as the second argument, SetAlpha fades the item, its Label and its Text to
		// 0.3 but leaves the Jailed image at full alpha.
		item.SetAlpha( 0.3f, false );
		Assert.Equal( 0.3f, item.GetColor().a );
		Assert.Equal( 0.3f, item.transform.FindChild( "Label" ).GetComponent< Image >().color.a );
		Assert.Equal( 0.3f, item.transform.FindChild( "Text" ).GetComponent< Text >().color.a );
		Assert.Equal( 1.0f, jailed.color.a );
		// With the default second argument, alpha 1.0 sets the Jailed image to 0.8 and ImageJail
		// to 0.5.
		item.SetAlpha( 1.0f );
		Assert.Equal( 0.8f, jailed.color.a );
		Assert.Equal( 0.5f, imageJail.color.a );

		// Jailing enables both jail images. After one frame the item itself is held at alpha 0.4.
		item.SetJailed( true );
		Assert.True( item.GetJailed() && jailed.enabled && imageJail.enabled );
		Engine.Step();
		Assert.Equal( 0.4f, item.GetColor().a );
		// Unjailing clears the flag and disables both images again.
		item.SetJailed( false );
		Assert.False( item.GetJailed() || jailed.enabled || imageJail.enabled );
	}

	private static MB_PersistentData PersistentLevel()
	{
		// Starts the whole program and steps one frame before reading the static
		// MB_PersistentData.m_instance.
		MB_Tests.Start();
		Engine.Step();
		return MB_PersistentData.m_instance;
	}

	[Fact]
	public void PersistentData_SavesLoadsAndResetsThePrefs()
	{
		MB_PersistentData data = PersistentLevel();
		data.m_player.m_name = "Ann";
		data.m_player.m_score = 42;
		data.m_player.m_gameType = MB_Game.MB_GameType.MB_GameType4x5;
		data.m_settings.m_soundFx = false;
		data.SetLanguage( 3 );
		data.SavePrefs();
		// The player and settings are replaced with fresh objects before loading. The asserts can
		// then pass only if the values went through PlayerPrefs, which keeps them in
		// PlayerPrefs.json.
		data.m_player = new MB_PersistentData.MB_PlayerData();
		data.m_settings = new MB_PersistentData.MB_Settings();
		data.LoadPrefs();
		Assert.Equal( ( "Ann", 42, MB_Game.MB_GameType.MB_GameType4x5, 3 ), ( data.m_player.m_name, data.m_player.m_score, data.m_player.m_gameType, data.m_player.m_language ) );
		Assert.False( data.m_settings.m_soundFx );

		// SavePrefs(true) sets name, score, board type and sound back to their defaults ("Player",
		// 0, 4x4, sound on) but keeps language 3.
		data.SavePrefs( true );
		data.LoadPrefs();
		Assert.Equal( ( "Player", 0, MB_Game.MB_GameType.MB_GameType4x4, 3 ), ( data.m_player.m_name, data.m_player.m_score, data.m_player.m_gameType, data.m_player.m_language ) );
		Assert.True( data.m_settings.m_soundFx );
	}

	[Fact]
	public void PersistentData_PlaysASoundOnlyWhenItsFlagIsOn()
	{
		MB_PersistentData data = PersistentLevel();
		// Sound_Button_01 holds the button's AudioSource. Its isPlaying flag is set by Play and
		// cleared by Stop.
		AudioSource button = GameObject.Find( "Sound_Button_01" ).GetComponent< AudioSource >();
		data.m_settings.m_sound = true;
		data.m_settings.m_soundFx = false;
		// With m_soundFx off, the default call plays nothing, yet passing false plays the sound.
		// The second block shows that false makes the call follow m_sound instead of m_soundFx.
		data.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01 );
		Assert.False( button.isPlaying );
		data.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, false );
		Assert.True( button.isPlaying );

		button.Stop();
		data.m_settings.m_sound = false;
		data.m_settings.m_soundFx = true;
		data.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01, false );
		Assert.False( button.isPlaying );
		// AudioSource.Play logs "Sound play: " followed by the object's name, and Output captures
		// that line.
		Assert.Contains( "Sound play: Sound_Button_01", MB_Tests.Output( () => data.PlaySound( MB_PersistentData.MB_SoundType.MB_SoundType_Button_01 ) ) );
	}

	[Fact]
	public void PersistentData_TakesThePhoneLanguage()
	{
		MB_PersistentData data = PersistentLevel();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo( "fr-FR" );
			// French maps to 1 and Japanese to 0.
			Assert.Equal( 1, data.GetPhoneLanguage() );
			CultureInfo.CurrentCulture = new CultureInfo( "ja-JP" );
			Assert.Equal( 0, data.GetPhoneLanguage() );
		}
		finally
		{
			// CurrentCulture is put back even if an assert fails, so later code on this thread
			// sees the original culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PersistentData_VibratesOnlyWhenVibrationIsOn()
	{
		MB_PersistentData data = PersistentLevel();
		// Vibration starts switched on, so the first call logs "Vibrate".
		Assert.Contains( "Vibrate", MB_Tests.Output( data.PlayVibration ) );
		// ChangeVibration turns it off and stores 0 under the Vibration key, after which
		// PlayVibration logs nothing.
		data.ChangeVibration();
		Assert.Equal( 0, PlayerPrefs.GetInt( "Vibration", 1 ) );
		Assert.DoesNotContain( "Vibrate", MB_Tests.Output( data.PlayVibration ) );
	}
}
