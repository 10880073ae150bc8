/*
 * Drives one grid item through timed phases from Update. SetState resets the sub-state to Init and
 * the timer to zero. On its first call, each Manage method starts an animation or captures the
 * tint, then fades over half a second and ends by switching to a Done state. SetAlpha is the
 * shared fade step, and SetJailed toggles the jail overlay images.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Advertisements;

public class MB_Item : MonoBehaviour {

	public MB_ItemType 				m_type;

	private MB_Game					m_game;

	public MB_ItemState 			m_state;
	public MB_ItemStateSub			m_stateSub;
	/// <summary>
	/// Seconds since the last SetState, advanced every frame in Update; the phase fades compare it
	/// against 0.5.
	/// </summary>
	public float 					m_stateTime;

	public int 						m_typeSub;
	public MB_ItemAction 			m_action;

	public int 						m_gridIndex;

	public bool						m_isJailed;

	/// <summary>
	/// Child named Jail, found in Start and again lazily in SetJailed, so SetJailed works even if
	/// called before Start.
	/// </summary>
	private GameObject				m_jail;

	private Image					m_jailedImage;
	private Image					m_jailImage;

	public GameObject 				m_xplode;
	public GameObject 				m_xplode2;
	
	/// <summary>
	/// Color captured when a wait phase starts; its alpha is where the wait fade begins.
	/// </summary>
	private Color					m_tint;



	public void Start () {

		m_game = FindObjectOfType(typeof(MB_Game)) as MB_Game;

		m_jail = transform.FindChild("Jail").gameObject;

		m_jailedImage = m_jail.transform.FindChild("Jailed").GetComponent<Image>();
		m_jailImage = m_jail.transform.FindChild("ImageJail").GetComponent<Image>();

		// The Xplode children are optional; a missing one leaves the field null instead of
		// throwing.
		Transform child = transform.FindChild("Xplode");
		if (child == null)
			m_xplode = null;
		else
			m_xplode = child.gameObject;

		child = transform.FindChild("Xplode_02");
		if (child == null)
			m_xplode2 = null;
		else
			m_xplode2 = child.gameObject;
	}

	public MB_ItemState		GetState() {
		return m_state;
	}

	/// <summary>
	/// Any state change restarts the phase: the next Manage call sees Init and timing starts again
	/// from zero.
	/// </summary>
	public void 			SetState(MB_ItemState state) {
		m_state = state;
		m_stateSub = MB_ItemStateSub.MB_ItemStateSub_Init;
		m_stateTime = 0.0f;
	}

	public MB_ItemStateSub	GetStateSub() {
		return m_stateSub;
	}
	
	public void 			SetStateSub(MB_ItemStateSub state) {
		m_stateSub = state;
	}

	public MB_ItemAction 	GetAction() {
		return m_action;
	}

	public void 			SetAction(MB_ItemAction action) {
		m_action = action;
	}
	
	
	public float GetAlpha() {
		return gameObject.GetComponent<MeshRenderer>().material.GetColor("_Color").a;
	}

	public void SetAlpha(float alpha, bool recur = true) {
		Color	color;

		color = GetColor();
		GetComponent<Image>().color = color;

		color.a = alpha;
		SetColor(color);

		for (int i = 0; i < transform.childCount; ++i) {
			Image image = transform.GetChild(i).GetComponent<Image>();
			// Jail images are skipped here and faded below with their own scaled alpha.
			if (image == m_jailedImage || image == m_jailImage)
				continue;

			// A child with an Image gets only its alpha replaced; otherwise a Text child is faded,
			// and a child with neither is left alone.
			if (image != null)
				image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
			else {
				Text text = transform.GetChild(i).GetComponent<Text>();
				if (text != null)
					text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
			}
		}

		// With recur false the jail overlay keeps its alpha; with recur true and alpha 1 the two
		// jail images get 0.8 and 0.5.
		if (recur) {
			if (m_jailedImage != null)
				m_jailedImage.color = new Color(m_jailedImage.color.r, m_jailedImage.color.g, m_jailedImage.color.b, 0.8f * alpha);
			if (m_jailImage != null)
				m_jailImage.color = new Color(m_jailImage.color.r, m_jailImage.color.g, m_jailImage.color.b, 0.5f * alpha);
		}
	}

	public Color GetColor() {
		return GetComponent<Image>().color;
	}
	
	public void SetColor(Color color) {
		GetComponent<Image>().color = color;
	}

	public bool			GetJailed() {
		return m_isJailed;
	}

	public void AnimPlay(GameObject obj, string name, WrapMode mode) {
		Animation anim = obj.GetComponent<Animation>();
		
		if (anim != null) {
			anim.wrapMode = mode;
			anim.Stop();
			anim.Play(name);
		}
	}

	/// <summary>
	/// end applies the flag and shows or hides both jail images, and anim plays the overlay
	/// animation; each can happen without the other.
	/// </summary>
	public void			SetJailed(bool val, bool end = true, bool anim = true) {
		if (m_jail == null)
			m_jail = transform.FindChild("Jail").gameObject;

		if (m_jailedImage == null)
			m_jailedImage = m_jail.transform.FindChild("Jailed").GetComponent<Image>();
		if (m_jailImage == null)
			m_jailImage = m_jail.transform.FindChild("ImageJail").GetComponent<Image>();


		if (end) {
			m_isJailed = val;
			m_jailedImage.enabled = m_jailImage.enabled = m_isJailed;
		}

		if (anim) {
			if (val)
				AnimPlay(m_jail, "Item_Birth", WrapMode.Once);
			else
				AnimPlay(m_jail, "Item_Death", WrapMode.Once);
		}
	}

	public void ManageNone() {

	}

	public void ManageDestroy() {
		if (m_stateSub == MB_ItemStateSub.MB_ItemStateSub_Init) {
			AnimPlay(gameObject, "Item_Death", WrapMode.Once);
			SetStateSub(MB_ItemStateSub.MB_ItemStateSub_Loop);
		} else {
			// Alpha falls linearly over 0.5 s: at 0.25 s it is 1 - 0.25/0.5 = 0.5.
			if (m_stateTime < 0.5f) {
				float	fact;
				Color	color;

				// The blend toward the tint target saturates after 0.1 s; at 0.05 s the factor is
				// 0.5.
				fact = Mathf.Clamp01(m_stateTime / 0.1f);

				color = GetColor();
				Color to = color;
				switch (m_action) {
				case MB_ItemAction.MB_ItemActionBombExplodes:
					to = new Color(1.0f, 0.0f, 0.0f);
					break;
				default:
					to = new Color(0.7f, 0.6f, 0.5f);
					break;
				}
				color = Color.white + (to - Color.white) * fact;
				
				fact = Mathf.Clamp01(1.0f - m_stateTime / 0.5f);
				color.a = fact;
				
				SetAlpha(color.a, true);
			} else {
				// Full alpha is restored before reporting done, so the item leaves the phase
				// opaque.
				SetAlpha(1.0f, true);

				SetState(MB_ItemState.MB_ItemStateDestroyDone);
			}
		}
	}

	public void ManageRebirth() {
		if (m_stateSub == MB_ItemStateSub.MB_ItemStateSub_Init) {
			AnimPlay(gameObject, "Item_Birth", WrapMode.Once);
			SetStateSub(MB_ItemStateSub.MB_ItemStateSub_Loop);
		} else {
			if (m_stateTime < 0.5f) {
				float	fact;
				Color	color;

				// Rebirth runs the fade in reverse: alpha climbs from 0 to 1 over 0.5 s, giving
				// 0.2 at 0.1 s.
				fact = Mathf.Clamp01(m_stateTime / 0.5f);
				
				color = GetColor();
				Color to = new Color(0.7f, 0.6f, 0.5f);
				color = to + (Color.white - to) * fact;
				
				fact = Mathf.Clamp01(m_stateTime / 0.5f);
				color.a = fact;
				
				SetAlpha(color.a, true);
			} else {

				SetAlpha(1.0f, true);

				SetState(MB_ItemState.MB_ItemStateRebirthDone);
			}
		}
	}

	public void ManageWait() {
		if (m_stateSub == MB_ItemStateSub.MB_ItemStateSub_Init) {
			m_tint = GetColor();
			SetStateSub(MB_ItemStateSub.MB_ItemStateSub_Loop);
		} else {
			if (m_stateTime < 0.5f) {
				float	a;
				
				a = Mathf.Clamp01(m_stateTime / 0.5f);

				// Interpolates from the captured alpha up to 1; starting at 0.4, at 0.25 s this
				// gives 0.4 + 0.6 * 0.5 = 0.7.
				a = m_tint.a + (1.0f - m_tint.a) * Mathf.Clamp01(a);

				SetAlpha(a, false);
			} else {

				// Clears the jailed flag and hides the jail images without animation, then
				// restores full alpha including the overlay.
				SetJailed(false, true, false);
				SetAlpha(1.0f, true);
				
				SetState(MB_ItemState.MB_ItemStateWaitDone);
			}
		}
	}

	// Update is called once per frame
	public void Update () {
		// The timer advances before dispatch, so the Init frame's time counts toward the 0.5 s
		// phase.
		m_stateTime += Time.deltaTime;
		
		switch (m_state) {
		case MB_ItemState.MB_ItemStateNone:
			ManageNone();
			break;
		case MB_ItemState.MB_ItemStateDestroy:
			ManageDestroy();
			break;
		case MB_ItemState.MB_ItemStateRebirth:
			ManageRebirth();
			break;
		case MB_ItemState.MB_ItemStateWait:
			ManageWait();
			break;
		}

		// This runs after the phase step, so a jailed item sits at 0.4 alpha in every state but
		// Wait and overrides the Destroy and Rebirth fades.
		if (m_isJailed && m_state != MB_ItemState.MB_ItemStateWait) {
			SetAlpha(0.4f, false);
		}
	}

	/// <summary>
	/// Serializable so its fields appear in the inspector, except m_nb and m_enable, which are
	/// hidden; m_enable starts true.
	/// </summary>
	[System.Serializable]
	public class RandomItem_Value {
		public int			m_choice;
		public int			m_max;

		[HideInInspector]
		public int			m_nb;
		[HideInInspector]
		public bool			m_enable = true;
	}
}
