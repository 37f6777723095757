/*
 * A Unity component that forwards ads, rating, tell-a-friend, info screens, event logging and
 * purchases to a native Android Java class, and routes native replies back to a static delegate.
 * Awake records the shared instance and keeps its GameObject across scene loads. Start binds the
 * static Java class once and sends the GameObject name so native code can message this object by
 * name. Most static calls go through that binding and throw if no instance has run Start. Native
 * messages arrive on the handler methods at the end, which forward them to the delegate when one
 * is set. Rating state and SetBool/GetBool live in PlayerPrefs as 0/1 ints.
 */
using UnityEngine;

public class galdevex_lorvoza : MonoBehaviour {

	/// <summary>
	/// Overwritten by every Awake, so the most recently awoken instance is the one returned;
	/// duplicates are not destroyed.
	/// </summary>
	private static galdevex_lorvoza s_instance;
	public static galdevex_lorvoza SharedInstance
	{
		get { return s_instance; }
		// Setter ignores assignments; the instance is set only in Awake.
		set { }
	}
	
	/// <summary>
	/// The int value crosses to native code, so reordering these members changes what native code
	/// receives.
	/// </summary>
	public enum AdsOrigin
	{
		Top,
		Bottom,
	};
	
	/// <summary>
	/// Explicit values are sent as int strings through LogEvent, so renumbering changes the events
	/// native code records.
	/// </summary>
	public enum LogEventType
	{
		GameCompleted = 0,
		RateCanceled = 1,
		PurchaseMenuShown = 2,
		PurchaseButtonPressed = 3,
		LevelStart = 4,
		LevelFinished = 5,
		MinigameStart = 6,
		MinigameFinished = 7,
		MinigameSkipped = 8,
		TellAFriend = 9,
		CustomEvent = 10,
	};
	
	public enum TellAFriendResult
	{
		Sent = 0,
		Saved = 1,
		Canceled = 2,
		Failed = 3,
		Unknown = 4,
	};
	
	/// <summary>
	/// Failed has no explicit value and so is 0, between Canceled (-1) and Succeded (1).
	/// </summary>
	public enum PurchaseState
	{
		Failed,
		Canceled = -1,
		Succeded = 1,
	};
	
	/// <summary>
	/// Base class with empty virtual callbacks; a subclass overrides only the ones it needs, and
	/// any it skips stay no-ops.
	/// </summary>
	public class IDelegate
	{
		public virtual void BrandingScreenCompleted(){}
		public virtual void MoreGamesScreenCompleted(){}
		public virtual void InAppRatingCompleted(){}
		public virtual void TellAFriendCompleted( TellAFriendResult result ){}
		public virtual void ShouldShowMainMenu(){}
		public virtual void NewsLetterCompleted(){}
		
		public virtual void RecievedProductInfo( ProductInfo answer ){}
		public virtual void RecievedPurchaseAnswer( ProductInfo answer ){}
		public virtual void RecievedRestorePurchaseAnswer( ProductInfo answer ){}
	};
	
	public class ProductInfo
	{
		public PurchaseState	purchase_state;
		public string			ID;
		public string			title;
		public string			desc;
		public string			currency;
		public string			price;
	};
	
	private static IDelegate s_delegate;
	public static IDelegate Delegate
	{
		get { return s_delegate; }
		// Only the first non-null assignment sticks; later sets are ignored, including attempts to
		// clear it.
		set { if( s_delegate == null ) s_delegate = value; }
	}
	
	/// <summary>
	/// Only the purchase state is derived from the message; the other fields are always null. Any
	/// unrecognized text, including empty, maps to Failed.
	/// </summary>
	public static ProductInfo StringToProductInfo( string str )
	{
		ProductInfo inf = new ProductInfo();
		
		// Comparisons are exact and case-sensitive, so "purchase_succeded" maps to Failed.
		if( str == "PURCHASE_SUCCEDED" )
		{
			inf.purchase_state = PurchaseState.Succeded;
		}
		else if( str == "PURCHASE_CANCELED" )
		{
			inf.purchase_state = PurchaseState.Canceled;
		}
		else
		{
			inf.purchase_state = PurchaseState.Failed;
		}
		
		inf.ID = null;
		inf.title = null;
		inf.desc = null;
		inf.currency = null;
		inf.price = null;
		
		return inf;
	}
	
