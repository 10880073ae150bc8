/*
 * Holds shared GUI helpers built on a 720×1280 reference layout. GetDimension scales
 * reference-space rectangles to the real screen, and GetDimensionInv maps them back. The drawing
 * helpers convert their positions through UpdateDimension and undo every change they make to the
 * GUI state before returning. FindChildByName looks up a direct child by name.
 */
using UnityEngine;

public class MB_Misc
{
	public enum MB_ScreenSize
	{
		MB_Small,
        MB_Medium,
        MB_Big,
    }
    /// <summary>
    /// The reference size, in pixels, against which every layout rectangle is written.
    /// </summary>
    public static Rect m_screenRect = new Rect( 0, 0, 720, 1280 );

    public static GameObject FindChildByName( Transform transform, string name )
    {
        // Checks direct children only and returns the first match, or null when no child has that
        // name.
        for ( int i = 0, c = transform.childCount; i < c; ++i )
        {
            var child = transform.GetChild( i );

            if ( child.gameObject.name == name )
            {
                return child.gameObject;
            }
        }
        return null;
    }

    public static Rect GetDimension( Rect position )
    {
        // Scales each axis by the screen-to-reference ratio: on a 1080×1920 screen, (360, 640,
        // 200, 200) becomes (540, 960, 300, 300).
        Rect result = new Rect(   position.x / m_screenRect.width * Screen.width,
                                  position.y / m_screenRect.height * Screen.height,
                                  position.width / m_screenRect.width * Screen.width,
                                  position.height / m_screenRect.height * Screen.height );
        return result;
    }
    public static Rect GetDimensionInv( Rect position )
    {
        Rect result = new Rect(   position.x / Screen.width * m_screenRect.width,
                                  position.y / Screen.height * m_screenRect.height,
                                  position.width / Screen.width * m_screenRect.width,
                                  position.height / Screen.height * m_screenRect.height );
        return result;
    }
    public static Rect UpdateDimension( Rect position )
    {
        return GetDimension( position );
    }
    public static Rect UpdateDimension( Rect position, Rect inside )
    {
        // Makes the position relative to the origin of the inside rectangle before scaling.
        position.x -= inside.x;
        position.y -= inside.y;
        return GetDimension( position );
    }

	public static void DrawText( Rect rect, string str, GUIStyle style, bool shadow, int decalX, int decalY, Color color, Color colorShadow, TextAnchor anchor, Vector3 scale )
	{
		// Preserve
		Rect shadowRect;
		Color backupColor = style.normal.textColor;
		TextAnchor backupAnchor = style.alignment;
		// The matrix, text colour and alignment are saved so they can be restored at the end,
		// leaving the shared style and GUI unchanged for later callers.
		Matrix4x4 backupMatrix = GUI.matrix;
		GUI.matrix = GUI.matrix * Matrix4x4.TRS( Vector3.zero, Quaternion.identity, scale );

		// Change alignment
		style.alignment = anchor;

		// Draw shadow?
		if ( shadow == true )
		{
			// Calculate position
			shadowRect = rect;
			shadowRect.x += decalX;
			shadowRect.y += decalY;

			// Draw
			style.normal.textColor = colorShadow;
			// The shadow is drawn first at the offset, so the main text lands on top of it.
			GUI.Label( shadowRect, str, style );
		}

		// Draw textLabel
		style.normal.textColor = color;
		GUI.Label( rect, str, style );

		// Restore
		style.alignment = backupAnchor;
		style.normal.textColor = backupColor;
		GUI.matrix = backupMatrix;
	}
	public static void DrawTextRotation( Rect position, Rect decal, float angle, string text, GUIStyle style )
	{
		Vector2 point;
		Rect result;
		
		// Initialize
		result = new Rect();
		
		// Init
		point.x = position.x - decal.x;
		// The pivot is the rectangle's top-left corner minus the offset, converted to screen
		// pixels.
		point.y = position.y - decal.y;
		
		// Adapt to screen ratio
		result.x = point.x;
		result.y = point.y;
		result = UpdateDimension( result );
		point.x = result.x;
		point.y = result.y;
		
		// Rotate GUI
		GUIUtility.RotateAroundPivot( angle, point );
		
		// Draw rotated text
		GUI.Label( UpdateDimension( position, decal ), text, style );

        // Restore GUI
        GUIUtility.RotateAroundPivot( -angle, point );
    }
	public static void DrawTextureRotation( Rect position, Rect decal, float angle, Texture2D texture )
	{
		Vector2 point;
		Rect result;
		
		// Initialize
		result = new Rect();
		
		// Init
		point.x = position.x + position.width / 2.0f - decal.x;
		// The pivot is the centre of the rectangle, so the texture spins in place.
		point.y = position.y + position.height / 2.0f - decal.y;
		
		// Adapt to screen
		result.x = point.x;
		result.y = point.y;
		result = UpdateDimension( result );
		point.x = result.x;
		point.y = result.y;
		
		// Set position
		result = position;
		result.width = position.width * Screen.height / m_screenRect.height;
		// Both sides use the height ratio only, so the texture keeps its proportions: on a
		// 1080×2340 screen, a 100×100 texture becomes about 183×183.
		result.height = position.height * Screen.height / m_screenRect.height;
		result.x = point.x - result.width / 2.0f;
		// Places the scaled texture so that it is centred on the pivot.
		result.y = point.y - result.height / 2.0f;
		
		// Rotate GUI
		GUIUtility.RotateAroundPivot( angle, point );
		
		// Draw rotated texture
		GUI.DrawTexture( result, texture );

        // Restore GUI
        GUIUtility.RotateAroundPivot( -angle, point );
    }
}
