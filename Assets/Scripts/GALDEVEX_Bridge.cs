/*
 * A singleton MonoBehaviour that bridges Unity to a Java wrapper class on Android. Public static
 * methods forward through private underscore methods to `AndroidJavaClass.CallStatic`, turning
 * numbers and bools into strings first. Private one-string methods are message targets for results
 * coming back, and each one forwards to `s_listener`. `Awake` must run first: it sets
 * `s_instance`, which the SKU helpers read, and its use of `_jc` creates and initializes the
 * wrapper. `RequestProductInfo` sends the ids from `m_skus`, and `ReceivedProductInfo` writes the
 * returned prices back into those same entries.
 */
using UnityEngine;

public class GALDEVEX_Bridge : MonoBehaviour
{
	//MUST!!! Have instance named like this in every scene you use Bridge
	void Awake()
	{
		// When a later scene holds a second bridge, that copy destroys itself, so only the first
		// one keeps `s_instance`; the return skips the setup below for the copy.
		if( s_instance != null && s_instance != this )
		{
			Destroy( gameObject );
			return;
		}
		
		// Keeps the surviving bridge alive across scene loads, so `s_instance` never points at a
		// destroyed object.
		DontDestroyOnLoad( gameObject );
		s_instance = this;
		
		// This first touch of `_jc` loads and initializes the Java wrapper; the flag travels as
		// the string "true" or "false".
		_jc.CallStatic("ForceAmazonStoreFeatures", m_forceAmazonFeatures ? "true" : "false");
	}
	
	/// <summary>
	/// Cached Java class; it stays null until the first `_jc` read and is reused after that.
	/// </summary>
	private static AndroidJavaClass wrapper = null;
	private static AndroidJavaClass _jc
	{
		get
		{
			// Lazy setup: the current Android activity is read from Unity's `UnityPlayer` class
			// and handed to `InitializeWrapper` before any other Java call goes through.
			if( wrapper == null )
			{
				AndroidJavaClass jc1 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject curActivity = jc1.GetStatic<AndroidJavaObject>("currentActivity");
				
				wrapper = new AndroidJavaClass("com.pelbetia.unity3d.Wrapper");
				wrapper.CallStatic("InitializeWrapper", curActivity);
			}
			
			return wrapper;
		}
		set{}
	}
	
	/// <summary>
	/// One product entry filled in the Inspector; `price` is hidden there because
	/// `ReceivedProductInfo` sets it at runtime.
	/// </summary>
	[System.Serializable]
	public class SKUInfo
	{
		public string sku;
		[HideInInspector]
		public string price;
		public int quantity;
		public int virtual_price;
	}
	
	//
	// Store ----------------------------------------------------------------------------
	//
	
	private static void _InitializeAppPurchase( string gameObjectName )
	{
		_jc.CallStatic("InitializeAppPurchase", gameObjectName);
	}
	
	private static bool _StartPurchase( string sku )
	{
		return _jc.CallStatic<bool>("StartPurchase", sku);
	}
	
	private static bool _RestorePurchases()
	{
		return false;
	}
	
	private static bool _RequestProductInfo( string list, int num )
	{
		// The count is sent as a decimal string next to the joined id list.
		return _jc.CallStatic<bool>( "RequestProductInfo", list, num.ToString() );
	}
	
	public static void InitializeAppPurchase( string gameObjectName )
	{
		_InitializeAppPurchase( gameObjectName );
	}
	
	public static bool StartPurchase( string sku )
	{
		return _StartPurchase( sku );
	}
	
	public static bool StartPurchase( SKUInfo info )
	{
		return ( info != null ) ? StartPurchase( info.sku ) : false;
	}
	
	public static bool RestorePurchases()
	{
		return _RestorePurchases();
	}
	
	public static bool RequestProductInfo( string[] list )
	{
		// A null array throws here; an empty one sends an empty string with count 0.
		int num = list.Length;
		string str = string.Empty;
		
		// Puts one backslash after every id, so {"a","b"} becomes `a\b\` with `num` 2.
		for( int i = 0; i < num; ++i )
		{
			str += list[i];
			str += '\\';
		}
		
		return _RequestProductInfo( str, num );
	}
	
	public static bool RequestProductInfo()
	{
		// Reads the Inspector list through `s_instance`, so a bridge must have woken first; it
		// returns false when no array is set.
		SKUInfo[] a = s_instance.m_skus;
		
		if( a != null )
		{
			int num = a.Length;
			string str = string.Empty;
			
			for( int i = 0; i < num; ++i )
			{
				str += a[i].sku;
				str += '\\';
			}
			
			return _RequestProductInfo( str, num );
		}
		
		return false;
	}
	
