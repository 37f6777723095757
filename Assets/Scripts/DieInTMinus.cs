using UnityEngine;

public class DieInTMinus : MonoBehaviour 
{
   public float m_TimeToLive = 5.0f;
	// Use this for initialization
	void Start () 
   {
       // Destroys the whole object m_TimeToLive seconds after it starts.
       Destroy(transform.gameObject,m_TimeToLive);
	}

}
