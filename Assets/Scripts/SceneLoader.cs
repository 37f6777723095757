using UnityEngine;
using System.Collections;

/// <summary>
/// Changes scene through a full-screen fade: fade out to black or white, Node.LoadNode, fade back
/// in over the new scene. The loader is an object of its own that survives the load, and skipping
/// is locked out until the new scene is in. A request made while another load is under way is
/// ignored.
/// </summary>
[AddComponentMenu("")] // Hide in menu
public class SceneLoader : MonoBehaviour
{
	// Data ----------------------------------------------------------------------

	protected static SceneLoader s_loading;

	protected string m_sceneName;

	// Methods -------------------------------------------------------------------

	public static void LoadSceneThroughBlack( string sceneName )
	{
		Load( sceneName, false );
	}

	public static void LoadSceneThroughWhite( string sceneName )
	{
		Load( sceneName, true );
	}

	protected static void Load( string sceneName, bool white )
	{
		if ( s_loading )
		{
			Debug.LogWarning( "Already loading " + s_loading.m_sceneName + "; " + sceneName + " is not loaded." );
			return;
		}

		GameObject loader = new GameObject( "SceneLoader" );
		DontDestroyOnLoad( loader );
		s_loading = loader.AddComponent<SceneLoader>();
		s_loading.m_sceneName = sceneName;
		s_loading.StartCoroutine( s_loading.FadeThrough( sceneName, white ) );
	}

	protected IEnumerator FadeThrough( string sceneName, bool white )
	{
		// SkippableLockout.Add needs its instance; without one there is nothing to lock.
		bool lockedOut = FindObjectOfType( typeof( SkippableLockout ) ) != null;
		if ( lockedOut )
		{
			SkippableLockout.Add();
		}

		yield return white ? FullscreenFader.FadeToWhite() : FullscreenFader.FadeToBlack();

		Node.LoadNode( sceneName );

		// The level is swapped at the end of this frame; the fade back starts over the new scene.
		yield return null;

		if ( lockedOut )
		{
			SkippableLockout.Subtract();
		}
		s_loading = null;

		yield return white ? FullscreenFader.FadeFromWhite() : FullscreenFader.FadeFromBlack();

		Destroy( gameObject );
	}
}