	public static SKUInfo GetSKUInfo( string sku )
	{
		SKUInfo[] a = s_instance.m_skus;
		
		if( a != null )
		{
			// Linear search that returns the first entry whose id matches, or null when none does.
			for( int i = 0, n = a.Length; i < n; ++i )
				if( a[i].sku == sku )
					return a[i];
		}
		
		return null;
	}
	
	public static SKUInfo GetSKUInfo( int ID )
	{
		SKUInfo[] a = s_instance.m_skus;
		
		if( a != null )
		{
			int num = a.Length;
			
			// Returns null when `ID` is at or past the end of the array.
			if( ID < num )
				return a[ID];
		}
		
		return null;
	}
	
	//
	// Game Center ----------------------------------------------------------------------
	//
	
	private static void _InitializeGameCenter( string gameObjectName )
	{
		_jc.CallStatic( "InitializeGameCenter", gameObjectName );
	}
	
	public static void _LogInGC()
	{
		_jc.CallStatic( "LogInGC" );
	}
	
	public static bool _IsLoggedInGC()
	{
		return _jc.CallStatic<bool>("IsLoggedInGC");
	}
	
	public static bool _IsLoggingInGC()
	{
		return _jc.CallStatic<bool>("IsLoggingInGC");
	}
	
	private static bool _SubmitScore( int score, string leaderboard )
	{
		// The Java call takes the leaderboard first, then the score as a string.
		return _jc.CallStatic<bool>( "SubmitScore", leaderboard, score.ToString() );
	}
	
	private static bool _ShowLeaderboard( string leaderboard )
	{
		return _jc.CallStatic<bool>("ShowLeaderboard", leaderboard);
	}
	
	// No leaderboard used here, since Android does not have such a feature
	public static bool _ReportAchievement( string achievementId, float progress )
	{
		// The cast truncates toward zero, so 99.9 is sent as "99".
		int p = (int)progress;
		
		return _jc.CallStatic<bool>( "ReportAchievement", achievementId, p.ToString() );
	}
	
	public static bool _ShowAchievements()
	{
		return _jc.CallStatic<bool>("ShowAchievements");
	}
	
	private static void _TriggerAlert( string title, string message, string button )
	{
		_jc.CallStatic( "TriggerAlert", title, message, button );
	}
	
	private static void _TriggerAlert2( string data, string title, string message, string button, string cancelButton )
	{
		_jc.CallStatic( "TriggerAlert2", data, title, message, button, cancelButton );
	} 
	
	private static void _StartFlurry( string key )
	{
		_jc.CallStatic( "StartFlurry", key );
	}
	
	private static void _LogFlurryEvent( string evt, string extra )
	{
		_jc.CallStatic( "LogFlurryEvent", evt, extra );
	}
	
	private static void _StartAdMob( string gameObject, string unitID, string interstitialUnitID )
	{
		_jc.CallStatic( "_StartAdMob", gameObject, unitID, interstitialUnitID );
	}
	
	private static bool _ShowAdMobBanner( bool flag )
	{
		// Showing returns Java's answer; hiding does not ask Java for a result and returns true.
		if( flag )
			return _jc.CallStatic<bool>( "_ShowAdMobBanner" );
		
		_jc.CallStatic( "_HideAdMobBanner" );
		
		return true;
	}
	
	private static void _CacheAdMobInterstitial()
	{
		_jc.CallStatic( "_CacheAdMobInterstitial" );
	}
	
	private static bool _HasCachedAdMobInterstitial()
	{
		return _jc.CallStatic<bool>( "_HasCachedAdMobInterstitial" );
	}
	
	private static bool _ShowAdMobInterstitial()
	{
		return _jc.CallStatic<bool>( "_ShowAdMobInterstitial" );
	}
	
	//
	// Wrapper Members ------------------------------------------------------------------
	//
	
	public static void InitializeGameCenter( string gameObject )
	{
		_InitializeGameCenter( gameObject );
	}
	
	public static void LogInGameCenter()
	{
		_LogInGC();
	}
	
	public static bool IsLoggedInGameCenter()
	{
		return _IsLoggedInGC();
	}
	
	public static bool IsLoggingInGameCenter()
	{
		return _IsLoggingInGC();
	}
	
	/// <summary>
	/// One-shot latch: it is cleared only when a login actually starts, so a call made while
	/// already logged in or logging in leaves it set for a later attempt.
	/// </summary>
	private static bool s_LogInGameCenterAtApplicationStart = true;
	public static void LogInGameCenterAtApplicationStart()
	{
		if( s_LogInGameCenterAtApplicationStart && !IsLoggedInGameCenter() && !IsLoggingInGameCenter() )
		{
			s_LogInGameCenterAtApplicationStart = false;
			LogInGameCenter();
		}
	}
	
