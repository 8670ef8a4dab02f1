// Device stand-in: the Google Play billing plugin on a device without billing: every purchase is answered unpaid (billing unavailable) through PurchaseManager's callbacks.
using UnityEngine;

public class PurchasePlugin
{
	// BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE as PurchaseButtonParts names it.
	const int BillingUnavailable = 3;

	static PurchasePlugin instance;

	// Set only by a test: the receipt the next purchase succeeds with.
	static string nextReceipt;

	// The object whose On... methods receive the results.
	string objectName;

	public static PurchasePlugin GetInstance()
	{
		if (instance == null)
		{
			instance = new PurchasePlugin();
		}
		return instance;
	}

	/// <summary>
	/// For tests only (nothing in the game calls it): the next Purchase succeeds and hands
	/// <paramref name="_receiptJson"/> to OnPurchaseSuccess.
	/// </summary>
	public static void CompleteNextPurchaseForTest(string _receiptJson)
	{
		nextReceipt = _receiptJson;
	}

	public void Init(string _objectName)
	{
		objectName = _objectName;
	}

	/// <summary>
	/// Accepts the request (true); the answer arrives on a later frame.
	/// </summary>
	public bool Purchase(string _productId, string _payload)
	{
		if (nextReceipt != null)
		{
			string _receipt = nextReceipt;
			nextReceipt = null;
			Debug.Log("PurchasePlugin.Purchase(" + _productId + "): completed for a test");
			NativeMessageQueue.Send(objectName, "OnPurchaseSuccess", _receipt);
			return true;
		}
		Debug.Log("PurchasePlugin.Purchase(" + _productId + "): billing unavailable");
		NativeMessageQueue.Send(objectName, "OnPurchaseFailed", "{\"response\":" + BillingUnavailable + "}");
		return true;
	}

	public void OnDestroy()
	{
	}
}
