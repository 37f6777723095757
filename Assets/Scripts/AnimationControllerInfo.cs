/*
 * Holds one state's animation steps as seven parallel lists indexed by step, plus the state ID
 * used for MetaState linking. TotalAnimationSequences keeps the lists the same length: its setter
 * trims or pads all of them together and then stores the new count.
 */
using System.Collections.Generic;

// describes behavior when a metastate variable is set
[System.Serializable]
public class AnimationControllerInfo : IMetaStateLinked
{
	public int msiID;
	/// <summary>
	/// Step count; the lists are resized only when it is set through TotalAnimationSequences.
	/// </summary>
	public int m_totalAnimationSequences;
	
	public List<string> m_animationName = new List<string>();
	public List<bool> m_crossfade = new List<bool>();
	public List<float> m_crossfadeDuration = new List<float>();
	
	public List<RandomAnimType> m_randomDelay = new List<RandomAnimType>();
	public List<float> m_randomMin = new List<float>();
	public List<float> m_randomMax = new List<float>();
	
	public List<bool> m_delayTransition = new List<bool>();

	public int StateID
	{
		get { return msiID; }
		set { msiID = value; }
	}
	
	public int TotalAnimationSequences
	{
		get
		{
			return m_totalAnimationSequences;
		}
		set
		{
			// Negative counts clamp to 0, which empties every list.
			if ( value < 0 )
				value = 0;
			
			// Shrinking removes the tail of each list; for example, going from 3 to 1 removes two
			// entries starting at index 1. Every list must hold at least the old count.
			if ( value < m_totalAnimationSequences )
			{
				m_animationName.RemoveRange( value, m_totalAnimationSequences - value );
				m_crossfade.RemoveRange( value, m_totalAnimationSequences - value );
				m_crossfadeDuration.RemoveRange( value, m_totalAnimationSequences - value );
				m_randomDelay.RemoveRange( value, m_totalAnimationSequences - value );
				m_randomMin.RemoveRange( value, m_totalAnimationSequences - value );
				m_randomMax.RemoveRange( value, m_totalAnimationSequences - value );
				m_delayTransition.RemoveRange( value, m_totalAnimationSequences - value );
			}
			else if ( value > m_totalAnimationSequences )
			{
				// Growing pads only the lists that are shorter than the target, using an empty
				// name, no crossfade, zero times, RandomAnimType.None and no delay; for example,
				// going from 2 to 4 adds two entries to each list.
				while( m_animationName.Count < value )
				{
					m_animationName.Add( string.Empty );
				}
				while( m_crossfade.Count < value )
				{
					m_crossfade.Add( false );
				}
				while( m_crossfadeDuration.Count < value )
				{
					m_crossfadeDuration.Add( 0.0f );
				}
				while( m_randomDelay.Count < value )
				{
					m_randomDelay.Add( RandomAnimType.None );
				}
				while( m_randomMin.Count < value )
				{
					m_randomMin.Add( 0.0f );
				}
				while( m_randomMax.Count < value )
				{
					m_randomMax.Add( 0.0f );
				}
				while( m_delayTransition.Count < value )
				{
					m_delayTransition.Add( false );
				}
			}
			m_totalAnimationSequences = value;
		}
	}
}