	/// <summary>
	/// Static and null until the first Start calls Initialize; the pause and destroy handlers check
	/// for null, the other native calls do not.
	/// </summary>
	private static AndroidJavaClass jClass = null;
	/// <summary>
	/// Per instance, so each new component still runs Initialize in its own Start and rebinds the
	/// shared jClass.
	/// </summary>
	private bool m_initialized = false;
	
	//------Start Android only code------------------------------
	//calls to java
	private static void galdevex_lorvoza_unity_Initialize(string gameObjectName , int adsOrigin)
	{
		AndroidJavaClass jUnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jCurrentActivity = jUnityPlayerClass.GetStatic<AndroidJavaObject> ("currentActivity");
		
		// Replaces any earlier binding each time Initialize runs.
		jClass = new AndroidJavaClass("com.galdevex.lorvoza.Manager");
		
		if( jClass == null )
			Debug.Log( "CACAAAAAAAT CLASA NULA" );
		
		if( gameObjectName == null )
			Debug.Log( "CACAAAAAAAT NUME OBIECT NULA NULA" );
		
		// Ads origin is sent as its int value in string form, so Top is "0" and Bottom is "1".
		jClass.CallStatic( "Initialize", jCurrentActivity, gameObjectName, adsOrigin.ToString() );
	}
	
	private static void galdevex_lorvoza_unity_SetAdsOrigin(int adsOrigin)
	{	
		// Uses jClass, which is set only by Initialize in Start, so calling before Start throws.
		jClass.CallStatic ("SetAdsOrigin", adsOrigin.ToString());
	}
	
	private static void galdevex_lorvoza_unity_ShowAds()
	{
		jClass.CallStatic ("ShowAds");
	}
	
	private static void galdevex_lorvoza_unity_StopAds()
	{
		jClass.CallStatic ("HideAds");
	}
	
	private static void galdevex_lorvoza_unity_ShowMoregames()
	{
		jClass.CallStatic ("ShowMoreGames");
	}

	private static void galdevex_lorvoza_unity_LogEvent(int type, string param)
	{	
		jClass.CallStatic ("LogEvent", type.ToString(), param);
	}
	
	private static int galdevex_lorvoza_unity_HasRatedApp()
	{
		// A missing key reads as 0, so the app counts as not rated until the flag is set.
		return (PlayerPrefs.GetInt("com.galdevex.lorvoza.unity.app.rated") != 0) ? 1 : 0;
	}
	
	private static int galdevex_lorvoza_unity_CanRateApp()
	{
		// The app can still be rated while it has not been rated.
		return (galdevex_lorvoza_unity_HasRatedApp() == 0) ? 1 : 0;
	}
	
	private static void galdevex_lorvoza_unity_RateApp()
	{
		jClass.CallStatic ("RateApp");
	}
	
	private static void galdevex_lorvoza_unity_RateAppInGame()
	{
		jClass.CallStatic ("RateAppInGame");
	}
	
	private static int galdevex_lorvoza_unity_TellAfriend( string	game_title,
											string	ipad_image,
											string	iphone_image,
											string	subject,
											string	body )
	{
		// Native code returns an int; the public TellAfriend treats only 1 as success.
		return jClass.CallStatic<int>( "TellAfriend", game_title, ipad_image, iphone_image, subject, body );
	}
	
	private static void galdevex_lorvoza_unity_ShowNewsLetter()
	{
		jClass.CallStatic( "ShowNewsLetter" );
	}
	
	private static void galdevex_lorvoza_unity_ShowTermsOfService()
	{
		jClass.CallStatic( "ShowTermsOfService" );
	}
	
	private static void galdevex_lorvoza_unity_ShowSupport()
	{
		jClass.CallStatic( "ShowSupport" );
	}
	
	private static void galdevex_lorvoza_unity_ShowPrivacy()
	{
		jClass.CallStatic( "ShowPrivacy" );
	}
	
	
	/// <summary>
	/// Stored as 1 or 0; GetBool treats any nonzero value as true and a missing key as false.
	/// </summary>
	private static void galdevex_lorvoza_unity_SetBool(string key, bool val)
	{
		PlayerPrefs.SetInt(key, (val ? 1 : 0));
	}
	
	private static bool galdevex_lorvoza_unity_GetBool(string key)
	{
		return ((PlayerPrefs.GetInt(key) != 0) ? true : false);
	}
	
