/*
 * Marker component that links a hint position to the tip its spawned hints highlight.
 */
using UnityEngine;

public class HintPositionTip : MonoBehaviour
{
    public InteractTip m_interactTip;
}
