/*
 * Records the target's start position for ZoomOut. Each frame it moves its own object between the
 * default and ignore layers, depending on whether input should be caught. Input-down and input-up
 * messages it receives are sent back into HybridInput as screen positions. While doing so it sits
 * on layer 2 so that the repeated raycast reaches what lies beneath it.
 */
using UnityEngine;

/// Allows panning and zooming of a target object.
public class PinchZoom : MonoBehaviour
{
  public Transform m_target;

  public Vector3 m_maxScale = new Vector3(2.4f, 2.4f, 1f);
  public Vector3 m_minScale = new Vector3(1f, 1f, 1f);

  public float m_zoomInOverdrive = 1.6f;
  public float m_zoomOutOverdrive = 1f;

  public float m_panOverdrive;

  public RectOffset m_panBoundaryAdjustment;

  public bool m_alwaysUpdateScale;

  protected const float kDebugOverdriveTime = 0.1f;

  protected Vector3 m_desiredScale = Vector3.one;
  protected Vector3 m_desiredPosition;
  protected Vector3 m_startPosition;

  protected bool m_enabled = true;

  protected bool m_isAnchored;
  protected bool m_isDoubleAnchored;

  protected Vector2 m_anchor1;
  protected Vector2 m_anchor2;
  protected Vector3 m_anchorPosition;
  protected Vector3 m_anchorScale;

  protected bool m_redoInput;
  protected bool m_allowDebugInput;
  protected bool m_debugPan;

  protected float m_debugOverdriveTimeLeft;

  // Accepted public access that external objects can use.
  public void ZoomOut()
  {
    // Only sets the desired state: scale back to one and position back to the start.
    m_desiredScale = Vector3.one;
    m_desiredPosition = m_startPosition;
  }

  public void OnInputDown(Vector2 inputPosition)
  {
    // Layer 2 is the built-in Ignore Raycast layer, so the repeated dispatch skips this object;
    // afterwards it is put on layer 0, and Update sets the layer again next frame.
    gameObject.layer = 2;
    // Converts back to screen coordinates because ProcessInput takes a screen position.
    HybridInput.ProcessInput(HybridInput.InputDown, Camera.main.WorldToScreenPoint(inputPosition));
    gameObject.layer = 0;
  }

  public void OnInputUp(Vector2 inputPosition)
  {
    gameObject.layer = 2;
    HybridInput.ProcessInput(HybridInput.InputUp, Camera.main.WorldToScreenPoint(inputPosition));
    gameObject.layer = 0;
  }

  protected void Start()
  {
    m_desiredScale = Vector3.one;
    m_startPosition = m_target.localPosition;
  }

  protected bool CatchInput
  {
    // Input is caught only when no part is held and no inventory item is selected.
    get { return null == HiddenObjectComboPart.m_heldPart && null == InventoryDisplay.CurrentlySelectedItem; }
  }

  protected void Update()
  {
    // When not catching input, the object moves to its ignore layer so raycasts reach the objects
    // behind it.
    if (CatchInput)
    {
      gameObject.layer = Layer.GetDefault(gameObject);
    }
    else
    {
      gameObject.layer = Layer.GetIgnore(gameObject);
    }
  }
}
