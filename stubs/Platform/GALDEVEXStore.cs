// Stand-in for the publisher SDK's store facade (GALDEVEXStore, with IPurchaseListener and
// PurchaseState). There is no store here: every purchase and every restore is answered to the
// listener as not bought (Failed).
using System.Collections;
using UnityEngine;

public static class GALDEVEXStore
{
	/// <summary>
	/// Receives the store's answers.
	/// </summary>
	public interface IPurchaseListener
	{
		void OnPurchaseAnswer(PurchaseState state);
		void OnPurchaseRestoreAnswer(PurchaseState state);
	}

	/// <summary>
	/// The values of the publisher library's own purchase states (galdevex_lorvoza.PurchaseState).
	/// </summary>
	public enum PurchaseState
	{
		Failed = 0,
		Canceled = -1,
		Succeded = 1
	}

	// Data ---

	private static IPurchaseListener s_listener;

	// Methods ---

	public static void SetPurchaseListener(IPurchaseListener listener)
	{
		s_listener = listener;
	}

	/// <summary>
	/// Answered as not bought: at once, or on the next frame when async.
	/// </summary>
	public static void StartPurchase(string sku, bool async)
	{
		Debug.Log("GALDEVEXStore.StartPurchase(" + sku + ", async " + async + "): no store here, not bought");
		Answer(false, async);
	}

	/// <summary>
	/// Nothing was bought, so nothing is restored: answered as not bought.
	/// </summary>
	public static void RestorePurchases(bool async)
	{
		Debug.Log("GALDEVEXStore.RestorePurchases(async " + async + "): no store here, nothing restored");
		Answer(true, async);
	}

	private static void Answer(bool restore, bool async)
	{
		if (!async)
		{
			Deliver(restore);
			return;
		}

		GameObject answerer = new GameObject("GALDEVEXStore answer");
		answerer.AddComponent<Answerer>().StartCoroutine(DeliverNextFrame(answerer, restore));
	}

	private static IEnumerator DeliverNextFrame(GameObject answerer, bool restore)
	{
		yield return null;
		Deliver(restore);
		Object.Destroy(answerer);
	}

	private static void Deliver(bool restore)
	{
		if (s_listener == null)
		{
			return;
		}

		if (restore)
		{
			s_listener.OnPurchaseRestoreAnswer(PurchaseState.Failed);
		}
		else
		{
			s_listener.OnPurchaseAnswer(PurchaseState.Failed);
		}
	}

	/// <summary>
	/// Runs the coroutine of an async answer.
	/// </summary>
	private class Answerer : MonoBehaviour
	{
	}
}
