// SDK stand-in: the Partytrack install and payment tracking SDK; calls are logged and do nothing.
using UnityEngine;

public static class Partytrack
{
	public static void start(int _appId, string _appKey)
	{
		Debug.Log("Partytrack.start: no tracking SDK here");
	}

	public static void sendEvent(int _eventId)
	{
		Debug.Log("Partytrack.sendEvent " + _eventId + ": no tracking SDK here");
	}

	public static void sendPayment(string _itemName, int _itemNum, string _currency, double _itemPrice)
	{
		Debug.Log("Partytrack.sendPayment " + _itemName + ": no tracking SDK here");
	}
}
