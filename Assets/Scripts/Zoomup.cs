using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A close-up: a view that opens over the scene, lives under the scene's "Zoomups" root and
/// holds its content as child objects. Its clickable content sits on layer 8, which HybridInput
/// raycasts only while a zoomup is Current. At most one zoomup is open at a time.
/// Open shows the content, makes the zoomup Current and fades it in over m_fadeTime; when it is
/// fully in, OnZoomupFinishedOpening is broadcast to the content. Close clears Current at once,
/// broadcasts OnZoomupStartedClosing, fades the content out and then hides it (the child objects
/// are deactivated, so nothing in a closed zoomup can be hit). Transitioning is true while it
/// fades either way.
/// </summary>
[AddComponentMenu("Game Building/Zoomup")]
public class Zoomup : MonoBehaviour
{
	// Data ----------------------------------------------------------------------

	/// <summary>
	/// The zoomup is a place on the world map of its own: hints look for a path onwards from it.
	/// </summary>
	public bool m_isWorldNode;

	public float m_fadeTime = 0.35f;

	protected static Zoomup s_current;

	protected bool m_transitioning;
	protected int m_currentCoroutineId;

	/// <summary>
	/// 0 fully out, 1 fully in.
	/// </summary>
	protected float m_visibility;

	/// <summary>
	/// Colours of the content's materials before the fade in progress, given back when it ends.
	/// </summary>
	protected Dictionary<Renderer, Color> m_colours = new Dictionary<Renderer, Color>();

	// Properties ----------------------------------------------------------------

	/// <summary>
	/// The open zoomup (also while it fades in), or null.
	/// </summary>
	public static Zoomup Current
	{
		get { return s_current; }
		private set { s_current = value; }
	}

	public bool Transitioning
	{
		get { return m_transitioning; }
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// OpenZoomup hands over the meta state of the hotspot that opened this zoomup; nothing here
	/// needs it.
	/// </summary>
	public void SetMetaStateForQuabefen(MetaState state)
	{
	}

	/// <summary>
	/// Opens this zoomup, closing any other open one first. Does nothing if it is already open or
	/// opening; a zoomup that is still fading out turns round and fades back in.
	/// </summary>
	public void Open()
	{
		if (Current == this)
		{
			return;
		}

		if (Current != null)
		{
			Current.Close();
		}

		Current = this;
		HintFinder.SetZoomup(name);
		ShowContent(true);
		StartCoroutine(_Fade(1.0f));
	}

	/// <summary>
	/// Closes this zoomup if it is the open one; Current is null as soon as this returns.
	/// </summary>
	public void Close()
	{
		if (Current != this)
		{
			return;
		}

		Current = null;
		HintFinder.ClearZoomup();
		BroadcastMessage("OnZoomupStartedClosing", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(_Fade(0.0f));
	}

	// Messages ------------------------------------------------------------------

	/// <summary>
	/// A zoomup starts closed.
	/// </summary>
	protected void Awake()
	{
		if (Current != this)
		{
			m_visibility = 0.0f;
			ShowContent(false);
		}
	}

	protected void OnDestroy()
	{
		if (s_current == this)
		{
			s_current = null;
		}
	}

	/// <summary>
	/// Fades the content towards target visibility (1 in, 0 out). A newer fade takes over from the
	/// visibility reached so far and makes this one stop at its next frame. At the end the colours
	/// are given back; a fade in then tells the content it is open, a fade out hides the content.
	/// </summary>
	protected IEnumerator _Fade(float target)
	{
		int id = ++m_currentCoroutineId;
		m_transitioning = true;

		CollectColours();
		ApplyVisibility();

		while (m_visibility != target)
		{
			yield return null;

			if (id != m_currentCoroutineId)
			{
				yield break;
			}

			float step = m_fadeTime > 0.0f ? Time.deltaTime / m_fadeTime : 1.0f;
			m_visibility = target > m_visibility ? Mathf.Min(target, m_visibility + step) : Mathf.Max(target, m_visibility - step);
			ApplyVisibility();
		}

		RestoreColours();
		m_transitioning = false;

		if (target > 0.0f)
		{
			BroadcastMessage("OnZoomupFinishedOpening", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			ShowContent(false);
		}
	}

	/// <summary>
	/// Shows or hides the content: the child objects, and the zoomup's own renderer and collider
	/// if it has them. The zoomup's own object stays active so it can run its fades.
	/// </summary>
	protected void ShowContent(bool show)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.active = show;
		}

		if (renderer != null)
		{
			renderer.enabled = show;
		}
		if (collider != null)
		{
			collider.enabled = show;
		}
	}

	/// <summary>
	/// Keeps the colour of every shown renderer not yet kept, as it is before the fade touches it.
	/// </summary>
	protected void CollectColours()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.sharedMaterial != null && !m_colours.ContainsKey(r))
			{
				m_colours.Add(r, r.material.color);
			}
		}
	}

	protected void ApplyVisibility()
	{
		foreach (KeyValuePair<Renderer, Color> pair in m_colours)
		{
			if (pair.Key != null)
			{
				Color c = pair.Value;
				c.a *= m_visibility;
				pair.Key.material.color = c;
			}
		}
	}

	protected void RestoreColours()
	{
		foreach (KeyValuePair<Renderer, Color> pair in m_colours)
		{
			if (pair.Key != null)
			{
				pair.Key.material.color = pair.Value;
			}
		}
		m_colours.Clear();
	}
}
