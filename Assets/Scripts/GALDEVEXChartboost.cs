/*
 * Bridges Unity to an Android-side Java ad class through JNI calls. InitializeChartboost stores
 * credentials in static fields and attaches one persistent component. Its Update initializes the
 * Java side once credentials exist, again after each Awake or OnEnable, and otherwise forwards
 * Escape key releases as back presses. Static helpers query or show interstitials.
 */
using UnityEngine;

public class GALDEVEXChartboost : MonoBehaviour {
	private static string s_appId;
	private static string s_appSignature;
	private static bool s_impressionsUsesActivities;
	
	/// <summary>
	/// Stays true until init runs, and Awake and OnEnable set it back, so a re-enabled component
	/// initializes again.
	/// </summary>
	private bool m_mustReinitChartboost = true;
	
	public static GALDEVEXChartboost s_instance = null;
	
	void init() {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass jc = new AndroidJavaClass("com.pelbetia.chartboost.Instance");
		
		// The boolean crosses to Java as the string "true" or "false".
		jc.CallStatic("OnInitializeDirectFromUnity", jo, s_appId, s_appSignature, s_impressionsUsesActivities ? "true" : "false");
		
		m_mustReinitChartboost = false;
	}
	
	public static void InitializeChartboost(GameObject holder, string appId, string appSignature, bool usesImpressionsActivity) {
		// Later calls are ignored once an instance exists, so the first credentials win.
		if(s_instance == null) {
			s_impressionsUsesActivities = usesImpressionsActivity;
			s_appId = appId;
			s_appSignature = appSignature;
			s_instance = holder.AddComponent<GALDEVEXChartboost>();
			DontDestroyOnLoad(holder);
		}
	}
	
	public static bool IsShowingInterstitial() {
		AndroidJavaClass jc = new AndroidJavaClass("com.pelbetia.chartboost.Instance");
		return jc.CallStatic<bool>("IsShowingInterstitial");
	}

	public static bool ShowInterstitial() {
		AndroidJavaClass jc = new AndroidJavaClass("com.pelbetia.chartboost.Instance");
		return jc.CallStatic<bool>("showInterstitial");
	}	
	
	void Awake() {
		m_mustReinitChartboost = true;
	}
	
	void OnEnable() {
		m_mustReinitChartboost = true;
	}
	
	void Update() {
		if(m_mustReinitChartboost) {
			// Initialization waits until both credentials are non-null.
			if(s_appId != null && s_appSignature != null) {
				init();
				m_mustReinitChartboost = false;
			}
		} else 
			if(Input.GetKeyUp(KeyCode.Escape)) {
				AndroidJavaClass jc = new AndroidJavaClass("com.pelbetia.chartboost.Instance");
				if(jc.CallStatic<bool>("OnBackPressedDirectFromUnity"))
					return;
			}
	}
}
