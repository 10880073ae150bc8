/*
 * Stand-in for the Unity engine: immediate GUI, UI components, animation and rendering, written
 * from how the scripts call them. Nothing is rendered: each GUI draw is recorded for the frame with
 * its rectangle, colour and matrix, and the UI components hold their values.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct GUIDraw
	{
		public string text;
		public Texture2D texture;
		public Rect rect;
		public Color color;
		public Matrix4x4 matrix;
	}

	public static class GUI
	{
		public static readonly List< GUIDraw > m_draws = new List< GUIDraw >();
		public static int depth;
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>
		/// Records the draw for the frame and renders nothing, unlike Unity's GUI, which draws on
		/// screen.
		/// </summary>
		private static void Draw( Rect position, string text, Texture2D texture, Color tint )
		{
			GUIDraw draw = new GUIDraw();
			draw.text = text;
			draw.texture = texture;
			draw.rect = position;
			draw.color = tint * color;
			draw.matrix = matrix;
			m_draws.Add( draw );
		}

		public static void Label( Rect position, string text )
		{
			Draw( position, text, null, Color.white );
		}
		public static void Label( Rect position, string text, GUIStyle style )
		{
			Draw( position, text, null, style.normal.textColor );
		}
		public static void DrawTexture( Rect position, Texture2D image )
		{
			Draw( position, null, image, Color.white );
		}
	}

	public enum TextAnchor
	{
		UpperLeft,
		MiddleCenter,
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
	}

	public static class GUIUtility
	{
		// Rotates GUI.matrix by angle degrees about the pivot
		public static void RotateAroundPivot( float angle, Vector2 pivot )
		{
			double half = angle * Math.PI / 360.0;
			Quaternion rotation = new Quaternion( 0.0f, 0.0f, (float)Math.Sin( half ), (float)Math.Cos( half ) );
			GUI.matrix = Matrix4x4.TRS( pivot, rotation, Vector3.one ) * Matrix4x4.TRS( new Vector3( -pivot.x, -pivot.y, 0.0f ), Quaternion.identity, Vector3.one ) * GUI.matrix;
		}
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;

		public Texture2D( int width, int height )
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum WrapMode
	{
		Once = 1,
	}

	public class Animation : MonoBehaviour
	{
		public WrapMode wrapMode;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
		/// <summary>
		/// The clip name is ignored here; Unity plays the named clip.
		/// </summary>
		public void Play( string animation )
		{
			isPlaying = true;
		}
		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Material
	{
		public Color color = Color.white;

		/// <summary>
		/// Returns color whatever the property name, unlike Unity, which reads the named property.
		/// </summary>
		public Color GetColor( string name )
		{
			return color;
		}
	}

	public class MeshRenderer : Component
	{
		public Material material = new Material();
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class Image : MonoBehaviour
	{
		public Color color = Color.white;
		public bool enabled = true;
	}

	public class RawImage : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Slider : MonoBehaviour
	{
		public float value;
	}
}