	private static void galdevex_lorvoza_unity_StartPurchase(string item_id)
	{
		jClass.CallStatic( "StartPurchase", item_id );
	}
	
	private static void galdevex_lorvoza_unity_RestorePurchases()
	{
		jClass.CallStatic( "RestorePurchases" );
	}
	
	/// <summary>
	/// Always false, so AreCheatsEnabled is false on this platform.
	/// </summary>
	private static bool galdevex_lorvoza_unity_AreCheatsEnabled()
	{
		return false;
	}
	//-------------End Android only code
	
	//called from unity
	public static void SetAdsOrigin(AdsOrigin adsOrigin)
	{
		galdevex_lorvoza_unity_SetAdsOrigin((int)adsOrigin);
	}
	
	/// <summary>
	/// Tracks only what this class last requested, not what native code actually displays.
	/// </summary>
	private static bool s_adsShown = false;
	public static bool AreAdsShown()
	{
		return s_adsShown;
	}
	
	/// <summary>
	/// Returns true without checking any native result; the flag is set before the call.
	/// </summary>
	public static bool ShowAds()
	{
		s_adsShown = true;
		galdevex_lorvoza_unity_ShowAds();
		return true;
	}
	
	public static void StopAds()
	{
		s_adsShown = false;
		galdevex_lorvoza_unity_StopAds();
	}

	/// <summary>
	/// The custom event is logged before the screen opens.
	/// </summary>
	public static bool ShowMoregames()
	{
		LogEvent(LogEventType.CustomEvent,"Opened More Games");

		galdevex_lorvoza_unity_ShowMoregames ();
		return true;
	}

	public static void LogEvent( LogEventType type, string param = null )
	{	
		galdevex_lorvoza_unity_LogEvent( (int) type, param );
	}

	public static bool HasRatedApp ()
	{
		return (galdevex_lorvoza_unity_HasRatedApp () == 1);
	}

	public static bool CanRateApp ()
	{
		return (galdevex_lorvoza_unity_CanRateApp () == 1);
	}

	/// <summary>
	/// CanRateApp is the negation of HasRatedApp, so both tests reduce to one check: the rated key
	/// is zero or missing. This class only reads that key, so the gate stays open until something
	/// else writes a nonzero value.
	/// </summary>
	public static bool RateApp ()
	{
		if (!HasRatedApp () && CanRateApp()) {
			LogEvent (LogEventType.CustomEvent,"Opened Rate App");

			galdevex_lorvoza_unity_RateApp ();
			return (true);
		}
		return (false);
	}
	
	/// <summary>
	/// Same gate and the same logged text as RateApp; completion comes back through
	/// OnRateAppInGame_Completed.
	/// </summary>
	public static bool RateAppInGame ()
	{
		if (!HasRatedApp () && CanRateApp()) {
			LogEvent (LogEventType.CustomEvent,"Opened Rate App");
			
			galdevex_lorvoza_unity_RateAppInGame ();
			return (true);
		}
		return (false);
	}
	
	public static bool TellAfriend( string	game_title,
											string	ipad_image,
											string	iphone_image,
											string	subject,
											string	body )
	{
		// The event is logged before the attempt, whatever its result.
		LogEvent( LogEventType.TellAFriend, null );

		return ( 1 == galdevex_lorvoza_unity_TellAfriend( game_title,
		                                        ipad_image,
		                                        iphone_image,
		                                        subject,
		                                        body ) );
	}
	
	/// <summary>
	/// This and the three following Show methods return true unconditionally once the native call
	/// returns.
	/// </summary>
	public static bool ShowNewsLetter()
	{
		galdevex_lorvoza_unity_ShowNewsLetter();
		return true;
	}

	public static bool ShowTermsOfService()
	{
		galdevex_lorvoza_unity_ShowTermsOfService();
		return true;
	}

	public static bool ShowSupport()
	{
		galdevex_lorvoza_unity_ShowSupport();
		return true;
	}
	
	public static bool ShowPrivacy()
	{
		galdevex_lorvoza_unity_ShowPrivacy();
		return true;
	}

	public static void SetBool(string key, bool val)
	{
		galdevex_lorvoza_unity_SetBool (key, val);
	}
	
	public static bool GetBool(string key)
	{
		return (galdevex_lorvoza_unity_GetBool (key));
	}
	
