/*
 * Stand-in for the engine's social platform, the sign-in and leaderboard service, which is not
 * rebuilt here. The local user always signs in. Reported scores are kept in memory for each board,
 * the best one for each user; LoadScores hands them back, best first, and ShowLeaderboardUI logs
 * each board's scores, best first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate( Action< bool > callback );
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			public string id { get { return "LocalUser"; } }

			public void Authenticate( Action< bool > callback )
			{
				callback( true );
			}
		}

		private class Score : IScore
		{
			public string userID { get; set; }
			public long value { get; set; }
		}

		private static readonly Dictionary< string, Dictionary< string, long > > m_boards = new Dictionary< string, Dictionary< string, long > >();

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore( long score, string board, Action< bool > callback )
		{
			long best;
			if ( !m_boards.ContainsKey( board ) )
			{
				m_boards[ board ] = new Dictionary< string, long >();
			}
			if ( !m_boards[ board ].TryGetValue( localUser.id, out best ) || score > best )
			{
				m_boards[ board ][ localUser.id ] = score;
			}
			callback( true );
		}

		public static void LoadScores( string board, Action< IScore[] > callback )
		{
			callback( Scores( board ) );
		}

		private static IScore[] Scores( string board )
		{
			Dictionary< string, long > scores;
			if ( !m_boards.TryGetValue( board, out scores ) )
			{
				return new IScore[ 0 ];
			}
			return scores.OrderByDescending( score => score.Value ).Select( score => (IScore)new Score { userID = score.Key, value = score.Value } ).ToArray();
		}

		public static void ShowLeaderboardUI()
		{
			foreach ( string board in m_boards.Keys )
			{
				Debug.Log( "Leaderboard " + board + ": " + string.Join( ", ", Scores( board ).Select( score => score.userID + " " + score.value ) ) );
			}
		}
	}
}
