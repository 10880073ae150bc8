/*
 * Runs a timed full-screen fade that first rises to full opacity and then falls back. SetState
 * arms it, Update advances the timer from 0 to twice m_fadeTimerMax and derives the alpha from it,
 * and OnGUI draws the tinted background texture while the alpha is not zero. Callers read the
 * progress through GetWay, GetHalfWay and GetPercent. When the timer ends, Update disables the
 * fade again through SetState.
 */
using UnityEngine;

public class MB_Fade : MonoBehaviour
{
	public enum MB_FadeType
	{
		MB_FadeColor,
	}

	// PUBLIC properties
	public int m_depth = -1;
	public Texture2D m_fadeBackground;
	public float m_fadeTimerMax = 0.5f;
	public Color m_fadeColor = Color.white;
	
	// PRIVATE properties
	private MB_FadeType m_type;
	private float m_fadeAlpha;
	private float m_fadeTimer;
	private bool m_fadeEnabled;
	private bool m_fadeWayHalfWay = false;
	private Color m_colorStart = Color.white;
	private Color m_colorEnd = Color.white;
	private	Color m_color = Color.white;

	// Use this for initialization
	void Start()
	{
		m_colorStart = m_colorEnd = Color.white;
	}

	// FADE
	public bool GetState()
	{
		return m_fadeEnabled;
	}
	public void SetState( MB_FadeType type, bool enable, Color color, float timerMax, float timerStart = 0.0f )
	{
		// Disabling always resets the fade, but enabling works only while it is idle, so a request
		// made during a running fade is ignored.
		if ( (enable == false) ||
			 ((m_fadeEnabled == false) && (enable == true)) )
		{
			m_type = type;
			m_fadeEnabled = enable;
			m_fadeTimer = timerStart;
			m_fadeTimerMax = timerMax;
			m_fadeAlpha = 0.0f;
			m_fadeWayHalfWay = false;

			switch ( m_type )
			{
				case MB_FadeType.MB_FadeColor:
					{
						m_fadeColor = color;
						break;
					}
				default:
					{
						m_colorEnd = Color.white;
						break;
					}
			}
		}
	}
	public float GetPercent()
	{
		return m_fadeTimer / ( m_fadeTimerMax * 2.0f );
	}
	public bool GetWay()
	{
		if ( m_fadeTimer < m_fadeTimerMax )
		{
			return true;
		}
		return false;
	}
	public bool GetHalfWay()
	{
		return m_fadeWayHalfWay;
	}
	public Color GetColor()
	{
		return m_color;
	}

	// Update is called once per frame
	void Update()
	{
		// Update fade
		if ( m_fadeEnabled == true )
		{
			// True only on the one frame whose step crosses m_fadeTimerMax, the moment the fade is
			// fully opaque.
			if ( (m_fadeTimer < m_fadeTimerMax) &&
				 ((m_fadeTimer + Time.deltaTime) >= m_fadeTimerMax) )
			{
				m_fadeWayHalfWay = true;
			}
			else
			{
				m_fadeWayHalfWay = false;
			}
			
			m_fadeTimer += Time.deltaTime;
			
			switch ( m_type )
			{
				case MB_FadeType.MB_FadeColor:
				{
					if ( m_fadeTimer <= m_fadeTimerMax )
					{
						// Rises from 0 to 1 over the first m_fadeTimerMax seconds; with 0.5 s, a
						// timer of 0.25 gives 0.5.
						m_fadeAlpha = m_fadeTimer / m_fadeTimerMax;
					}
					else
					{
						// Falls back from 1 to 0; with 0.5 s, a timer of 0.75 gives 0.5, and
						// values past 1.0 s clamp to 0.
						m_fadeAlpha = Mathf.Clamp01( 1.0f - ((m_fadeTimer - m_fadeTimerMax) / m_fadeTimerMax) );
					}
					break;
				}
			}
			
			m_color = m_colorStart + (m_colorEnd - m_colorStart) * m_fadeTimer / (m_fadeTimerMax * 2.0f);
			
			if ( m_fadeTimer >= (m_fadeTimerMax*2.0f) )
			{
				m_color = m_colorEnd;
				m_colorStart = m_color;
				m_fadeAlpha = 0.0f;
				// Resets the timer and its maximum to 0, so GetWay then returns false. Because the
				// type is MB_FadeColor, this also sets m_fadeColor to black.
				SetState( m_type, false, Color.black, 0.0f, 0.0f );
			}
		}
	}

	// Called by renderer
	void OnGUI()
	{
		if ( m_fadeAlpha != 0.0f )
		{
			// Update fade
			GUI.depth = m_depth;
			GUI.color = new Color( m_fadeColor.r, m_fadeColor.g, m_fadeColor.b, m_fadeAlpha );
			GUI.DrawTexture( MB_Misc.UpdateDimension( MB_Misc.m_screenRect ), m_fadeBackground );
			// Resets the tint so that later GUI drawing is not coloured by the fade.
			GUI.color = Color.white;
		}
	}
}
