// Stand-in for the Fuse ad and analytics SDK's component (FuseAPI), the base of FuseAPI_iOS. The code
// uses none of its members.
using UnityEngine;

public class FuseAPI : MonoBehaviour
{
}
