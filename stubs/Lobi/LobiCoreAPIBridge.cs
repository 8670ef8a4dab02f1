// SDK stand-in: the Lobi community service's account API; calls are logged and sign-up never completes (no callback is sent).
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	public static class LobiCoreAPIBridge
	{
		public static void SignupWithBaseName(string _gameObjectName, string _callbackMethodName, string _baseName, string _exId, string _iv)
		{
			Debug.Log("LobiCoreAPIBridge.SignupWithBaseName: no Lobi service here");
		}

		public static void UpdateUserName(string _gameObjectName, string _callbackMethodName, string _userName)
		{
			Debug.Log("LobiCoreAPIBridge.UpdateUserName: no Lobi service here");
		}
	}
}
