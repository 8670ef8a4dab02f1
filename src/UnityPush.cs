/*
 * On Start, registers the device for push messages through an Android plugin and names this
 * GameObject as the callback target. OnRegistered then stores the returned registrationId as the
 * device token.
 */
using UnityEngine;
using System;

public class UnityPush : MonoBehaviour {
	// Use this for initialization
	public void Start () {
		try
		{
			AndroidJavaClass jc = new AndroidJavaClass("jp.co.beltedor.unity_plugins.gcm.GcmPlugin");
			AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getInstance");
			jo.Call("setGameObject", gameObject.name);
			jo.Call<bool>("getRegistrationId");
		}
		catch(Exception e)
		{
			// Any failure is only logged, and no token is set.
			Debug.LogWarning("UnityPush Android : \n" + e.Message + ":\n" + e.ToString());
		}
	}

	#region Registration Id
	// 登録成功コールバック
	public void OnRegistered(string reg)
	{
		JSONObject json = new JSONObject(reg);
		var registrationId = json["registrationId"].str;
		UserInfo.Instance.DeviceToken = registrationId;
	}

	// 登録抹消成功コールバック
	public void OnUnregistered(string unreg)
	{
	}

	// エラーコールバック
	public void OnError(string err)
	{
	}

	// 受信コールバック
	public void OnMessage(string msg)
	{
	}
	#endregion
}
