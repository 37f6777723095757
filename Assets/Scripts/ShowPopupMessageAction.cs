/*
 * Shows a popup message; when Waits is true it suppresses the lockout indicator and yields each
 * frame until the display calls OnMessageCleared, otherwise it shows the message and ends.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu( "" )]
public class ShowPopupMessageAction : Action
{
	public PopupMessage m_popupMessage;
	public PopupMessageStyle m_style;
	protected bool m_waiting;
	
	public ShowPopupMessageAction()
	{
		m_wait = false;
	}
	
	public override string ActionName
	{
		get
		{
			return "Show Popup Message";
		}
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		if ( Waits )
		{
			LockoutIndicator.AddSuppressor( this );
			m_waiting = true;
			PopupMessageDisplay.ShowMessage( m_popupMessage, m_style, OnMessageCleared );
			while ( m_waiting )
			{
				yield return 0;
			}
			LockoutIndicator.RemoveSuppressor( this );
		}
		else
		{
			PopupMessageDisplay.ShowMessage( m_popupMessage, m_style );
		}
	}
	
	// Skip, when waiting, aborts
	public override Coroutine Skip( ActionProcessor processor )
	{
		// A waiting popup halts skipping here, so the processor stops skipping and the message is
		// shown and waited on normally.
		if ( Waits )
		{
			processor.StopSkipping();
		}
		return StartAction( processor );
	}

	public void OnMessageCleared()
	{
		m_waiting = false;
	}
}
