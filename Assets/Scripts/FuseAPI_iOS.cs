/*
 * A FuseAPI subclass adding two public flags, both true by default.
 */
using UnityEngine;
public class FuseAPI_iOS : FuseAPI
{
	public bool persistent = true;
	public bool registerForPushNotifications = true;
}
