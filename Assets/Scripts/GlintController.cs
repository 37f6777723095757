/*
 * A MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;
using System.Timers;

public class GlintController : MonoBehaviour
{

}
