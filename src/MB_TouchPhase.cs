/*
 * Turns the first touch into swipe and tap state held in public fields. Update converts the touch
 * to world space and passes it to Touch_Movement, which locks a swipe to one axis once it passes a
 * distance threshold and marks a short touch that never swiped and began inside the input area as
 * a click. Start must find MB_Game and an object named InputArea before Update runs, and touches
 * are ignored while the game is paused. The Touch_IsObjectTouched overloads instead hit-test the
 * touch or mouse point against 2D colliders.
 */
using UnityEngine;

/// <summary>
/// Class MB_TouchPhase.
/// Gère les entrées
/// </summary>
public class MB_TouchPhase : MonoBehaviour
{
	public enum MB_TouchPhaseWay
	{
		MB_TouchPhaseWay_None		= 0,
		MB_TouchPhaseWay_Wait		= 1,
		MB_TouchPhaseWay_Hz			= 2,
		MB_TouchPhaseWay_Vt			= 3,
	}

	private MB_Game	m_game;
	private RectTransform m_inputArea;
	public Vector2	m_direction		= Vector2.zero;
	public Vector2	m_startTouch	= Vector2.zero;
	public Vector2	m_directionTouch= Vector2.zero;
	public MB_TouchPhaseWay	m_way	= MB_TouchPhaseWay.MB_TouchPhaseWay_None;
	public bool		m_isInputArea	= false;
	private float	m_touchTime		= 0.0f;
	public bool		m_cliked		= false;
    public float    m_accelTouch    = 1.0f;

	public void Start ()
	{
		m_game = FindObjectOfType(typeof(MB_Game)) as MB_Game;
		m_inputArea = m_game.GetComponentInChildren<RectTransform>();
		
		// Shifts the area's local z by m_decalZ, the same offset Update adds to the conversion
		// depth.
		m_inputArea = GameObject.Find("InputArea").GetComponent<RectTransform>();
		Vector3 pos = m_inputArea.localPosition;
		pos.z = pos.z + m_game.m_decalZ;
		m_inputArea.localPosition = pos;
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (!m_game.GetPause())
		{
			if (Touch_IsDown())
			{
				Touch touch	= Input.GetTouch(0);
				// The z passed in is the distance from the camera. Only x and y are kept, because
				// Touch_Movement takes a Vector2.
				Vector3 position = Camera.main.ScreenToWorldPoint(
					new Vector3(touch.position.x, touch.position.y, Camera.main.farClipPlane + m_game.m_decalZ)
				);
				Touch_Movement(touch.fingerId, position, touch.phase);
			}
		}
	}

	/// <summary>
	/// Touch_Movement the specified finger and position.
	/// </summary>
	/// <param name='finger'>
	/// Finger.
	/// </param>
	/// <param name='position'>
	/// Position.
	/// </param>
	public void Touch_Movement(int finger, Vector2 position, TouchPhase phase)
	{	 
		switch (phase)
		{
		case TouchPhase.Began :
			{
				m_isInputArea = Touch_IsInInputArea(position);
				m_startTouch = position;
				m_way = MB_TouchPhaseWay.MB_TouchPhaseWay_Wait;
				m_touchTime = 0.0f;
				m_directionTouch = Vector2.zero;
				m_cliked = false;
			}
			break;
		case TouchPhase.Stationary :
		case TouchPhase.Moved :
			{
				// The offset is measured from the start point, not from the previous frame.
				m_direction = position - m_startTouch;
				// Time accumulates on Moved and Stationary frames, so a finger held still counts too.
				m_touchTime += Time.deltaTime;
				// The axis locks once the squared length reaches 2500, which is 50 units. For
				// example, a move of (40, 35) gives 1600 + 1225 = 2825, and since |40| >= |35| the
				// swipe becomes Hz. After that the axis stays fixed until Ended.
				if (m_way == MB_TouchPhaseWay.MB_TouchPhaseWay_Wait &&
					m_direction.SqrMagnitude () >= 2500.0f)
				{
					if (Mathf.Abs (m_direction.x) >= Mathf.Abs (m_direction.y))
					{
						m_way = MB_TouchPhaseWay.MB_TouchPhaseWay_Hz;
					}
					else
					{
						m_way = MB_TouchPhaseWay.MB_TouchPhaseWay_Vt;
					}
				}
				
				if (m_way == MB_TouchPhaseWay.MB_TouchPhaseWay_Hz)
				{
					m_directionTouch.x = m_direction.x * m_accelTouch;
					m_directionTouch.y = 0.0f;
				}
				else if (m_way == MB_TouchPhaseWay.MB_TouchPhaseWay_Vt)
				{
					m_directionTouch.x = 0.0f;
					m_directionTouch.y = m_direction.y * m_accelTouch;
				}
			}
			break;
		case TouchPhase.Ended :
			{
				// m_cliked is cleared only on the next Began, so it stays true after Ended.
				// m_directionTouch also keeps the last swipe offset until then.
				if (m_isInputArea	&& m_way == MB_TouchPhaseWay.MB_TouchPhaseWay_Wait && m_touchTime < 0.2f)
				{
					m_cliked		= true;
				}
				m_way			= MB_TouchPhaseWay.MB_TouchPhaseWay_None;
				m_direction		= Vector2.zero;
				m_isInputArea	= false;
			}
			break;
		}
	}

	public bool Touch_IsInInputArea(Vector2 position)
	{
		Vector3[] corners = new Vector3[4];
		Rect rect = new Rect();
		m_inputArea.GetWorldCorners(corners);

		// Corners 0, 1 and 2 are bottom-left, top-left and top-right, so the rectangle is
		// axis-aligned and matches the area only while it is not rotated.
		rect.Set(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[1].y - corners[0].y);
		
		return rect.Contains(position);
	}

	public bool Touch_IsDown()
	{
		return (Input.touchCount > 0);
	}

	public Vector3 Touch_PositionGet()
	{
		if (Touch_IsDown())
		{
			return Input.touches[0].position;			
		}
		return Vector3.zero;
	}

	public bool Touch_IsObjectTouched()
	{
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			Vector3 screenPosition = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
			// A ray origin at the touched point with a zero direction turns the 2D raycast into a
			// point test.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenPointToRay(screenPosition).origin,
			                                     Vector2.zero, 1.0f);
			if (hit.collider != null)
			{
				// Compares the hit collider's name with this component's GameObject name.
				return (hit.collider.name == name);
			}
		}
		return false;
	}

	public bool Touch_IsObjectTouched(GameObject obj)
	{
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			Vector3 screenPosition = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenPointToRay(screenPosition).origin,
			                                     Vector2.zero, 1.0f);
			if (hit.collider != null)
			{
				return (hit.collider.gameObject == obj);
			}
		}
		return false;
	}
}
