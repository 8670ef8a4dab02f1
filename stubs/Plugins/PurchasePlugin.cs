// Device stand-in: the Google Play billing plugin: every purchase is answered unpaid (the player cancels) through PurchaseManager's callbacks.
using UnityEngine;

public class PurchasePlugin
{
	// IABHELPER_USER_CANCELLED as PurchaseButtonParts names it.
	const int UserCancelled = -1005;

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
		Debug.Log("PurchasePlugin.Purchase(" + _productId + "): not paid, cancelled");
		NativeMessageQueue.Send(objectName, "OnPurchaseFailed", "{\"response\":" + UserCancelled + "}");
		return true;
	}

	public void OnDestroy()
	{
	}
}
