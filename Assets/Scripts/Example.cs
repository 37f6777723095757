/*
 * Chooses a store backend in Awake, attaching the Amazon component when GALDEVEXAmazon reports
 * itself available and the Google one otherwise, then registers a listener that logs purchase
 * results. The immediate-mode GUI offers purchase and restore buttons, plus an achievements button
 * shown only when Amazon is available.
 */
using UnityEngine;

public class Example : MonoBehaviour {
	public bool mAsyncFlag = false;
	/// <summary>
	/// These fixed pixel rects position the buttons directly, so the GUILayout area and
	/// FlexibleSpace calls do not move them.
	/// </summary>
	private Rect mPurchaseRect = new Rect(50, 90, 150, 80);
	private Rect mPurchaseRestoreRect = new Rect(50, 200, 150, 80);
	private Rect mShowAchievementsRect = new Rect(50, 310, 150, 80);
	public string mSKU_AmazonStore = "GG-AMS-PuppetFull-CE";
	public string mSKU_GoogleStore = "missing";

	private void Awake() {
		if (GALDEVEXAmazon.IsAvailable()) {
			gameObject.AddComponent(typeof(GALDEVEXAmazon));
			GALDEVEXAmazon.InitializeGameCircle( true, false );
		}
		else {
			gameObject.AddComponent(typeof(GALDEVEXGoogle));
		}
		GALDEVEXStore.SetPurchaseListener( new PurchaseListener() );
	}

	private void OnGUI ()
	{
		GUILayout.BeginVertical();
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

		GUILayout.FlexibleSpace();
		if ( GUI.Button ( mPurchaseRect, "Start Purchase" ) ) {
			// The SKU is chosen by the same availability test as Awake, so it matches the attached
			// component.
			GALDEVEXStore.StartPurchase( (GALDEVEXAmazon.IsAvailable()) ? mSKU_AmazonStore : mSKU_GoogleStore, mAsyncFlag );
		}

		GUILayout.FlexibleSpace();
		if ( GUI.Button ( mPurchaseRestoreRect, "Restore Purchases" ) ) {
			GALDEVEXStore.RestorePurchases( mAsyncFlag );
		}

		if (GALDEVEXAmazon.IsAvailable()) {
			GUILayout.FlexibleSpace();
			if ( GUI.Button ( mShowAchievementsRect, "Show Achievements" ) ) {
				GALDEVEXAmazon.ShowAchievements();
			}
		}

		GUILayout.FlexibleSpace();

		GUILayout.EndArea();
		GUILayout.EndVertical();
	}
	protected class PurchaseListener: GALDEVEXStore.IPurchaseListener {
		/// <summary>
		/// Answers are only logged, labelled by the store detected at call time.
		/// </summary>
		public void OnPurchaseAnswer( GALDEVEXStore.PurchaseState state ) {
			if (GALDEVEXAmazon.IsAvailable()) {
				Debug.Log ("Amazon Store OnPurchaseAnswer() " + state.ToString ());
			}
			else {
				Debug.Log ("Google Store OnPurchaseAnswer() " + state.ToString ());
			}
		}
		
		public void OnPurchaseRestoreAnswer( GALDEVEXStore.PurchaseState state ) {
			if (GALDEVEXAmazon.IsAvailable()) {
				Debug.Log ("Amazon Store OnPurchaseRestoreAnswer() " + state.ToString ());
			}
			else {
				Debug.Log ("Google Store OnPurchaseRestoreAnswer() " + state.ToString ());
			}
		}
	}
}
