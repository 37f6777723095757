/*
 * Spawns interaction icons from a prefab array indexed by the InteractionType value, through a
 * singleton that the first Awake sets. Any later instance only logs a warning.
 */
using UnityEngine;

[RequireComponent(typeof(DontDestroyOnLoad))]
[AddComponentMenu("")] // Hide in menu.
public class InteractTipManager : MonoBehaviour
{
  protected static InteractTipManager m_instance;

  public GameObject [] m_interactIconPrefabs;

  public static GameObject SpawnIcon( InteractionType type )
  {
    return Instantiate( m_instance.m_interactIconPrefabs[(int)type], Vector3.zero, Quaternion.identity ) as GameObject;
  }

  protected void Awake()
  {
    if(m_instance == null)
      m_instance = this;
    else
      Debug.LogWarning("Tried to set up multiple InteractTipManagers", this);
  }
}
