/*
 * Empty component that requires a SpriteAnimation on the same object.
 */
using UnityEngine;
using System.Timers;

[RequireComponent(typeof(SpriteAnimation))]
public class Glint : MonoBehaviour
{

}
