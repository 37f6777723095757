using UnityEngine;

/// <summary>
/// A scene where the player puts found details back into place. Each detail has a state that is
/// set once the detail is placed; the scene's objects follow those states. One such scene is
/// present at a time.
/// </summary>
[AddComponentMenu("Activity/Detail Placement Scene")]
public class DetailPlacementScene : MonoBehaviour
{
	// Data ---

	/// One state per detail, set when that detail is in place.
	public StateBool[] m_detailPlacedStates = new StateBool[0];

	static DetailPlacementScene s_instance;

	// Properties ---

	public static bool InDetailPlacementScene
	{
		get { return s_instance; }
	}

	// Methods ---

	/// <summary>
	/// Places every detail at once (cheat).
	/// </summary>
	public static void PlaceAllDetails()
	{
		if (!s_instance) {
			Debug.LogError("PlaceAllDetails() called, but there is no DetailPlacementScene present");
			return;
		}

		foreach (StateBool placed in s_instance.m_detailPlacedStates) {
			if (placed) {
				placed.Value = true;
			}
		}
	}

	void Awake()
	{
		if (s_instance) {
			Debug.LogWarning("Multiple instances of DetailPlacementScene");
		}
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this) {
			s_instance = null;
		}
	}
}
