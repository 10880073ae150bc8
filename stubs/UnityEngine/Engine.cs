/*
 * Stand-in for the Unity engine: the frame loop, time, input, screen, camera, 2D physics and the
 * application, written from how the scripts call them. Engine is the host's entry: it registers
 * the levels, loads the first, sets each frame's input and steps the frames as the engine runs
 * them: Awake when an object enters the level, Start before a behaviour's first Update, Update for
 * active objects, then OnGUI; destroys and level loads take effect at the end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		public const float m_step = 1.0f / 60.0f;
		internal static List< GameObject > m_objects = new List< GameObject >();
		internal static List< KeyValuePair< Object, float > > m_destroys = new List< KeyValuePair< Object, float > >();
		internal static List< KeyValuePair< string, bool > > m_loads = new List< KeyValuePair< string, bool > >();
		private static Dictionary< string, Action > m_levels = new Dictionary< string, Action >();
		// Behaviours waiting for their Awake while a level is laid out; null when Awake runs at once
		private static List< MonoBehaviour > m_awakes;

		public static void RegisterLevel( string name, Action layout )
		{
			m_levels[ name ] = layout;
		}

		// Drops every object, kept ones too, then loads the first level
		public static void Start( string level )
		{
			foreach ( GameObject gameObject in m_objects.ToList() )
			{
				Drop( gameObject );
			}
			m_destroys.Clear();
			m_loads.Clear();
			Time.realtimeSinceStartup = 0.0f;
			SetInput();
			Load( level, false );
		}

		// What the input holds for the next frame
		public static void SetInput( Touch[] touches = null, bool anyKeyDown = false, bool mouseDown = false, Vector3 mousePosition = new Vector3() )
		{
			Input.touches = touches ?? new Touch[ 0 ];
			Input.anyKeyDown = anyKeyDown;
			Input.m_mouseDown = mouseDown;
			Input.mousePosition = mousePosition;
		}

		public static void Step( int frames = 1 )
		{
			for ( int frame = 0; frame < frames; ++frame )
			{
				Time.deltaTime = m_step;
				Time.realtimeSinceStartup += m_step;
				foreach ( MonoBehaviour behaviour in Active() )
				{
					if ( !behaviour.m_started && behaviour.gameObject.activeInHierarchy )
					{
						behaviour.m_started = true;
						Call( behaviour, "Start" );
					}
				}
				Run( "Update" );
				GUI.m_draws.Clear();
				GUI.color = Color.white;
				GUI.matrix = Matrix4x4.identity;
				Run( "OnGUI" );

				// End of the frame
				foreach ( KeyValuePair< Object, float > destroy in m_destroys.Where( destroy => destroy.Value <= Time.realtimeSinceStartup ).ToList() )
				{
					m_destroys.Remove( destroy );
					Destroy( destroy.Key );
				}
				List< KeyValuePair< string, bool > > loads = m_loads.ToList();
				m_loads.Clear();
				foreach ( KeyValuePair< string, bool > load in loads )
				{
					Load( load.Key, load.Value );
				}
				SetInput();
			}
		}

		private static List< MonoBehaviour > Active()
		{
			return Object.FindObjectsOfType( typeof( MonoBehaviour ) ).Cast< MonoBehaviour >().ToList();
		}

		private static void Run( string method )
		{
			foreach ( MonoBehaviour behaviour in Active() )
			{
				if ( behaviour.m_started && behaviour.gameObject.activeInHierarchy )
				{
					Call( behaviour, method );
				}
			}
		}

		private static void Call( MonoBehaviour behaviour, string method )
		{
			MethodInfo info = behaviour.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
			try
			{
				info?.Invoke( behaviour, null );
			}
			catch ( TargetInvocationException e )
			{
				ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
			}
		}

		internal static void Awake( MonoBehaviour behaviour )
		{
			if ( (object)behaviour == null )
			{
				return;
			}
			if ( m_awakes != null )
			{
				m_awakes.Add( behaviour );
			}
			else
			{
				Call( behaviour, "Awake" );
			}
		}

		private static void Load( string level, bool additive )
		{
			if ( !additive )
			{
				foreach ( GameObject gameObject in m_objects.Where( gameObject => !gameObject.transform.root.gameObject.m_keep ).ToList() )
				{
					Drop( gameObject );
				}
			}
			m_awakes = new List< MonoBehaviour >();
			m_levels[ level ]();
			List< MonoBehaviour > awakes = m_awakes;
			m_awakes = null;
			awakes.ForEach( Awake );
			Debug.Log( "Level loaded: " + level );
		}

		// Lays out an object that stays out of the level and gets no Awake, as a prefab
		internal static GameObject Asset( Func< GameObject > layout )
		{
			List< MonoBehaviour > awakes = m_awakes;
			int count = m_objects.Count;
			m_awakes = new List< MonoBehaviour >();
			GameObject asset = layout();
			m_objects.RemoveRange( count, m_objects.Count - count );
			m_awakes = awakes;
			return asset;
		}

		private static void Destroy( Object obj )
		{
			GameObject gameObject = obj as GameObject;
			if ( gameObject == null )
			{
				Component component = obj as Component;
				component?.gameObject.m_components.Remove( component );
				obj.m_destroyed = true;
				return;
			}
			gameObject.transform.SetParent( null );
			Drop( gameObject );
		}

		private static void Drop( GameObject gameObject )
		{
			foreach ( Transform child in gameObject.transform.m_children )
			{
				Drop( child.gameObject );
			}
			gameObject.m_components.ForEach( component => component.m_destroyed = true );
			gameObject.m_destroyed = true;
			m_objects.Remove( gameObject );
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float realtimeSinceStartup;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static bool m_mouseDown;
		public static Touch[] touches = new Touch[ 0 ];
		public static bool anyKeyDown;
		public static Vector3 mousePosition;

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch( int index )
		{
			return touches[ index ];
		}
		public static bool GetMouseButtonDown( int button )
		{
			return button == 0 && m_mouseDown;
		}
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
	}

	public enum SystemLanguage
	{
		Dutch,
		English,
		French,
		German,
		Italian,
		Portuguese,
		Russian,
		Spanish,
		Unknown,
	}

	public static class Application
	{
		public static string version { get { return typeof( Application ).Assembly.GetName().Version.ToString( 3 ); } }

		// The language of the current culture, by its English name
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string name = new CultureInfo( CultureInfo.CurrentCulture.TwoLetterISOLanguageName ).EnglishName;
				return Enum.TryParse( name, out language ) ? language : SystemLanguage.Unknown;
			}
		}

		public static void LoadLevel( string name )
		{
			Engine.m_loads.Add( new KeyValuePair< string, bool >( name, false ) );
		}
		public static void LoadLevelAdditive( string name )
		{
			Engine.m_loads.Add( new KeyValuePair< string, bool >( name, true ) );
		}
	}

	public static class Debug
	{
		public static void Log( object message )
		{
			Console.WriteLine( message );
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Debug.Log( "Vibrate" );
		}
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	// One screen pixel is one world unit, the screen's centre on the camera's position
	public class Camera : MonoBehaviour
	{
		public float farClipPlane = 1000.0f;

		public static Camera main { get { return FindObjectOfType( typeof( Camera ) ) as Camera; } }

		public Vector3 ScreenToWorldPoint( Vector3 position )
		{
			Vector3 camera = transform.position;
			return new Vector3( position.x - Screen.width / 2.0f + camera.x, position.y - Screen.height / 2.0f + camera.y, camera.z + position.z );
		}
		public Ray ScreenPointToRay( Vector3 position )
		{
			Ray ray = new Ray();
			ray.origin = ScreenToWorldPoint( new Vector3( position.x, position.y, 0.0f ) );
			return ray;
		}
	}

	// A box of size centred on its object's position
	public class Collider2D : Component
	{
		public Vector2 size = new Vector2( 1.0f, 1.0f );
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		// A point test at the origin against the boxes of the active colliders
		public static RaycastHit2D Raycast( Vector2 origin, Vector2 direction, float distance )
		{
			RaycastHit2D hit = new RaycastHit2D();
			foreach ( Collider2D collider in Object.FindObjectsOfType( typeof( Collider2D ) ) )
			{
				Vector2 centre = collider.transform.position;
				if ( new Rect( centre.x - collider.size.x / 2.0f, centre.y - collider.size.y / 2.0f, collider.size.x, collider.size.y ).Contains( origin ) )
				{
					hit.collider = collider;
					break;
				}
			}
			return hit;
		}
	}
}
