/*
 * Shows or clears this sprite from one space-separated token of a state string. The sprite UV
 * captured in Awake is shown when the token at m_index exists and is not "x", "p" or empty;
 * otherwise the UV is cleared. The component subscribes in Start, applies the state at once, and
 * unsubscribes on destroy.
 */
using UnityEngine;

/// <summary>
/// Changes appearance based on an entry in our parent puzzle's state
/// </summary>
public class JigsawAppearance : MonoBehaviour, IStateListener
{
	#region members
	[SerializeField] private StateString m_stateString;
	[SerializeField] private int m_index;
	
	private Sprite m_sprite;
	private SpriteUV m_spriteUV;
	#endregion
	
	#region methods
	private void Awake()
	{
		m_sprite = GetComponent<Sprite>();
		// Kept so the appearance can be restored after it has been set to null.
		m_spriteUV = m_sprite.GetSpriteUV();
	}
	
	private void Start()
	{
		StateManager.Subscribe(m_stateString, this);
		OnStateChange();
	}
	
	protected void OnDestroy()
	{
		StateManager.Unsubscribe(m_stateString, this);
	}
	
	public void OnStateChange ()
	{
		string[] array = m_stateString.Value.Split(' ');
		if (m_index >= array.Length)
		{
			m_sprite.SetSpriteUV(null);
			return;
		}
		
		string str = array[m_index];
		if (str == "x" || str == "p" || str == string.Empty)
		{
			m_sprite.SetSpriteUV(null);
			return;
		}
		
		m_sprite.SetSpriteUV(m_spriteUV);
	}
	#endregion
}
