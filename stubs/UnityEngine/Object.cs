/*
 * Stand-in for the Unity engine: objects, game objects, components and transforms, written from
 * how the scripts call them. Every game object made in the level is listed by Engine; Instantiate
 * copies an object with its children and components, and a destroyed object compares equal to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_name = string.Empty;
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public static bool operator ==( Object a, Object b )
		{
			bool aNull = (object)a == null || a.m_destroyed;
			bool bNull = (object)b == null || b.m_destroyed;
			return ( aNull || bNull ) ? ( aNull && bNull ) : ReferenceEquals( a, b );
		}
		public static bool operator !=( Object a, Object b ) { return !( a == b ); }
		public override bool Equals( object other ) { return this == ( other as Object ); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate( Object original )
		{
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)original;
			Dictionary< Object, Object > copies = new Dictionary< Object, Object >();
			GameObject copy = Copy( source, null, copies );
			copy.name = source.name + "(Clone)";
			copy.transform.position = source.transform.position;

			// References inside the copy point at the copy
			foreach ( Object made in copies.Values.ToList() )
			{
				for ( Type type = made.GetType(); type != typeof( Object ); type = type.BaseType )
				{
					foreach ( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					{
						Object value = field.GetValue( made ) as Object;
						if ( (object)value != null && copies.ContainsKey( value ) )
						{
							field.SetValue( made, copies[ value ] );
						}
					}
				}
			}
			foreach ( Object made in copies.Values )
			{
				// Awake runs for every copied behaviour even on an inactive copy, unlike Unity,
				// which waits until the object is first active.
				Engine.Awake( made as MonoBehaviour );
			}
			return component != null ? copies[ component ] : copy;
		}

		private static GameObject Copy( GameObject source, Transform parent, Dictionary< Object, Object > copies )
		{
			GameObject copy = new GameObject( source.name );
			copies[ source ] = copy;
			copy.m_activeSelf = source.m_activeSelf;
			copy.m_components.Clear();
			foreach ( Component component in source.m_components )
			{
				Component made = (Component)component.MemberwiseClone();
				made.m_started = false;
				copies[ component ] = made;
				copy.m_components.Add( made );
			}
			copy.transform.m_parent = null;
			copy.transform.m_children = new List< Transform >();
			if ( parent != null )
			{
				copy.transform.m_parent = parent;
				parent.m_children.Add( copy.transform );
			}
			foreach ( Transform child in source.transform.m_children )
			{
				Copy( child.gameObject, copy.transform, copies );
			}
			return copy;
		}

		public static void Destroy( Object obj, float t = 0.0f )
		{
			Engine.m_destroys.Add( new KeyValuePair< Object, float >( obj, Time.realtimeSinceStartup + t ) );
		}

		public static void DontDestroyOnLoad( Object target )
		{
			GameObject gameObject = target as GameObject ?? ( (Component)target ).gameObject;
			// Marks the root, so a call on a child keeps its whole tree; Unity keeps only root
			// objects and warns otherwise.
			gameObject.transform.root.gameObject.m_keep = true;
		}

		public static Object FindObjectOfType( Type type )
		{
			return FindObjectsOfType( type ).FirstOrDefault();
		}
		public static Object[] FindObjectsOfType( Type type )
		{
			// Searches components only, so typeof(GameObject) finds nothing, unlike Unity, which
			// returns active game objects.
			return Engine.m_objects.Where( gameObject => gameObject.activeInHierarchy ).SelectMany( gameObject => gameObject.m_components ).Where( type.IsInstanceOfType ).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List< Component > m_components = new List< Component >();
		internal bool m_activeSelf = true;
		internal bool m_keep;

		public GameObject( string name, params Type[] components )
		{
			this.name = name;
			m_components.Add( (Component)Activator.CreateInstance( components.Contains( typeof( RectTransform ) ) ? typeof( RectTransform ) : typeof( Transform ) ) );
			m_components[ 0 ].gameObject = this;
			Engine.m_objects.Add( this );
			foreach ( Type type in components.Where( type => !typeof( Transform ).IsAssignableFrom( type ) ) )
			{
				AddComponent( type );
			}
		}

		public Transform transform { get { return (Transform)m_components[ 0 ]; } }
		public bool activeInHierarchy { get { return m_activeSelf && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); } }

		public void SetActive( bool value )
		{
			// Only sets the flag: no OnEnable, OnDisable or first Awake runs, as they would in
			// Unity.
			m_activeSelf = value;
		}

		public Component AddComponent( Type type )
		{
			Component component = (Component)Activator.CreateInstance( type );
			component.gameObject = this;
			m_components.Add( component );
			Engine.Awake( component as MonoBehaviour );
			return component;
		}

		public Component GetComponent( Type type )
		{
			return m_components.FirstOrDefault( component => type.IsInstanceOfType( component ) );
		}
		public T GetComponent< T >()
		{
			return m_components.OfType< T >().FirstOrDefault();
		}

		public static GameObject Find( string name )
		{
			// Matches the whole name only; Unity also takes a path with slashes.
			return Engine.m_objects.FirstOrDefault( gameObject => gameObject.name == name && gameObject.activeInHierarchy );
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool m_started;

		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent< T >()
		{
			return gameObject.GetComponent< T >();
		}
		public T GetComponentInChildren< T >()
		{
			if ( !gameObject.activeInHierarchy )
			{
				return default( T );
			}
			T found = GetComponent< T >();
			for ( int i = 0; found == null && i < transform.childCount; ++i )
			{
				found = transform.GetChild( i ).GetComponentInChildren< T >();
			}
			return found;
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List< Transform > m_children = new List< Transform >();
		public Vector3 localPosition;

		public Transform parent { get { return m_parent; } }
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }

		public Vector3 position
		{
			// Adds local positions up the chain with no parent rotation or scale, which Unity
			// would apply.
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Transform GetChild( int index )
		{
			return m_children[ index ];
		}

		public Transform FindChild( string name )
		{
			return m_children.FirstOrDefault( child => child.name == name );
		}

		// Keeps the world position
		public void SetParent( Transform parent )
		{
			Vector3 world = position;
			if ( m_parent != null )
			{
				m_parent.m_children.Remove( this );
			}
			m_parent = parent;
			if ( parent != null )
			{
				parent.m_children.Add( this );
			}
			position = world;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		// Bottom left, top left, top right, bottom right of a rectangle of sizeDelta centred on the position
		public void GetWorldCorners( Vector3[] corners )
		{
			Vector3 centre = position;
			float w = sizeDelta.x / 2.0f;
			float h = sizeDelta.y / 2.0f;
			corners[ 0 ] = centre + new Vector3( -w, -h, 0.0f );
			corners[ 1 ] = centre + new Vector3( -w, h, 0.0f );
			corners[ 2 ] = centre + new Vector3( w, h, 0.0f );
			corners[ 3 ] = centre + new Vector3( w, -h, 0.0f );
		}
	}

	[AttributeUsage( AttributeTargets.Field )]
	public class HideInInspector : Attribute
	{
	}
}
