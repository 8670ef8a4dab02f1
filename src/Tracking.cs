/*
 * Singleton that starts the Partytrack SDK in Start and forwards tutorial-finish, event and
 * payment calls to it.
 */
using UnityEngine;

public class Tracking : SingletonAppMonoBehaviour<Tracking> {
	private const int PartytrackID = 0;
	private const string PartytrackSecret = "YOUR_PARTYTRACK_APP_KEY";
	private const int TutorialFinishEventID = 7446;

	void Start () {
		Partytrack.start(PartytrackID, PartytrackSecret);
	}

	/// <summary>
	/// Sends the fixed tutorial-finish event id through SendEvent.
	/// </summary>
	public void SendTutorialFinishEvent () {
		SendEvent(TutorialFinishEventID);
	}

	public void SendEvent (int id) {
		Partytrack.sendEvent(id);
	}

	public void SendPayment (string sku, double price, string currency, int amount, string transactionId) {
		Partytrack.sendPayment(sku, amount, currency, price);
	}
}
