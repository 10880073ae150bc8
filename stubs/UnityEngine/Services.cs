/*
 * Stand-in for the Unity engine: audio, resources, saved settings and the ad service, written from
 * how the scripts call them. Sounds are not heard: each Play and Stop is logged with the object's
 * name. The ad service is always ready and logs each ad it shows. Resources.Load reads the files of
 * src/Resources copied beside the program, and PlayerPrefs keeps its keys in a plain file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : MonoBehaviour
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
			Debug.Log( "Sound play: " + name );
		}
		public void Stop()
		{
			isPlaying = false;
			Debug.Log( "Sound stop: " + name );
		}
	}

	public static class Resources
	{
		// A prefab is PATH.json; any other file named PATH is a sound clip
		public static Object Load( string path )
		{
			string file = Path.Combine( AppContext.BaseDirectory, "Resources", path );
			string folder = Path.GetDirectoryName( file );
			if ( File.Exists( file + ".json" ) )
			{
				JsonElement prefab = JsonDocument.Parse( File.ReadAllText( file + ".json" ) ).RootElement;
				return Engine.Asset( () => Prefab( prefab ) );
			}
			if ( Directory.Exists( folder ) && Directory.GetFiles( folder, Path.GetFileName( file ) + ".*" ).Length > 0 )
			{
				AudioClip clip = new AudioClip();
				clip.name = Path.GetFileName( file );
				return clip;
			}
			return null;
		}

		// { "name": ..., "components": { "type name": { "field": value } }, "children": [ ... ] }
		private static GameObject Prefab( JsonElement prefab )
		{
			List< JsonProperty > components = prefab.GetProperty( "components" ).EnumerateObject().ToList();
			GameObject gameObject = new GameObject( prefab.GetProperty( "name" ).GetString(), components.Select( component => FindType( component.Name ) ).ToArray() );
			foreach ( JsonProperty component in components )
			{
				Component target = gameObject.GetComponent( FindType( component.Name ) );
				foreach ( JsonProperty value in component.Value.EnumerateObject() )
				{
					FieldInfo field = target.GetType().GetField( value.Name );
					field.SetValue( target, field.FieldType.IsEnum ? Enum.Parse( field.FieldType, value.Value.GetString() ) : value.Value.Deserialize( field.FieldType ) );
				}
			}
			JsonElement children;
			if ( prefab.TryGetProperty( "children", out children ) )
			{
				foreach ( JsonElement child in children.EnumerateArray() )
				{
					Prefab( child ).transform.SetParent( gameObject.transform );
				}
			}
			return gameObject;
		}

		private static Type FindType( string name )
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select( assembly => assembly.GetType( name ) ).First( type => type != null );
		}
	}

	public static class PlayerPrefs
	{
		private const string m_file = "PlayerPrefs.json";

		private static Dictionary< string, string > Read()
		{
			return File.Exists( m_file ) ? JsonSerializer.Deserialize< Dictionary< string, string > >( File.ReadAllText( m_file ) ) : new Dictionary< string, string >();
		}
		private static void Write( string key, string value )
		{
			Dictionary< string, string > keys = Read();
			keys[ key ] = value;
			File.WriteAllText( m_file, JsonSerializer.Serialize( keys ) );
		}

		public static void SetString( string key, string value )
		{
			Write( key, value );
		}
		public static void SetInt( string key, int value )
		{
			Write( key, value.ToString() );
		}
		public static string GetString( string key, string defaultValue )
		{
			string value;
			return Read().TryGetValue( key, out value ) ? value : defaultValue;
		}
		public static int GetInt( string key, int defaultValue )
		{
			string value;
			return Read().TryGetValue( key, out value ) ? int.Parse( value ) : defaultValue;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady()
		{
			return true;
		}
		public static void Show()
		{
			Debug.Log( "Advertisement shown" );
		}
	}
}
