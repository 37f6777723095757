/*
 * A tutorial panel that fades and slides in on Start, and on hide fades out and destroys itself.
 * Any input-up seen as a listener sets a flag that Update turns into HideAndDie. With a non-empty
 * m_focusNames it also registers as interloper, absorbing input-up except on the named objects.
 * Update re-registers it if another interloper takes over. HideAndDie may first wait for
 * ProfileLock and run DestroyAQ, then unregister and hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialWindow : MonoBehaviour, IInputInterloper, IInputListener {
	[SerializeField] List<string> m_focusNames;
	void IInputListener.InputUp(Vector2 inputPosition, GameObject hitObject) { m_bKillMe = true; }
	void IInputListener.InputDown(Vector2 inputPosition, GameObject hitObject) {}
	void IInputListener.InputDrag(Vector2 inputPosition, GameObject hitObject) {}

	private bool m_bRetainInterloper = false;

	/// <summary>
	/// m_bDying makes repeat calls do nothing. Clearing m_bRetainInterloper first stops Update from
	/// re-registering the window while DestroyAQ waits for ProfileLock.
	/// </summary>
	public void HideAndDie() {
		if (m_bDying) { return; }
		m_bDying = true;
		m_bRetainInterloper = false;
		if (DestroyAQ != null) {
			StartCoroutine(_DoDestroyAQ());
		}
		else {
			HybridInput.RemoveListener(this);
			if (HybridInput.CurrentInterloper == this as IInputInterloper) { HybridInput.RegisterInterloper(null); }
			StartCoroutine(_Hide());
		}
	}

	private IEnumerator _DoDestroyAQ() {
		while (ProfileLock.Locked) { yield return 1; }
		DestroyAQ.StartActionQueue();
		HybridInput.RemoveListener(this);
		if (HybridInput.CurrentInterloper == this as IInputInterloper) { HybridInput.RegisterInterloper(null); }
		StartCoroutine(_Hide());
	}

	/// <summary>
	/// An empty focus list hides the window and passes the input on. Returning false lets input
	/// through, as for an object named in m_focusNames; returning true absorbs it.
	/// </summary>
	public bool InputUp(Vector2 inputPosition, GameObject hitObject) {
		if (m_focusNames.Count == 0) {
			HideAndDie();
			return false;
		}
		if (hitObject != null) {
			if (m_focusNames.Contains(hitObject.name)) {
				return false;
			}
		}
		Debug.Log("TutorialWindow: Absorb Input");
		return true;
	}

	public bool InputDown(Vector2 inputPosition, GameObject hitObject) {
		return false;
	}

	public bool InputDrag(Vector2 inputPosition, GameObject hitObject) {
		return false;
	}

	private void Start() {
		HybridInput.AddListener(this);
		m_bRetainInterloper = false;
		if (m_focusNames.Count > 0) {
			m_bRetainInterloper = true;
			HybridInput.RegisterInterloper(this as IInputInterloper);
		}
		m_hoverComponents = GetComponentsInChildren<HoverGlow>();
		// Hover glow stays off until _Show finishes.
		foreach (HoverGlow hg in m_hoverComponents) { hg.CanGlow = false; }

		StartCoroutine(_Show());
	}

	private bool m_bKillMe = false;
	private bool m_bDying = false;
	private HoverGlow[] m_hoverComponents;

	/// <summary>
	/// The input callback only sets the flag; the hide begins here.
	/// </summary>
	private void Update() {
		if (m_bKillMe) {
			HideAndDie();
			m_bKillMe = false;
		}
		if (!m_bRetainInterloper) { return; }
		if (HybridInput.CurrentInterloper != this as IInputInterloper) {
			Debug.Log("TutorialWindow is no longer the interloper... restoring");
			HybridInput.RegisterInterloper(this as IInputInterloper);
		}
	}

	/// <summary>
	/// Renderers with PixelCorrectSpriteText fade to alpha 1 and the others to 0.5. After a 0.5 s
	/// wait, alpha and position rise together over 0.35 s from 12 units below. At 0.175 s, p is
	/// 0.5, so a plain renderer has alpha 0.25 and sits 6 units below.
	/// </summary>
	private IEnumerator _Show() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		float[] fadeToAmounts = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; ++i) {
			fadeToAmounts[i] = .5f;
			if (renderers[i].gameObject.GetComponent<PixelCorrectSpriteText>() != null) {
				fadeToAmounts[i] = 1.0f;
			}
			Color color = renderers[i].material.color;
			color.a = 0;
			renderers[i].material.color = color;
		}
		yield return new WaitForSeconds(.5f);
		var startTime = Time.time;
		var duration = .35f;
		float p = 0;
		Vector3 startPosition = transform.position + Vector3.up * -12.0f;
		Vector3 endPosition = transform.position;
		while (Time.time <= startTime + duration) {
			p = Mathf.Min((Time.time - startTime) / duration, 1);
			for (int i = 0; i < renderers.Length; ++i) {
				Color color = renderers[i].material.color;
				color.a = p * fadeToAmounts[i];
				renderers[i].material.color = color;
			}
			transform.position = Vector3.Lerp(startPosition, endPosition, p);
			yield return 1;
		}
		// The loop can end with p below 1, so the final position and alphas are set exactly.
		transform.position = endPosition;
		for (int i = 0; i < renderers.Length; ++i) {
			Color color = renderers[i].material.color;
			color.a = fadeToAmounts[i];
			renderers[i].material.color = color;
		}
		foreach(HoverGlow hg in m_hoverComponents) { hg.CanGlow = true; }
	}

	/// <summary>
	/// Fades from the same targets as _Show down to 0 over 0.5 s, as target minus p times target,
	/// then destroys the whole GameObject.
	/// </summary>
	private IEnumerator _Hide() {
		foreach (HoverGlow hg in m_hoverComponents) { hg.CanGlow = false; }
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		float[] fadeFromAmounts = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; ++i) {
			fadeFromAmounts[i] = .5f;
			if (renderers[i].gameObject.GetComponent<PixelCorrectSpriteText>() != null) {
				fadeFromAmounts[i] = 1.0f;
			}
		}

		var startTime = Time.time;
		var duration = .5f;
		float p = 0;
		while (Time.time <= startTime + duration) {
			p = Mathf.Min((Time.time - startTime) / duration, 1);
			for (int i = 0; i < renderers.Length; ++i) {
				Color color = renderers[i].material.color;
				color.a = (fadeFromAmounts[i] - (p * fadeFromAmounts[i]));
				renderers[i].material.color = color;
			}
			yield return 1;
		}
		for (int i = 0; i < renderers.Length; ++i) {
			Color color = renderers[i].material.color;
			color.a = 0;
			renderers[i].material.color = color;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Optional; when set, HideAndDie runs it before unregistering and hiding.
	/// </summary>
	public ActionQueue DestroyAQ;
}
