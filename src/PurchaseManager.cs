/*
 * Wraps a PurchasePlugin. Init fetches the plugin and passes it this GameObject's name, after
 * which Purchase forwards requests to it. Results come back through the On methods, which hand
 * them to the callbacks stored by the latest Purchase call.
 */
using UnityEngine;
using System;

/// <summary>
/// プラグインプラットフォームごとのPurchaseManager.
/// </summary>
public class PurchaseManager : MonoBehaviour {

	private PurchasePlugin purchasePlugin;

	/// <summary>
	/// ゲームオブジェクトを非アクティブにしても生き残らせたいので、
	/// privateコンストラクタにしてインスタンスをキャッシュします.
	/// </summary>
	private static PurchaseManager _instance;

	/// <summary>
	/// Each Purchase call replaces all three, so only the latest purchase is told its result; a
	/// null callback drops that result.
	/// </summary>
	private Action<string> completedCallback;
	private Action<string> failedCallback;
	private Action<string> deferredCallback;

	private PurchaseManager ()
	{
		_instance = this;
	}

	public void Init()
	{
		purchasePlugin = PurchasePlugin.GetInstance();
		purchasePlugin.Init (this.name);
	}

	public bool Purchase (string productId, string userId)
	{
		// The shorter overloads pass null for the callbacks they lack.
		return Purchase (productId, userId, null, null);
	}

	public bool Purchase (string productId, string userId, Action<string> completed)
	{
		return Purchase (productId, userId, completed, null);
	}

	public bool Purchase (string productId, string userId, Action<string> completed, Action<string> failed)
	{
		return Purchase (productId, userId, completed, failed, null);
	}

	public bool Purchase (string productId, string userId, Action<string> completed, Action<string> failed, Action<string> deferred)
	{
		completedCallback = completed;
		failedCallback = failed;
		deferredCallback = deferred;
		// Init must have run first, since purchasePlugin is only assigned there.
		return purchasePlugin.Purchase (productId, userId);
	}
	
	public void ResumeFailedReceipt()
	{
		//安全策です。urlのacceptタグ等何らかの要因でこれる可能性があります。
		if(PlayerPrefs.GetInt("HistoryId", 0) != 0){
		}
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static PurchaseManager instance
	{
		// Holds whatever the constructor last stored; null until one has been constructed.
		get { return _instance; }
	}
	
	/// <summary>
	/// iOS用.
	/// </summary>
	/// <param name="result">Result.</param>
	public void OnPurchaseSuccess(string result)
	{
		if(completedCallback == null)
			return;
		
		completedCallback(result);
	}

	public void OnSetupFailed(string reason)
	{
		// Setup failures and purchase failures both go to failedCallback.
		if(failedCallback == null)
			return;
		failedCallback(reason);
	}

	public void OnPurchaseFailed(string reason)
	{
		if(failedCallback == null)
			return;
		failedCallback(reason);
	}

	public void OnPurchaseDeferred(string reason)
	{
		if(deferredCallback == null)
			return;
		deferredCallback(reason);
	}
	
	public void OnDestroy()
	{
		// Null when Init never ran.
		if(purchasePlugin != null)
			purchasePlugin.OnDestroy();
	}

}
