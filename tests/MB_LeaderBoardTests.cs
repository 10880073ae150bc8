/*
 * Checks that a finished game reports its high score to the leaderboard and the menu prints it,
 * and that starting keeps the higher of the saved and board scores.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class MB_LeaderBoardTests
{
	[Fact]
	public void GameOver_SendsTheHighScoreAndTheMenuShowsIt()
	{
		MB_Game game = MB_Tests.Play();
		MB_Tests.PlacePair( game, 0 );
		MB_Tests.Settle( game );

		IScore[] board = null;
		string name = MB_PersistentData.m_instance.m_leaderBoardName;
		// The next line reads board at once, so the callback must have run inside LoadScores.
		Social.LoadScores( name, scores => board = scores );
		Assert.Equal( ( "LocalUser", 1L ), ( board.Single().userID, board.Single().value ) );

		MB_Console.Run( "press OnButtonMenu" );
		MB_Tests.Until( () => UnityEngine.Object.FindObjectOfType( typeof( MB_Menu ) ) != null );
		MB_Console.Run( "wait 0.5" );
		Assert.Contains( "Leaderboard " + name + ": LocalUser 1", MB_Tests.Output( () => MB_Console.Run( "press OnButtonLeaderBoard" ) ) );
	}

	[Fact]
	public void Start_TakesAHigherScoreFromTheBoard()
	{
		Social.ReportScore( 500, "Start board", success => { } );
		// One saved score is below the board's 500 and one above, so Math.Max picks 500 first and
		// 900 second.
		foreach ( int saved in new int[] { 10, 900 } )
		{
			MB_Tests.Start();
			MB_PersistentData.m_instance.m_leaderBoardName = "Start board";
			PlayerPrefs.SetInt( "Score", saved );
			Engine.Step();
			Assert.Equal( Math.Max( saved, 500 ), MB_PersistentData.m_instance.m_player.m_score );
		}
	}
}
