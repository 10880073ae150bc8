/*
 * Shows a splash screen and, once three seconds have passed or any key or tap arrives, loads
 * m_levelName additively on top of the current scene. m_isLoading makes that load happen only
 * once, and Hide deactivates the splash object held in the static m_splashScreen.
 */
using UnityEngine;

public class MB_SplashScreen : MonoBehaviour {

	public string m_levelName = string.Empty;
	private bool m_isLoading	= false;	
	public static MB_SplashScreen m_splashScreen;
	
	private float m_timer;
	
	public void Awake()
	{
		m_splashScreen = this;
	}
	
	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update()
	{
		if (!m_isLoading)
		{
			m_timer += Time.deltaTime;
			if (m_timer >= 3.0f || Input.anyKeyDown)
			{
				Application.LoadLevelAdditive(m_levelName);
				m_isLoading	= true;
			}
		}
	}

	public void Hide()
	{
		if (m_splashScreen != null)
		{
			m_splashScreen.gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		m_timer = 0.0f;
	}
}
