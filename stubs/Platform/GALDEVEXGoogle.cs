// Stand-in for the publisher SDK's Google Play store bridge (GALDEVEXGoogle): a component with no
// members the code uses; purchases go through the GALDEVEXStore stand-in.
using UnityEngine;

public class GALDEVEXGoogle : MonoBehaviour
{
}
