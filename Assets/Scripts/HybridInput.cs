/*
 * Each frame, Update merges the left mouse button and the first touch into one set of phase bit
 * flags and a screen position. _ProcessInput then raycasts from the main camera to find the object
 * under the pointer. For each flag it first offers the event to the single registered interloper,
 * and only when that returns false does it send a message to the hit object and call the
 * listeners. Static state such as the last position, time, hovered object and recent downs is
 * shared by all callers. Awake must run before any static method that uses the instance or the
 * listener set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers input from 1 finger touches and mouse inputs.
/// Is aware of how the world is rendered by the cameras in order to give 
/// accurate values when used in various configurations.
/// </summary>
[AddComponentMenu("")]
public class HybridInput : MonoBehaviour 
{
  /// <summary>
  /// These are bit flags joined with OR into one phase mask, so a single frame can carry down, drag
  /// and up together.
  /// </summary>
  public const int InputDown = 1;
  public const int InputDrag = 2;
  public const int InputUp = 4;

  /// <summary>
  /// Only one interloper is held; registering a new one replaces the old, and null turns
  /// interception off.
  /// </summary>
  protected static IInputInterloper m_interloper;
  protected static HybridInput m_instance;
  /// <summary>
  /// Created in Awake, so listeners can only be added or removed after this component has awoken.
  /// </summary>
  protected static HashSet<IInputListener> m_listeners;

  /// <summary>
  /// Recomputed from Zoomup.Current on every _ProcessInput call.
  /// </summary>
  protected int m_layerMask;

  public static void RegisterInterloper(IInputInterloper newInterloper)
  {
    m_interloper = newInterloper;
  }

  public static IInputInterloper CurrentInterloper 
  {
    get { return m_interloper; }
    set { RegisterInterloper(value); }
  }

  public static void AddListener(IInputListener newListener)
  {
    m_listeners.Add(newListener);
  }

  public static void RemoveListener(IInputListener listener)
  {
    m_listeners.Remove(listener);
  }

  public static Vector2 LastInputPosition { get; private set; }
  public static float LastInputTime { get; private set; }
  public static bool Dragging { get; private set; }
  public static GameObject LastHovered { get; private set; }
  /// <summary>
  /// Newest entry first; Update drops entries older than 15 seconds at the start of each frame.
  /// </summary>
  public static List<InputInfo> RecentInput { get; private set; }

  /// <summary>
  /// When set, the next up event is swallowed once and the flag clears itself.
  /// </summary>
  public static bool DiscardNextInputUp { get; set; }

  public static bool MirrorTouchscreenOffset { get; set; }
  public static Vector2 TouchscreenOffset { get; set; }

  /// <summary>
  /// Only x is flipped: an offset of (3, 1) with mirroring on becomes (-3, 1).
  /// </summary>
  public static Vector2 AdjustedTouchscreenOffset
  {
    get
    {
      if (MirrorTouchscreenOffset) { return new Vector2(-TouchscreenOffset.x, TouchscreenOffset.y); }
      return TouchscreenOffset;
    }
  }

  public Vector2 DragStartPosition { get; private set; }
  public float DragStartTime { get; private set; }

  // Accepted public access that external objects can use.
  public static void ProcessInput(int flags, Vector2 screenPosition)
  {
    // Lets other code push a synthetic event through the same raycast and dispatch path; it needs
    // an awoken instance.
    m_instance._ProcessInput(flags, screenPosition);
  }

  protected void OnLevelWasLoaded(int index)
  {
    // Keeps the 15-second history from carrying over into a newly loaded level.
    RecentInput.Clear();
  }

  protected void Awake()
  {
    TouchScreenKeyboard.hideInput = true;
    m_instance = this;
    RecentInput = new List<InputInfo>();
    m_listeners = new HashSet<IInputListener>();
  }

  protected void Update()
  {
    // Age is measured against Time.time: at time 20, an entry made at 4.5 is removed because 15.5
    // > 15.
    RecentInput.RemoveAll(info => { return Time.time - info.time > 15f; });

    bool mouseDown = Input.GetMouseButtonDown(0);
    bool mouse = Input.GetMouseButton(0);
    bool mouseUp = Input.GetMouseButtonUp(0);

    bool touchDown = false;
    bool touch = false;
    bool touchUp = false;
    bool hasTouch = false;
    bool tooManyTouches = false;

    // Only the first touch drives position and phases; other touches only serve to cancel dragging
    // below.
    if (Input.touchCount > 0)
    {
      touchDown = Input.GetTouch(0).phase == TouchPhase.Began;
      touch = Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary;
      touchUp = Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled;
      hasTouch = true;
    }
    
    tooManyTouches = Input.touchCount > 1;

    // When a touch exists its position is used and the mouse position is ignored.
    Vector2 inputPosition = hasTouch ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    int phaseFlags = 0;

    // A down also records where and when the drag began.
    if (mouseDown || touchDown)
    {
      phaseFlags |= InputDown;
      DragStartPosition = inputPosition;
      DragStartTime = Time.time;
      Dragging = true;
    }

    if (mouse || touch) { phaseFlags |= InputDrag; }

    if (mouseUp || touchUp)
    {
      phaseFlags |= InputUp;
      Dragging = false;
    }

    // A second finger ends Dragging even while the first is held, although drag flags are still
    // sent this frame.
    if (tooManyTouches) { Dragging = false; }

    // Called even with zero flags so that LastHovered tracks hovering between presses.
    _ProcessInput(phaseFlags, inputPosition);
  }

  protected void _ProcessInput(int phaseFlags, Vector2 inputPosition)
  {
    // Without a main camera nothing is updated, not even LastHovered.
    if (null == Camera.main)
    {
      return;
    }

    if (Zoomup.Current)
    {
      // While a Zoomup is current, layer 8 is hit as well as layer 0; otherwise only layer 0 is
      // hit.
      m_layerMask = Layer.Mask(0, 8);
    }
    else
    {
      m_layerMask = Layer.Mask(0);
    }

    GameObject topObject;

    Ray ray = Camera.main.ScreenPointToRay(inputPosition);
    // The offset is applied in world units, here to the ray origin and below to the reported world
    // position.
    ray.origin += (Vector3)AdjustedTouchscreenOffset;
    RaycastHit hit;

    if (Physics.Raycast(ray, out hit, float.PositiveInfinity, m_layerMask))
    {
      topObject = hit.collider.gameObject;
    }
    else
    {
      topObject = null;
    }

    LastHovered = topObject;

    if (0 != phaseFlags)
    {
      LastInputTime = Time.time;
    }

    // The screen point is projected onto the near clip plane, and only its x and y are kept.
    Vector3 worldInputPosition = Camera.main.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, Camera.main.nearClipPlane));
    Vector2 vectorWorldInputPosition = new Vector2(worldInputPosition.x, worldInputPosition.y);
    vectorWorldInputPosition += AdjustedTouchscreenOffset;

    if (0 != phaseFlags)
    {
      LastInputPosition = vectorWorldInputPosition;
    }

    if (0 != (phaseFlags & InputDown))
    {
      // The down is recorded, along with whether anything was hit, before dispatch, so it is
      // logged even if the interloper consumes it.
      RecentInput.Insert(0, new InputInfo(Time.time, null != topObject));
      MessageTopObject(topObject, vectorWorldInputPosition, "OnInputDown");
    }

    if (0 != (phaseFlags & InputDrag))
    {
      MessageTopObject(topObject, vectorWorldInputPosition, "OnInputDrag");
    }

    if (0 != (phaseFlags & InputUp))
    {
      // A discarded up reaches neither the interloper, the hit object nor the listeners.
      if (DiscardNextInputUp)
      {
        DiscardNextInputUp = false;
      }
      else
      {
        MessageTopObject(topObject, vectorWorldInputPosition, "OnInputUp");
      }
    }
  }

  /// <summary>
  /// When the interloper returns true it consumes the event, and neither the hit object nor the
  /// listeners receive it.
  /// </summary>
  protected void MessageTopObject(GameObject topObject, Vector2 worldInputPosition, string message)
  {
    if (!TryInterloper(message, worldInputPosition, topObject))
    {
      if (null != topObject)
      {
        topObject.SendMessage(message, worldInputPosition, SendMessageOptions.DontRequireReceiver);
      }
      // Listeners are called even when nothing was hit; they then receive a null object.
      NotifyListeners(message, worldInputPosition, topObject);
    }
  }

  /// <summary>
  /// Maps message names to interloper methods; an unknown name returns false, so it falls through
  /// to normal dispatch.
  /// </summary>
  protected bool TryInterloper(string functionName, Vector2 inputPosition, GameObject hitObject)
  {
    if (null == m_interloper)
    {
      return false;
    }

    switch (functionName)
    {
      case "OnInputDown":     return m_interloper.InputDown(inputPosition, hitObject);
      case "OnInputUp":       return m_interloper.InputUp(inputPosition, hitObject);
      case "OnInputDrag":     return m_interloper.InputDrag(inputPosition, hitObject);
      default:                return false;
    }
  }

  protected void NotifyListeners(string functionName, Vector2 inputPosition, GameObject hitObject)
  {
    // Iterates over a copy so that a listener may add or remove listeners during its callback.
    foreach (IInputListener listener in new List<IInputListener>(m_listeners))
    {
      switch (functionName)
      {
        case "OnInputDown":   listener.InputDown(inputPosition, hitObject); break;
        case "OnInputUp":     listener.InputUp(inputPosition, hitObject); break;
        case "OnInputDrag":   listener.InputDrag(inputPosition, hitObject); break;
        default:              break;
      }
    }
  }
}

/// <summary>
/// One RecentInput entry: the time of a down and whether it hit a collider.
/// </summary>
public struct InputInfo
{
  public float time;
  public bool hit;
  public InputInfo(float time, bool hit)
  {
    this.time = time;
    this.hit = hit;
  }
}
