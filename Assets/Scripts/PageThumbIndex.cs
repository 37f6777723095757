/*
 * Component without logic that holds a public GameObject array, editable in the Inspector.
 */
using UnityEngine;

public class PageThumbIndex : MonoBehaviour
{
    public GameObject[] m_gos;
}
