/*
 * Reference-counted lockout. Add and Subtract adjust a counter on the single scene instance, which
 * is shown on layer 0 while any lockout is held and moved to layer 2 when the count returns to
 * zero. Registered watchers are told only when the count goes from 0 to 1 and from 1 to 0, so
 * nested lockouts notify once. The time the last lockout ended is kept in LastLockoutEndTime.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class SkippableLockout : MonoBehaviour
{
	public static float LastLockoutEndTime { get; private set; }
	
	private static SkippableLockout m_instance;
	
	/// <summary>
	/// Static and independent of the instance, so watchers can register before it wakes. The
	/// HashSet ignores duplicate registrations.
	/// </summary>
	private static HashSet<ILockoutWatcher> m_watchers = new HashSet<ILockoutWatcher>();
	
	public static bool Active
	{
		get {
			if (m_instance)
			{
				return m_instance.m_count > 0;
			}
			else
			{
				Debug.LogWarning ("Skippable lockout instance does not exist");
				return false;
			}
		}
	}
	
	public static int Count
	{
		get {
			if (m_instance)
			{
				return m_instance.m_count;
			}
			else
			{
				Debug.LogWarning ("Skippable lockout instance does not exist");
				return 0;
			}
		}
	}
	
	private int m_count;
	
	public static void Add ()
	{
		m_instance.m_count++;
		
		Layer.SetLayerRecursive (m_instance.gameObject, 0);
		
		// With nested calls only the first Add notifies; for example, two Adds give one
		// OnLockoutEnable.
		if (m_instance.m_count == 1)
		{
			foreach (var watcher in m_watchers)
			{
				watcher.OnLockoutEnable ();	
			}
		}
	}
	
	public static void Subtract ()
	{	
		// Subtract with no instance does nothing, whereas Add uses the instance directly.
		if (!m_instance)
			return;
			
		m_instance.m_count--;
		
		// Only reaching exactly zero ends the lockout. A count pushed below zero logs a warning
		// and does not notify again.
		if (m_instance.m_count == 0)
		{
			Layer.SetLayerRecursive (m_instance.gameObject, 2);
			
			LastLockoutEndTime = Time.time;
			
			foreach (var watcher in m_watchers)
			{
				watcher.OnLockoutDisable ();	
			}
		}
		
		if (m_instance.m_count < 0)
		{
			Debug.LogWarning ("Skippable Lockout count dropped below 0");
		}
	}
	
	public static void RegisterWatcher(ILockoutWatcher watcher)
	{
		m_watchers.Add (watcher);
	}
	
	public static void DeregisterWatcher(ILockoutWatcher watcher)
	{
		m_watchers.Remove (watcher);
	}
	
	private void Awake()
	{
		if (m_instance != null)
		{
			Debug.LogWarning ("Multiple Skippable Lockouts trying to set up");
		}
		else
		{
			m_instance = this;
		}
	}
}