	/// <summary>
	/// True means only that the request was sent; the outcome arrives later through
	/// OnPurchase_PurchaseAnswer.
	/// </summary>
	public static bool StartPurchase( string item_id )
	{
		galdevex_lorvoza_unity_StartPurchase( item_id );
		return true;
	}
	
	public static bool RestorePurchases()
	{
		galdevex_lorvoza_unity_RestorePurchases();
		return true;
	}
	
	public static bool AreCheatsEnabled()
	{
		return galdevex_lorvoza_unity_AreCheatsEnabled();
	}
	
	/// <summary>
	/// No duplicate check: every instance claims s_instance and persists across scene loads.
	/// </summary>
	void Awake ()
	{
		s_instance = this;
		GameObject.DontDestroyOnLoad (this.gameObject);
	}
	
	void Start()
	{
		// Guards against initializing native code twice for this component.
		if( !m_initialized )
		{
			m_initialized = true;
			// Native replies are addressed to this GameObject by name, so renaming it breaks
			// delivery to the handlers below.
			galdevex_lorvoza_unity_Initialize (this.gameObject.name, (int)m_initialAdsOrigin);
		}
	}

	void OnApplicationPause (bool pause)
	{
		// Skips forwarding until Start has bound the Java class; Unity passes true when pausing
		// and false when resuming.
		if (jClass != null) {
			if (pause == true) {
				jClass.CallStatic ("onPause");
			} else {
				jClass.CallStatic ("onResume");
			}
		}
	}

	void OnDestroy ()
	{
		// jClass is static, so destroying any instance sends onDestroy once the class is bound.
		if (jClass != null) {
			jClass.CallStatic ("onDestroy");
		}
	}


	/// <summary>
	/// Read only once, in Start; later changes need SetAdsOrigin.
	/// </summary>
	public AdsOrigin m_initialAdsOrigin = AdsOrigin.Top;
	
	
	
	
	
    //function respond to messages from native android library
    void OnBrandingScreen_Completed(string message)
    {
		// The message text is ignored; only the arrival of the message matters.
		if( s_delegate != null )
			s_delegate.BrandingScreenCompleted();
    }
	
	void OnShouldShowMainMenu(string message)
	{
		if( s_delegate != null )
			s_delegate.ShouldShowMainMenu();
	}
	
	void OnMoreGamesScreen_Completed(string message)
	{
		if( s_delegate != null )
			s_delegate.MoreGamesScreenCompleted();
	}
	
	void OnRateAppInGame_Completed(string message)
	{
		if( s_delegate != null )
			s_delegate.InAppRatingCompleted();
	}
	
	void OnTellAfriend_Completed(string state)
	{
		if( s_delegate != null )
		{
		// Compares exact uppercase strings; any other value notifies nothing. A null state throws.
		if (state.Equals ("SENT"))
			s_delegate.TellAFriendCompleted( TellAFriendResult.Sent );
		else if (state.Equals ("SAVED"))
			s_delegate.TellAFriendCompleted( TellAFriendResult.Saved );
		else if (state.Equals ("CANCELED"))
			s_delegate.TellAFriendCompleted( TellAFriendResult.Canceled );
		else if (state.Equals ("FAILED"))
			s_delegate.TellAFriendCompleted( TellAFriendResult.Failed );
		else if (state.Equals ("UNKNOWN"))
			s_delegate.TellAFriendCompleted( TellAFriendResult.Unknown );
		}	
	}
	
	void OnNewsLetterScreen_Completed(string message)
	{
		if( s_delegate != null )
			s_delegate.NewsLetterCompleted();
	}
	
	//in-app
	void OnPurchase_GetProductInformation(string message)
	{
		// The delegate only learns the purchase state; product fields arrive as null.
		if( s_delegate != null )
			s_delegate.RecievedProductInfo( StringToProductInfo( message ) );
	}
	
	/// <summary>
	/// The native answer text becomes Succeded, Canceled or Failed; any other text counts as
	/// Failed.
	/// </summary>
	void OnPurchase_PurchaseAnswer(string message)
	{
		if( s_delegate != null )
			s_delegate.RecievedPurchaseAnswer( StringToProductInfo( message ) );
	}
	
	void OnPurchase_PurchaseRestoreAnswer(string message)
	{
		// Same state mapping as purchase answers, so a restore reply the mapping does not
		// recognize is reported as Failed.
		if( s_delegate != null )
			s_delegate.RecievedRestorePurchaseAnswer( StringToProductInfo( message ) );
	}
	
}