	public static bool SubmitScore( int score, string leaderboard )
	{
		return _SubmitScore( score, leaderboard );
	}
	
	public static bool ShowLeaderboard( string leaderboard )
	{
		return _ShowLeaderboard( leaderboard );
	}
	
	// No leaderboard used here, since Android does not have such a feature
	public static bool ReportAchievement( string achievementId, float progress )
	{
		return _ReportAchievement( achievementId, progress );
	}
	
	public static bool ShowAchievements()
	{
		return _ShowAchievements();
	}
	
	public static void TriggerAlert( string title, string message, string button )
	{
		_TriggerAlert( title, message, button );
	}
	
	public static void TriggerAlert2( string alertIentifier, string title, string message, string button, string cancelButton )
	{
		_TriggerAlert2( alertIentifier, title, message, button, cancelButton );
	}
	
	public static void StartFlurry( string key )
	{
		_StartFlurry( key );
	}
	
	public static void LogFlurryEvent( string evt, string extra = null )
	{
		// `extra` defaults to null and is passed on unchanged.
		_LogFlurryEvent( evt, extra );
	}
	
	public static void StartAdMob( string gameObject, string unitID, string interstitialUnitID )
	{
		_StartAdMob( gameObject, unitID, interstitialUnitID );
	}
	
	public static bool ShowAdMobBanner( bool flag )
	{
		return _ShowAdMobBanner( flag );
	}
	
	public static void CacheAdMobInterstitial()
	{
		_CacheAdMobInterstitial();
	}
	
	public static bool HasCachedAdMobInterstitial()
	{
		return _HasCachedAdMobInterstitial();
	}
	
	public static bool ShowAdMobInterstitial()
	{
		return _ShowAdMobInterstitial();
	}
	
	public static bool IsAndroidAmazon() {
		// The Inspector flag wins without any Java call; without a bridge instance the answer
		// comes from Java.
		if (s_instance != null && s_instance.m_forceAmazonFeatures) {
			return true;
		}
		return _jc.CallStatic<bool> ("IsAmazonKindle");
	}

	public static void StartChartboost( string appId, string appKey, bool impressionsUseActivities = true ) {
		// Like the other bool arguments, this one is sent as the string "true" or "false".
		_jc.CallStatic ("StartChartboost", appId, appKey, impressionsUseActivities ? "true" : "false");
	}

	public static bool ShowChartboostInterstitial()
	{
		return _jc.CallStatic<bool>( "ShowChartboostInterstitial" );
	}

	public static bool RateApp() {
		return _jc.CallStatic<bool> ("RateApp");
	}
	
	//
	// Listener -------------------------------------------------------------------------
	//
	
	public class IListener
	{
		/// <summary>
		/// Base class with empty virtual handlers, so a subclass overrides only the callbacks it
		/// needs.
		/// </summary>
		public virtual void PurchaseCompleted( string sku ){}
		public virtual void PurchaseFailed( string sku ){}
		public virtual void PurchaseCanceled( string sku ){}
		
		public virtual void PurchaseRestoreCompleted( string sku ){}
		public virtual void PurchaseRestoreFailed( string sku ){}
		
		public virtual void ReceivedProductInfo( string sku, string price ){}
		public virtual void RequestProductInfoCompleted(){}
		public virtual void RequestProductInfoFailed(){}
		
		public virtual void GameCenterLoginFailed(){}
		public virtual void GameCenterLoginCompleted(){}
		
		public virtual void LeaderboardLoadCompleted( string leaderboard ){}
		public virtual void LeaderboardLoadFailed( string leaderboard ){}
		
		public virtual void SubmitScoreCompleted( string leaderboard ){}
		public virtual void SubmitScoreFailed( string leaderboard ){}
		
		public virtual void LoadAchievementsCompleted(){}
		public virtual void LoadAchievementsFailed(){}
		
		public virtual void ReportAchievementCompleted( string achievement ){}
		public virtual void ReportAchievementFailed( string achievement ){}
		
		public virtual void AlertCanceled( string data ){}
		public virtual void AlertConfirmed( string data ){}
		
		public virtual void HWBackButtonPressed() {}
	}
	
	/// <summary>
	/// Starts as a no-op listener, so the message handlers can call it without first setting one.
	/// </summary>
	public static IListener s_listener = new IListener();
	
