/*
 * Battle chat panel built on Messages. On the first show after each prepare, it reads the user's
 * battle id, loads rows, and starts a loop. Every half second that loop redraws the guild score
 * slots from cached "battle_condition". Messages come from the cache key "battle_comments_" plus
 * the battle id, trimmed to the 50 newest, and the last created_at is reported to Common. Posts
 * and stamps go to the comments endpoints carrying the battle id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleMessages : Messages
{
	public string battleId;
	public Transform yellowTr;
	public Transform redTr;
	public Transform blueTr;
	public Transform greenTr;

	/// <summary>
	/// Reset to true in OnPrepare so that only the first OnShow after each prepare runs the setup.
	/// </summary>
	protected bool isFirstShown = true;
	public  int lastMessageCreatedAt = 0;

	public override string messageType {
		get {
			return "battle_comment";
		}
		// The setter stores into messageType_, but the getter always returns "battle_comment".
		set {
			messageType_ = value;
		}
	}
	public override string messageQuery {
		get {
			// With no battle id, no temp_battle_id parameter is added.
			if (battleId == string.Empty) {
				return string.Empty;
			}
			return string.Format("&temp_battle_id={0}", battleId);
		}
	}

	public override IEnumerator OnDispose()
	{
		yield return false;
	}

	public override IEnumerator OnPrepare()
	{
		isFirstShown = true;
		common.message.CheckCoroutines(false);

		// 110 is passed into the localized placeholder template.
		input.defaultText = string.Format(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE"), 110);

		yield return false;
	}

	public override IEnumerator OnShow()
	{
		if (isFirstShown) {
			isFirstShown = false;
		} else {
			yield break;
		}

		battleId = Common.instance.user.s("battle_id", string.Empty);

		draggablePanel.verticalScrollBar.onScrollBarUpdate = OnScrollBarUpdate;

		LoadRows(true);

		// Stopping by name before starting keeps a repeated setup from leaving two update loops
		// running.
		StopCoroutine("UpdateBattleCondition");
		StartCoroutine("UpdateBattleCondition");
		backgroundMaskGo.SetActive(true);

		yield return false;
	}

	private IEnumerator UpdateBattleCondition()
	{
		while (true) {
			Document battleDoc = common.cache.Get("battle_condition");
			if (0 < battleDoc.Count) {
				BattleDocument battleDocument = new BattleDocument();
				battleDocument.Parse(battleDoc.json);
				// Slots past the number of guilds keep whatever they last showed.
				for (int i = 0; i < 4; i++) {	// 常に4つ表示
					if (i < battleDocument.guilds.Count) {
						Document guildDoc = battleDocument.guilds[i];
						Transform colorTr = null;
						// The guild's colour string picks which of the four transforms it fills,
						// so a guild's slot follows its colour, not its list position.
						switch (guildDoc.s("color", string.Empty)) {
						case "2ed2fd":
							colorTr = blueTr;
							break;
						case "49b21f":
							colorTr = greenTr;
							break;
						case "fdbf2d":
							colorTr = yellowTr;
							break;
						case "fc585a":
							colorTr = redTr;
							break;
						}
						colorTr.Find("LabelName").GetComponent<UILabel>().text = guildDoc.s("name", string.Empty);

						string iconName = "icon-1st";
						// A ranking outside 1–4 falls back to the first-place icon.
						switch (guildDoc.i("ranking", 0)) {
						case 1:
							iconName = "icon-1st";
							break;
						case 2:
							iconName = "icon-2nd";
							break;
						case 3:
							iconName = "icon-3rd";
							break;
						case 4:
							iconName = "icon-4th";
							break;
						}
						colorTr.Find("SpriteRank").GetComponent<UISprite>().spriteName = iconName;
						colorTr.Find("Label").GetComponent<UILabel>().text = guildDoc.l("point", 0).ToString("N0");
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public override void UpdateButtonDisplay(bool onShow = false)
	{
	}

	protected override Queue<Message> GetMessagesQueue()
	{
		List<Document> Documents = common.cache.Get("battle_comments_" + battleId).docList;

		if (Documents.Count > 0) {
			// The created_at of the last document in the list is stored and reported as the
			// last-shown time.
			lastMessageCreatedAt = Documents[Documents.Count - 1].i("created_at", 0);
			Common.instance.UpdateBattleMessagesShownAt(lastMessageCreatedAt);
		}

		Queue<Message> queue = new Queue<Message>();
		foreach (Document messageDoc in Documents) {
			queue.Enqueue(new Message(messageType, messageDoc));
		}

		// Extra messages are dropped from the front: with 60 queued, the first 10 go and the last
		// 50 remain.
		while(50 < queue.Count) {
			queue.Dequeue();
		}
		return queue;
	}

	protected override string url {
		get {
			string ret = "/comments/create?";
			// Only the input text is URL-escaped; messageType and battleId are inserted as they
			// are.
			ret += string.Format("message_type_id={0}&text={1}&battle_id={2}"
				, messageType
				, WWW.EscapeURL(input.text)
				, battleId);
			return ret;
		}
	}

	private void OnScrollBarUpdate(UIScrollBar sb)
	{
		scrollValue = sb.scrollValue;
		// Scrolling past TRIGGER_SCROLL_VALUE asks LoadRows for more rows.
		if (scrollValue > Messages.TRIGGER_SCROLL_VALUE) {
			LoadRows(false, true);
		}
	}

	protected override void SendStamp(string n)
	{
		// The display is refreshed after the reply whatever ResponseFilter returns.
		string query = string.Format("&stamp={0}&battle_id={1}", n, battleId);
		// 送信
		JSONRequester.GetFromServer(Setting.getBaseURL() + "/comments/stamp?message_type_id=" + messageType + query, (_jsonReturnedFinished) => {
			// 共通レスポンス処理
			bool isNetworkError = common.ResponseFilter(_jsonReturnedFinished, false);
			UpdateDisplay(true);
		} );
	}
}
