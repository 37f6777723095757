/*
 * Branching queue element whose Children are chosen each time they are read: m_trueList when
 * m_state is set and true, m_falseList otherwise. CheckProfileLockRequirement walks both lists,
 * caches the larger result in m_maxRequirement for LockRequirement, and gathers the children's
 * error text plus its own checks.
 */
using System;
using System.Collections.Generic;

public class RegularActionBranch : ActionQueueElement
{
	public StateBool m_state;
	public List<ActionQueueElement> m_trueList = new List<ActionQueueElement>();
	public List<ActionQueueElement> m_falseList = new List<ActionQueueElement>();
	
	protected ProfileLockRequirement m_maxRequirement;
	
	public override string ActionName
	{
		get
		{
			return "Regular Action Branch";
		}
	}

	/// <summary>
	/// Returns the value cached by the last CheckProfileLockRequirement call; before the first call
	/// it is the enum's default.
	/// </summary>
	public override ProfileLockRequirement LockRequirement
	{
		get
		{
			return m_maxRequirement;
		}
	}

	public override ActionQueueElement[] Children
	{
		get
		{
			if(m_state != null && m_state.Value)
			{
				return m_trueList.ToArray();
			}
			else
			{
				return m_falseList.ToArray();
			}
		}
	}
	
	public override ProfileLockRequirement CheckProfileLockRequirement( ProfileLockRequirement incoming, HashSet< ActionQueue > visited )
	{
		// Each branch starts from the incoming requirement and only ever rises, so its result is
		// the largest of incoming and its children's results.
		ProfileLockRequirement trueRequirement = incoming, falseRequirement = incoming;
		foreach(ActionQueueElement e in m_trueList)
		{
			ProfileLockRequirement result = e.CheckProfileLockRequirement( trueRequirement, visited );
			if(result > trueRequirement)
			{
				trueRequirement = result;
			}
		}
		
		foreach(ActionQueueElement e in m_falseList)
		{
			ProfileLockRequirement result = e.CheckProfileLockRequirement( falseRequirement, visited );
			if(result > falseRequirement)
			{
				falseRequirement = result;
			}
		}

		if(trueRequirement > falseRequirement)
		{
			m_maxRequirement = trueRequirement;
		}
		else
		{
			m_maxRequirement = falseRequirement;
		}

		ErrorText = string.Empty;
		foreach(ActionQueueElement aqe in m_trueList)
		{
			ErrorText += aqe.ErrorText;
		}
		foreach(ActionQueueElement aqe in m_falseList)
		{
			ErrorText += aqe.ErrorText;
		}
		// With no StateBool, Children always returns the false list, so these if-true actions
		// could never run.
		if(m_trueList.Count > 0 && m_state == null)
		{
			ErrorText += ActionName + " has if-true actions and an empty option slot\n";
		}
		// The error is raised when one branch reaches Consumes and the other stays lower; two
		// Consumes branches pass.
		if(trueRequirement != falseRequirement && m_maxRequirement == ProfileLockRequirement.Consumes)
		{
			ErrorText += "Both branches of Action Branch must consume profile lock if either branch does\n";
		}
		// True whenever any child or this element added text.
		ErrorDetected = (ErrorText != string.Empty);
			
		return m_maxRequirement;
	}
}
