/*
 * Reparents this object under a per-state transform whenever its MetaState controller changes
 * state, snapping it to the new parent's origin. m_stateInfo holds one entry per state and is kept
 * in step with the controller by SyncToMetaState.
 */
using UnityEngine;

public class MetastateTransform : MonoBehaviour, IMetaStateControlled
{
	protected MetaState m_controller;
	public MetastateTransformInfo[] m_stateInfo = new MetastateTransformInfo[0];

    public MetaState Controller
    {
        get
        {
			// In the editor outside play mode the controller is looked up again on every access,
			// so hierarchy edits are picked up; in play mode the first controller found is cached.
			if (Application.isEditor && !Application.isPlaying || !m_controller)
			    m_controller = MetaState.FindController(this.transform);
			return m_controller;
        }
        set
        {
			m_controller = value;
        }
    }

	public virtual void OnMetaStateChange ()
	{
		if (Controller == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}
		// Guards against m_stateInfo being shorter than the state count, e.g. 3 entries and state
		// 3.
		if (Controller.State >= m_stateInfo.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
		}

        MetastateTransformInfo cur = CurrentStateInfo();
		// A state with no NewTransform leaves the object where it is.
		if (cur.NewTransform != null)
		{
            gameObject.transform.parent = cur.NewTransform;
            // Only the local position is reset; the parent change itself keeps the world rotation
            // and scale.
            gameObject.transform.localPosition = Vector3.zero;
		}
	}

	public void SyncToMetaState()
	{
		if (Controller != null)
		{
			Controller.StandardSync(this, ref m_stateInfo);
		}
	}
	
	public MetastateTransformInfo CurrentStateInfo()
	{
		// No range or null check here, so callers must know the controller exists and its state is
		// within m_stateInfo.
		return m_stateInfo[Controller.State];
	}
}

[System.Serializable]
public class MetastateTransformInfo : IMetaStateLinked
{
	public int msiID;
	public Transform m_newTransform;

	public int StateID
	{
		get
		{
			return msiID;
		}
		set
		{
			msiID = value;
		}
	}

	public Transform NewTransform
	{
		get
		{
			return m_newTransform;
		}
	}
}
