/*
 * Enlarges a guide thumbnail on click and shrinks it on the next click, animating position and
 * scale over m_transitionTime. While enlarging, a screen-sized black quad is created beside the
 * thumbnail and faded toward half of m_blackoutPercent; clicking that quad resets every thumbnail
 * sharing its parent. The quad and its mesh are destroyed once the thumbnail is back at its
 * default size.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Button3D))]
[RequireComponent(typeof(BoxCollider))]
public class StrategyGuideThumbnail : MonoBehaviour {
	public Vector3		m_enlargedPosition = new Vector3(0, 0, 0);
	public Vector3		m_enlargedScale = new Vector3(1.5f, 1.5f, 1.5f);

	public float		m_blackoutPercent = 0.8f;
	public float		m_transitionTime = 0.5f;

	/// <summary>
	/// Set for the length of a transition; the click handler and the coroutine both refuse to start
	/// another meanwhile, so a Reset during a transition does nothing.
	/// </summary>
	private bool		m_running = false;
	private bool		m_enlarged = false;

	private Vector3		m_defaultPosition;
	private Vector3		m_defaultScale;

	private GameObject	m_blackout;

	// Start/Update --------------------------------------------------------
	protected void Start() {
		// Captured at Start, so enlarging and shrinking move around the thumbnail's placement at
		// that time.
		m_defaultPosition = transform.localPosition;
		m_defaultScale = transform.localScale;
	}

	// Event Handlers ------------------------------------------------------
	private void OnButtonPressed() {
		if (!m_running) {
			if (m_enlarged) {
				StartCoroutine(_SetTo(m_enlargedPosition, m_defaultPosition, m_enlargedScale, m_defaultScale));
			} else {
				StartCoroutine(_SetTo(m_defaultPosition, m_enlargedPosition, m_defaultScale, m_enlargedScale));
			}
		}
	}

	// Coroutines ----------------------------------------------------------
	private IEnumerator _SetTo(Vector3 startPosition, Vector3 endPosition, Vector3 startScale, Vector3 endScale) {
		if (m_running) yield break;
		m_running = true;

		// The blackout goes under the thumbnail's parent, one unit further along z than the end
		// position, and is reused until a shrink destroys it.
		if (m_blackout == null) {
			m_blackout = GetBlackout();
			m_blackout.transform.parent = transform.parent;
			m_blackout.transform.localPosition = new Vector3(0f, 0f, (endPosition.z + 1f));
		}

		float time = 0f;
		float progress = 0f;
		while (time < m_transitionTime) {
			time += Time.deltaTime;
			// progress can pass 1 on the last frame; Lerp clamps it, and the assignments after the
			// loop snap to the end values.
			progress = time / m_transitionTime;

			transform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
			transform.localScale = Vector3.Lerp(startScale, endScale, progress);

			// m_enlarged still holds the starting state here, choosing fade-in or fade-out; with
			// m_blackoutPercent 0.8, halfway through an enlarge the alpha is 0.5 × 0.8 / 2 = 0.2,
			// reaching 0.4.
			m_blackout.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, (m_enlarged ? ((1.0f - progress) * m_blackoutPercent / 2.0f) : (progress * m_blackoutPercent / 2.0f)));

			yield return null;
		}

		transform.localPosition = endPosition;
		transform.localScale = endScale;

		m_enlarged = !m_enlarged;

		// After a shrink the blackout is removed, so the next enlarge builds a fresh one.
		if (!m_enlarged) {
			Destroy(m_blackout);
			m_blackout = null;
		}

		m_running = false;
	}

	public void Reset() {
		if (m_enlarged) {
			StartCoroutine(_SetTo(m_enlargedPosition, m_defaultPosition, m_enlargedScale, m_defaultScale));
		}
	}

	// Helper Functions ----------------------------------------------------
	public GameObject GetBlackout() {
		// Builds a quad centred on the origin and sized to the reference screen: two triangles
		// over four corners, with normals facing -z.
		Mesh mesh = new Mesh();
		mesh.name = "BlackoutMesh";
		mesh.vertices = new Vector3[] {
			new Vector3(-1.0f * (Screenx.NormalScreen.width / 2f), (Screenx.NormalScreen.height / 2f), 0.0f), 	// Top    Left
			new Vector3(1.0f * (Screenx.NormalScreen.width / 2f), (Screenx.NormalScreen.height / 2f), 0.0f), 	// Top    Right
			new Vector3(-1.0f * (Screenx.NormalScreen.width / 2f), -1.0f * (Screenx.NormalScreen.height / 2f), 0.0f), 	// Bottom Left
			new Vector3(1.0f * (Screenx.NormalScreen.width / 2f), -1.0f * (Screenx.NormalScreen.height / 2f), 0.0f)	// Bottom Right
		};
		mesh.uv = new Vector2[] {
			new Vector2(0.0f, 1.0f), 	// Top    Left
			new Vector2(1.0f, 1.0f), 	// Top    Right
			new Vector2(0.0f, 0.0f), 	// Bottom Left
			new Vector2(1.0f, 0.0f)		// Bottom Right
		};
		mesh.normals = new Vector3[] {
			-1 * Vector3.forward,
			-1 * Vector3.forward,
			-1 * Vector3.forward,
			-1 * Vector3.forward,
		};
		mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };

		GameObject blackout = new GameObject("_Blackout");
		blackout.AddComponent<MeshRenderer>();
		blackout.AddComponent<MeshFilter>().mesh = mesh;
		blackout.renderer.material = new Material(Shader.Find("Sprite/Alpha Blended"));
		blackout.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		// The collider and Button3D make the quad itself clickable, and its handler resets the
		// thumbnails.
		blackout.AddComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 0);
		blackout.AddComponent<Button3D>();
		blackout.AddComponent<StrategyGuideThumbnailBlackout>();

		return blackout;
	}
}

/// <summary>
/// Lets a click on the blackout shrink every enlarged thumbnail that shares the blackout's parent.
/// </summary>
public class StrategyGuideThumbnailBlackout : MonoBehaviour {
	// Event Handlers ------------------------------------------------------
	private void OnButtonPressed() {
		foreach (Transform child in transform.parent) {
			StrategyGuideThumbnail thumbnail = child.GetComponent<StrategyGuideThumbnail>();
			if (thumbnail != null) {
				thumbnail.Reset();
			}
		}
	}

	// Don't Leak Meshes ---------------------------------------------------
	protected void OnDestroy() {
		// The mesh was built in code, so it is destroyed explicitly along with the quad.
		if (((MeshFilter)renderer.GetComponent<MeshFilter>()).mesh != null) {
			Destroy(((MeshFilter)renderer.GetComponent<MeshFilter>()).mesh);
			((MeshFilter)renderer.GetComponent<MeshFilter>()).mesh = null;
		}
	}
}
