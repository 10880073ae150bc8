/*
 * Stand-in for the Unity engine: the value types and maths that the scripts call, written from how
 * the scripts use them. Vectors, colours, rectangles and matrices do their plain arithmetic.
 */
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2( 0.0f, 0.0f ); } }

		public float SqrMagnitude()
		{
			return x * x + y * y;
		}
		public static float SqrMagnitude( Vector2 v )
		{
			return v.SqrMagnitude();
		}
		public static Vector2 ClampMagnitude( Vector2 v, float maxLength )
		{
			float sqr = v.SqrMagnitude();
			if ( sqr <= maxLength * maxLength )
			{
				return v;
			}
			return v * ( maxLength / (float)Math.Sqrt( sqr ) );
		}

		public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
		public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
		public static Vector2 operator *( Vector2 a, float f ) { return new Vector2( a.x * f, a.y * f ); }
		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0.0f ); }
		public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3( 0.0f, 0.0f, 0.0f ); } }
		public static Vector3 one { get { return new Vector3( 1.0f, 1.0f, 1.0f ); } }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator *( Vector3 a, float f ) { return new Vector3( a.x * f, a.y * f, a.z * f ); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b, float a = 1.0f )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color( 1.0f, 1.0f, 1.0f ); } }
		public static Color black { get { return new Color( 0.0f, 0.0f, 0.0f ); } }
		public static Color green { get { return new Color( 0.0f, 1.0f, 0.0f ); } }

		public static Color operator +( Color c, Color d ) { return new Color( c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a ); }
		public static Color operator -( Color c, Color d ) { return new Color( c.r - d.r, c.g - d.g, c.b - d.b, c.a - d.a ); }
		public static Color operator *( Color c, Color d ) { return new Color( c.r * d.r, c.g * d.g, c.b * d.b, c.a * d.a ); }
		public static Color operator *( Color c, float f ) { return new Color( c.r * f, c.g * f, c.b * f, c.a * f ); }
		public static Color operator /( Color c, float f ) { return new Color( c.r / f, c.g / f, c.b / f, c.a / f ); }
		/// <summary>
		/// Prints default float text of the current culture, unlike Unity, which shows each channel
		/// with three decimals.
		/// </summary>
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32( byte r, byte g, byte b, byte a )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color( Color32 c ) { return new Color( c.r / 255.0f, c.g / 255.0f, c.b / 255.0f, c.a / 255.0f ); }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect( float x, float y, float width, float height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public void Set( float x, float y, float width, float height )
		{
			this = new Rect( x, y, width, height );
		}
		public bool Contains( Vector2 point )
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
		/// <summary>
		/// Prints bare numbers, unlike Unity, which labels each value as x:, y:, width: and height:
		/// with two decimals.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ", " + width + ", " + height + ")"; }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w )
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion( 0.0f, 0.0f, 0.0f, 1.0f ); } }
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity { get { return TRS( Vector3.zero, Quaternion.identity, Vector3.one ); } }

		// Translation, then the rotation of the unit quaternion, then the scale, on column vectors
		public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = ( 1 - 2 * ( q.y * q.y + q.z * q.z ) ) * s.x;
			m.m01 = ( 2 * ( q.x * q.y - q.z * q.w ) ) * s.y;
			m.m02 = ( 2 * ( q.x * q.z + q.y * q.w ) ) * s.z;
			m.m10 = ( 2 * ( q.x * q.y + q.z * q.w ) ) * s.x;
			m.m11 = ( 1 - 2 * ( q.x * q.x + q.z * q.z ) ) * s.y;
			m.m12 = ( 2 * ( q.y * q.z - q.x * q.w ) ) * s.z;
			m.m20 = ( 2 * ( q.x * q.z - q.y * q.w ) ) * s.x;
			m.m21 = ( 2 * ( q.y * q.z + q.x * q.w ) ) * s.y;
			m.m22 = ( 1 - 2 * ( q.x * q.x + q.y * q.y ) ) * s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1.0f;
			return m;
		}

		public float this[ int row, int column ]
		{
			get { return (float)typeof( Matrix4x4 ).GetField( "m" + row + column ).GetValue( this ); }
		}

		public static Matrix4x4 operator *( Matrix4x4 a, Matrix4x4 b )
		{
			object m = new Matrix4x4();
			for ( int i = 0; i < 4; ++i )
			{
				for ( int j = 0; j < 4; ++j )
				{
					float sum = 0.0f;
					for ( int k = 0; k < 4; ++k )
					{
						sum += a[ i, k ] * b[ k, j ];
					}
					typeof( Matrix4x4 ).GetField( "m" + i + j ).SetValue( m, sum );
				}
			}
			return (Matrix4x4)m;
		}
	}

	public static class Mathf
	{
		public static float Clamp01( float value ) { return Clamp( value, 0.0f, 1.0f ); }
		/// <summary>
		/// Math.Clamp throws ArgumentException when min exceeds max; Unity's Mathf.Clamp returns a
		/// bound instead.
		/// </summary>
		public static float Clamp( float value, float min, float max ) { return Math.Clamp( value, min, max ); }
		public static float Min( float a, float b ) { return Math.Min( a, b ); }
		public static float Max( float a, float b ) { return Math.Max( a, b ); }
		public static float Abs( float f ) { return Math.Abs( f ); }
	}

	public static class Random
	{
		private static System.Random m_random = new System.Random();

		// The maximum is excluded, as for the engine's whole-number Range
		public static int Range( int min, int max )
		{
			return max <= min ? min : m_random.Next( min, max );
		}
	}
}
