/*
 * The start: plays the host's part on the engine stand-in. It registers the levels, loads the
 * first, runs the frame loop at 60 frames a second and reads one command a line: wait S, key,
 * tap X Y, swipe X1 Y1 X2 Y2, press METHOD [N], slide NAME VALUE, quit. After each command it
 * prints what the screen shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no state beyond m_sliders; each command acts on whatever level the engine holds at that
/// moment.
/// </summary>
public static class MB_Console
{
	// The handler each level wires its sliders to
	private static readonly Dictionary< string, string > m_sliders = new Dictionary< string, string >
	{
		{ "Slider_Mode", "OnButtonMode" },
		{ "Slider_Music", "OnButtonMusic" },
		{ "Slider_Sound", "OnButtonSound" },
	};

	public static void Main()
	{
		// Must come before Start, which looks the first level up by name among the registered
		// ones.
		MB_Levels.Register();
		Engine.Start( MB_Levels.m_firstLevel );
		Show();
		string line;
		// Stops at end of input or at a line that is "quit" once trimmed; blank lines neither step
		// the engine nor print the screen.
		while ( ( line = Console.ReadLine() ) != null && line.Trim() != "quit" )
		{
			if ( line.Trim().Length > 0 )
			{
				Run( line );
				Show();
			}
		}
	}

	public static void Run( string line )
	{
		string[] words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		// numbers[i] holds words[i + 1], read the same in every locale; a word that is not a
		// number gives 0, so "tap a 5" taps at (0, 5).
		float[] numbers = words.Skip( 1 ).Select( word => { float n; return float.TryParse( word, NumberStyles.Float, CultureInfo.InvariantCulture, out n ) ? n : 0.0f; } ).ToArray();
		switch ( words[ 0 ] )
		{
			case "wait":
				// Seconds become whole frames: "wait 2" steps 120 frames, and "wait 0.01" rounds
				// 0.6 up to one frame.
				Engine.Step( (int)Math.Round( numbers[ 0 ] / Engine.m_step ) );
				break;
			case "key":
				// The key lasts one frame, as Step clears the input at the end of each frame.
				Engine.SetInput( null, true );
				Engine.Step();
				break;
			case "tap":
				Touch( TouchPhase.Began, numbers[ 0 ], numbers[ 1 ] );
				Touch( TouchPhase.Ended, numbers[ 0 ], numbers[ 1 ] );
				break;
			case "swipe":
				Touch( TouchPhase.Began, numbers[ 0 ], numbers[ 1 ] );
				// Twelve frames in all: "swipe 0 0 100 0" moves through x 10, 20 up to 100, then
				// ends at 100.
				for ( int i = 1; i <= 10; ++i )
				{
					Touch( TouchPhase.Moved, numbers[ 0 ] + ( numbers[ 2 ] - numbers[ 0 ] ) * i / 10.0f, numbers[ 1 ] + ( numbers[ 3 ] - numbers[ 1 ] ) * i / 10.0f );
				}
				Touch( TouchPhase.Ended, numbers[ 2 ], numbers[ 3 ] );
				break;
			case "press":
				Press( words[ 1 ], words.Length > 2 ? new object[] { int.Parse( words[ 2 ] ) } : new object[ 0 ] );
				break;
			case "slide":
				GameObject slider = GameObject.Find( words[ 1 ] );
				if ( slider == null || slider.GetComponent< Slider >() == null || !m_sliders.ContainsKey( words[ 1 ] ) )
				{
					Console.WriteLine( "No slider " + words[ 1 ] + " on the screen" );
					break;
				}
				// Set before the handler runs so that the handler reads the new value.
				slider.GetComponent< Slider >().value = numbers[ 1 ];
				Press( m_sliders[ words[ 1 ] ], new object[ 0 ] );
				break;
			default:
				Console.WriteLine( "Commands: wait S, key, tap X Y, swipe X1 Y1 X2 Y2, press METHOD [N], slide NAME VALUE, quit" );
				break;
		}
	}

	private static void Touch( TouchPhase phase, float x, float y )
	{
		Touch touch = new Touch();
		touch.phase = phase;
		touch.position = new Vector2( x, y );
		Engine.SetInput( new Touch[] { touch } );
		Engine.Step();
	}

	// Calls the public method on the active behaviour that has it, as a button's click event does
	private static void Press( string method, object[] arguments )
	{
		// Tried in this order, so a method on both MB_Menu and MB_Game goes to the menu while one
		// is active.
		foreach ( Type type in new Type[] { typeof( MB_Menu ), typeof( MB_Game ), typeof( MB_PersistentData ) } )
		{
			UnityEngine.Object target = UnityEngine.Object.FindObjectOfType( type );
			// The argument types pick the overload: "press X" finds only a public X with no
			// parameters, and "press X 3" only X(int).
			MethodInfo info = type.GetMethod( method, arguments.Select( argument => argument.GetType() ).ToArray() );
			if ( target != null && info != null )
			{
				info.Invoke( target, arguments );
				return;
			}
		}
		Console.WriteLine( "No button calls " + method );
	}

	public static void Show()
	{
		Console.WriteLine( "--- " + Time.realtimeSinceStartup.ToString( "0.00", CultureInfo.InvariantCulture ) + " s" );
		// Only active objects count, so boards parked off screen are listed too.
		IEnumerable< Transform > boards = UnityEngine.Object.FindObjectsOfType( typeof( Transform ) ).Cast< Transform >().Where( shown => shown.name.StartsWith( "Menu" ) || shown.name == "GetReady" || shown.name == "SplashScreen" );
		Console.WriteLine( "shown: " + string.Join( ", ", boards.Select( shown => shown.name ) ) );
		foreach ( Text text in UnityEngine.Object.FindObjectsOfType( typeof( Text ) ) )
		{
			Console.WriteLine( "text " + text.name + ": " + text.text );
		}
		foreach ( Slider slider in UnityEngine.Object.FindObjectsOfType( typeof( Slider ) ) )
		{
			Console.WriteLine( "slider " + slider.name + ": " + slider.value );
		}
		// Holds only the last stepped frame's draws, as the engine empties the list before each
		// OnGUI pass.
		foreach ( GUIDraw draw in GUI.m_draws )
		{
			Console.WriteLine( "drawn: " + ( draw.text ?? "texture" ) + " at " + draw.rect + " in " + draw.color );
		}

		MB_Game game = UnityEngine.Object.FindObjectOfType( typeof( MB_Game ) ) as MB_Game;
		// No board prints outside a game, or while its private m_items is still null.
		MB_Item[] items = game == null ? null : typeof( MB_Game ).GetField( "m_items", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( game ) as MB_Item[];
		if ( items == null )
		{
			return;
		}
		// Screen pixels: one world unit each, the screen's centre on the camera
		Vector3 camera = Camera.main.transform.position;
		MB_Game.MB_GameGrid[] grid = game.GetGrid();
		Console.WriteLine( "board, top row first, [jailed]:" );
		// Row r starts at item r × m_width; printing from the top row down puts row 0 last.
		for ( int row = game.m_heigh - 1; row >= 0; --row )
		{
			IEnumerable< MB_Item > cells = items.Skip( row * game.m_width ).Take( game.m_width );
			// With the camera at the origin, a cell at world y −100 prints as y 540 (−100 + 1280 /
			// 2).
			Console.WriteLine( "  y " + ( grid[ row * game.m_width ].m_position.y + Screen.height / 2 - camera.y ) + ": " + string.Join( " ", cells.Select( item => item.GetJailed() ? "[" + item.name + "]" : item.name ) ) );
		}
		Console.WriteLine( "  x: " + string.Join( " ", grid.Take( game.m_width ).Select( cell => cell.m_position.x + Screen.width / 2 - camera.x ) ) );
	}
}
