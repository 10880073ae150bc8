/*
 * What the tests share: a level of a test's own or the game's levels as the start lays them out,
 * the console's output, and the board of a game in play.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public static class MB_Tests
{
	// Lays out a level of the test's own, with no saved settings, and loads it
	public static void Load( Action layout )
	{
		File.Delete( "PlayerPrefs.json" );
		Engine.RegisterLevel( "Test", layout );
		Engine.Start( "Test" );
	}

	// The game's first level, with no saved settings and a leaderboard of its own
	public static void Start()
	{
		File.Delete( "PlayerPrefs.json" );
		MB_Levels.Register();
		Engine.Start( MB_Levels.m_firstLevel );
		MB_PersistentData.m_instance.m_leaderBoardName = Guid.NewGuid().ToString();
	}

	public static void Near( Rect expected, Rect actual )
	{
		Assert.Equal( new float[] { expected.x, expected.y, expected.width, expected.height }, new float[] { actual.x, actual.y, actual.width, actual.height }, ( a, b ) => Math.Abs( a - b ) < 0.001f );
	}

	public static string Output( Action action )
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut( output );
		try
		{
			action();
		}
		finally
		{
			Console.SetOut( console );
		}
		return output.ToString();
	}

	public static void Until( Func< bool > done, int frames = 1200 )
	{
		for ( int i = 0; i < frames && !done(); ++i )
		{
			Engine.Step();
		}
		Assert.True( done() );
	}

	// From the splash to World01 through the menu; with blank, every item the game makes is Blank
	public static MB_Game Play( MB_Game.MB_GameType type = MB_Game.MB_GameType.MB_GameType5x5, bool blank = true )
	{
		Start();
		PlayerPrefs.SetInt( "Mode", (int)type );
		MB_Console.Run( "key" );
		MB_Console.Run( "wait 0.5" );
		MB_Console.Run( "press OnButtonPlay_Play" );
		Until( () => UnityEngine.Object.FindObjectOfType( typeof( MB_Game ) ) != null );
		MB_Game game = (MB_Game)UnityEngine.Object.FindObjectOfType( typeof( MB_Game ) );
		if ( blank )
		{
			MB_Item.RandomItem_Value[] none = new MB_Item.RandomItem_Value[ 9 ];
			for ( int i = 0; i < none.Length; ++i )
			{
				none[ i ] = new MB_Item.RandomItem_Value();
			}
			game.m_randomCreation = game.m_randomDefault = game.m_randomBomb = game.m_randomBombC = none;
		}
		Engine.Step();
		return game;
	}

	// Until the game waits for a touch or has ended the game
	public static void Settle( MB_Game game )
	{
		Until( () => ( game.GetState() == MB_Game.MB_GameState.MB_GameStateWait && game.GetStateSub() == MB_Game.MB_GameStateSub.MB_GameStateSub_Init ) || game.GetStateSub() == MB_Game.MB_GameStateSub.MB_GameStateSub_Loop && game.GetState() == MB_Game.MB_GameState.MB_GameStateEnd );
	}

	public static MB_Item[] Items( MB_Game game )
	{
		return (MB_Item[])typeof( MB_Game ).GetField( "m_items", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( game );
	}

	// Puts a new item of the prefab at that index of the board
	public static MB_Item Place( MB_Game game, int index, MB_ItemType type, int typeSub = 0 )
	{
		MB_Item item = game.Items_Load( type, typeSub );
		item.m_gridIndex = index;
		item.transform.position = game.GetGrid()[ index ].m_position;
		UnityEngine.Object.Destroy( Items( game )[ index ].gameObject );
		Items( game )[ index ] = item;
		return item;
	}

	// Two numbers, at the index and the next, that make the target by +
	public static void PlacePair( MB_Game game, int index )
	{
		game.ResetOperation( 0 );
		game.ResetResult();
		int target = int.Parse( GameObject.Find( "Operation" ).GetComponent< UnityEngine.UI.Text >().text.Split( '=' )[ 1 ] );
		Place( game, index, MB_ItemType.MB_ItemTypeNumber, Math.Min( 9, target - 1 ) );
		Place( game, index + 1, MB_ItemType.MB_ItemTypeNumber, target - Math.Min( 9, target - 1 ) );
	}

	// The screen pixel of a cell of the board
	public static Vector2 Cell( MB_Game game, int index )
	{
		return game.GetGrid()[ index ].m_position + new Vector3( Screen.width / 2, Screen.height / 2, 0 );
	}
}
