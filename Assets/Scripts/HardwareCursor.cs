/*
 * Static cursor entry points with empty bodies; the refresh coroutine yields a single null and
 * then ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HardwareCursor : MonoBehaviour {
	public static void InitHWCursors(){
	}
	private static void AddCursor(string NAME, string PATH){
	}
	
	public static void SetHWCursor(string NAME){
	
	}
	public static void Add(string NAME,string FILENAME) {
	}
	public static void GotFocus() {
	}
	public static IEnumerator _RefreshCursor() {
		yield return null;
	}
}
