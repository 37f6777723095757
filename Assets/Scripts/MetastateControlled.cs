using UnityEngine;

/// <summary>
/// Base of components that keep one T per meta state, the generic form of what
/// SpriteSequenceController and InventoryItemGlowController do by hand. The T[] is kept in step
/// with the MetaState's states by id (StandardSync) and indexed by Controller.State. The first
/// callback from the MetaState (it calls every controlled component once when it starts) becomes
/// OnMetaStateInit; every later state change becomes OnMetaStateTransition.
/// </summary>
public abstract class MetastateControlled<T> : MonoBehaviour, IMetaStateControlled where T : class, IMetaStateLinked, new()
{
	/// <summary>
	/// One entry per meta state, indexed by Controller.State.
	/// </summary>
	public T[] m_stateInfo = new T[0];

	protected MetaState m_controller;
	protected bool m_metaStateInitialized;

	public MetaState Controller
	{
		get
		{
			// Re-found on every read in the editor, cached during play.
			if ((Application.isEditor && !Application.isPlaying) || !m_controller)
			{
				m_controller = MetaState.FindController(transform);
			}
			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}

	/// <summary>
	/// The entry of the current meta state.
	/// </summary>
	public T CurrentStateInfo()
	{
		return m_stateInfo[Controller.State];
	}

	public void OnMetaStateChange()
	{
		if (Controller == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}

		if (Controller.State >= m_stateInfo.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
			return;
		}

		if (!m_metaStateInitialized)
		{
			m_metaStateInitialized = true;
			OnMetaStateInit();
		}
		else
		{
			OnMetaStateTransition();
		}
	}

	public void SyncToMetaState()
	{
		if (Controller != null)
		{
			Controller.StandardSync<T>(this, ref m_stateInfo);
		}
	}

	/// <summary>
	/// Called on the first callback from the MetaState, with the state it starts in.
	/// </summary>
	public virtual void OnMetaStateInit()
	{
	}

	/// <summary>
	/// Called each time the MetaState moves to another state.
	/// </summary>
	public virtual void OnMetaStateTransition()
	{
	}
}
