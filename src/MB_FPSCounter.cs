/*
 * Measures frame rate from real time: Update counts frames and, once more than two seconds have
 * passed, divides the count by the elapsed time and restarts the count. OnGUI draws the last
 * result as a green label at the scaled position.
 */
using UnityEngine;

public class MB_FPSCounter : MonoBehaviour
{
    // PUBLIC properties
    public Vector2 m_position = new Vector2( 0.0f, 0.0f );
    public int m_depth = 0;
	public const float m_FPSupdateInterval = 2.0f;

	// PROTECTED properties
	protected float m_FPSlastInterval = 0.0f;
	protected float m_FPS = 0.0f;
	protected int m_FPSframes = 0;
	protected float m_FPSServer = 0.0f;

	// Use this for initialization
	void Start()
	{
		// Starts the first window at the current real time, which is not affected by
		// Time.timeScale.
		m_FPSlastInterval = Time.realtimeSinceStartup;
		m_FPSframes = 0;
	}

	public float GetFPS()
	{
		// Stays 0 until the first two-second window has closed.
		return m_FPS;
	}

	// Update is called once per frame
	void Update()
	{
		float currentTime = Time.realtimeSinceStartup;
		++m_FPSframes;
		if ( currentTime > m_FPSlastInterval + m_FPSupdateInterval )
		{
			// For example, 125 frames over 2.5 seconds gives 50 FPS; OnGUI shows the value
			// truncated to an int.
			m_FPS = m_FPSframes / (currentTime - m_FPSlastInterval);
			m_FPSframes = 0;
			m_FPSlastInterval = currentTime;
		}
	}

	// Called by renderer
	void OnGUI()
	{
        GUI.depth = m_depth;

        Rect position = new Rect( m_position.x, m_position.y, 200.0f, 200.0f );
		GUI.color = Color.green;
		GUI.Label( MB_Misc.UpdateDimension( position ), "FPS:" + (int)m_FPS );
    }
}