	public static void SetListener( IListener listener )
	{
		// Passing null restores a no-op listener instead of leaving the field null, which the
		// handlers below would dereference.
		s_listener = ( listener != null ) ? listener : new IListener();
	}
	
	//
	// Messages -------------------------------------------------------------------------
	//
	
	void Update()
	{
		// On Android, Unity reports the hardware back key as Escape. Java is asked only on key
		// release, and the listener hears about it only when Java reports the press as unhandled
		// (false).
		if( Input.GetKeyUp( KeyCode.Escape ) && !_jc.CallStatic<bool>( "OnBackButtonPressed" ) )
			if( s_listener != null )
				s_listener.HWBackButtonPressed();
	}
	
	void OnDestroy()
	{
		// Only the surviving singleton tells Java the app is going away; copies destroyed in
		// `Awake` do not.
		if( s_instance == this )
			_jc.CallStatic( "OnApplicationDestroy" );
	}
	
	void OnApplicationPause( bool flag )
	{
		// `true` means the app is being paused, and `false` means it is resuming.
		if( flag )
			_jc.CallStatic( "OnApplicationPause" );
		else
			_jc.CallStatic( "OnApplicationResume" );
	}
	
	void PurchaseCompleted( string sku )
	{
		s_listener.PurchaseCompleted( sku );
	}
	
	void PurchaseFailed( string sku )
	{
		s_listener.PurchaseFailed( sku );
	}
	
	void PurchaseCanceled( string sku )
	{
		s_listener.PurchaseCanceled( sku );
	}
	
	void PurchaseRestoreCompleted( string sku )
	{
		s_listener.PurchaseRestoreCompleted( sku );
	}
	
	void PurchaseRestoreFailed( string sku )
	{
		s_listener.PurchaseRestoreFailed( sku );
	}
	
	void ReceivedProductInfo( string list )
	{
		// Splits at the first backslash: "coins\1.99" gives sku "coins" and price "1.99". Any
		// later backslashes stay in the price, and a string with no backslash does nothing.
		int n = list.Length;
		
		for( int i = 0; i < n; ++i )
		{
			if( list[i] == '\\' )
			{
				string sku = list.Substring( 0, i );
				string price = list.Substring( i + 1, n - (i + 1) );
				// An id missing from `m_skus` is not stored, but the listener still hears about
				// it.
				SKUInfo info = GetSKUInfo( sku );
				
				if( info != null )
					info.price = price;
				
				s_listener.ReceivedProductInfo( sku, price );
				
				break;
			}
		}
	}
	
	/// <summary>
	/// The string argument is required by the message signature and is ignored.
	/// </summary>
	void RequestProductInfoCompleted( string dummy )
	{
		s_listener.RequestProductInfoCompleted();
	}
	
	void RequestProductInfoFailed( string dummy )
	{
		s_listener.RequestProductInfoFailed();
	}
	
	void GameCenterLoginFailed( string dummy )
	{
		s_listener.GameCenterLoginFailed();
	}
	
	void GameCenterLoginCompleted( string dummy )
	{
		s_listener.GameCenterLoginCompleted();
	}
	
	void LeaderboardLoadCompleted( string leaderboard )
	{
		s_listener.LeaderboardLoadCompleted( leaderboard );
	}
	
	void LeaderboardLoadFailed( string leaderboard )
	{
		s_listener.LeaderboardLoadFailed( leaderboard );
	}
	
	void SubmitScoreCompleted( string leaderboard )
	{
		s_listener.SubmitScoreCompleted( leaderboard );
	}
	
	void SubmitScoreFailed( string leaderboard )
	{
		s_listener.SubmitScoreFailed( leaderboard );
	}
	
	void LoadAchievementsCompleted( string dummy )
	{
		s_listener.LoadAchievementsCompleted();
	}
	
	void LoadAchievementsFailed( string dummy )
	{
		s_listener.LoadAchievementsFailed();
	}
	
	void ReportAchievementFailed( string achievement )
	{
		s_listener.ReportAchievementFailed( achievement );
	}
	
	void ReportAchievementCompleted( string achievement )
	{
		s_listener.ReportAchievementCompleted( achievement );
	}
	
	void AlertCanceled( string data )
	{
		s_listener.AlertCanceled( data );
	}
	
	void AlertConfirmed( string data )
	{
		s_listener.AlertConfirmed( data );
	}

	[SerializeField]
	internal bool m_forceAmazonFeatures;

	[SerializeField]
	internal SKUInfo[] m_skus;

	/// <summary>
	/// The first bridge to wake, or null before any has.
	/// </summary>
	internal static GALDEVEX_Bridge s_instance = null;
}
