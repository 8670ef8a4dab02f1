/*
 * Displays one message row: SetMessage fills the labels, optional small text and stamp, sizes the
 * background once, and sets up the help button for raid or regular help requests. It also loads
 * the writer's unit icon and makes comment text and names copyable. Regular help rows run
 * WatchForHelp, which polls every half second. HelpButtonClick posts a help and, on success, adds
 * to the shared helped-id list and stamps postedAt, which makes every watching row recheck that
 * list. Icon clicks open the writer's user page, and presses are passed on to objects hit behind
 * the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageRow : AppMonoBehaviour
{
	public Common common;
	public Message message;
	public UILabel textLabel;
	public UILabel nameLabel;
	public UILabel smallLabel;
	public UILabel atLabel;
	public UILabel countdownNiceTimeLabel;
	public UIImageButton helpButton;
	public UITexture texture;
	public bool linkable;

	[SerializeField]
	UISprite Background;

	[SerializeField]
	UITexture Stamp;

	/// <summary>
	/// Guards AdjustBackground, which adds offsets to label positions; a second run would shift
	/// them again.
	/// </summary>
	bool m_Adjusted;

	/// <summary>
	/// Shared by all rows: server time of the last successful help post. Each WatchForHelp rescans
	/// helpedIds only when this moves past its own _checkedAt.
	/// </summary>
	static public int postedAt;

	NiceTimeForUILabel countdownNiceTime;

	IEnumerator WatchForHelp()
	{
		// Starting at -1 forces a helpedIds check on the first pass, because postedAt is never
		// negative.
		int _checkedAt = -1;
		int _until;
		// Help is open for 180 seconds from helpedAt, or from createdAt when helpedAt is 0;
		// createdAt 1000 gives _until 1180.
		if (message.helpedAt == 0) {
			_until = message.createdAt + 180;
		}
		else {
			_until = message.helpedAt + 180;
		}

		while (true) {
			int _now = (int)Common.GetServerTime();

			if (_checkedAt < postedAt) {
				if (SingletonAppMonoBehaviour<Common>.instance.message.helpedIds.Contains(message.helpId)) {
					countdownNiceTimeLabel.text = Localization.instance.Get("C_MESSAGEROW_STATE_ALREADY_HELP");
					helpButton.isEnabled = false;
				}
				_checkedAt = postedAt;
			}

			// Once the button is disabled, by an earlier help or by expiry, the label is no longer
			// overwritten, so the "already helped" text stays.
			if (helpButton.isEnabled) {
				// With _until 1180 and _now 1100, 80 seconds are shown; at 1180 or later the
				// limit-over text shows and the button is disabled.
				int _diff = _until - _now;
				if (_diff > 0) {
					countdownNiceTimeLabel.text = string.Format(Localization.instance.Get("C_MESSAGEROW_STATE_HELP_LIMIT"), _diff);
				}
				else {
					countdownNiceTimeLabel.text = Localization.instance.Get("C_MESSAGEROW_STATE_HELP_LIMIT_OVER");
					helpButton.isEnabled = false;
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	public void SetMessage(Message _message)
	{
		message = _message;

		textLabel.text = message.text;
		nameLabel.text = message.writerName;
		atLabel.text   = message.NicedCreatedAt();
		if (!string.IsNullOrEmpty(message.smallText) && smallLabel != null) {
			SetSmallText();
		}
		if (!string.IsNullOrEmpty(_message.stamp)) {
			SetStamp();
		}
		// Runs after SetStamp because it measures the stamp at the scale SetStamp gives it.
		AdjustBackground();

		if (helpButton != null) {
			if (message.IsRaidHelpRequired()) {
				helpButton.gameObject.SetActive(true);
				helpButton.normalSprite   = "9s_btnSmall-yellow";
				helpButton.hoverSprite    = "9s_btnSmall-yellow";
				helpButton.pressedSprite  = "9s_btnSmall-yellow_pushed";
				helpButton.disabledSprite = "9s_btnSmall-disable";
				helpButton.transform.Find("Label").GetComponent<UILocalize>().key = "RAID_HELP";

				if(countdownNiceTimeLabel != null)
				{
					countdownNiceTimeLabel.gameObject.SetActive(true);
					if (message.addition != string.Empty) {
						countdownNiceTimeLabel.text = Localization.instance.Get("RAID_MESSAGE_ROW_HP_REST")+message.addition;

						// Long HP text is shrunk: 12 or more characters scale to 6, exactly 11 to
						// 7, and shorter text keeps the current scale.
						if( 12 <= message.addition.Length )
							countdownNiceTimeLabel.transform.localScale = new Vector3(6f, 6f, 1f);
						else if( 11 <= message.addition.Length )
							countdownNiceTimeLabel.transform.localScale = new Vector3(7f, 7f, 1f);
					}
				}

				// A raid button only works when linkable; HelpButtonClick checks linkable again.
				helpButton.isEnabled = linkable;
				if (linkable) {
					helpButton.target.spriteName = "9s_btnSmall-yellow";
				}
			}
			else if (message.IsHelpRequired()) {
				helpButton.gameObject.SetActive(true);
				if (countdownNiceTimeLabel != null) {
					countdownNiceTimeLabel.gameObject.SetActive(true);
					// Started only when the countdown label exists, since the coroutine writes to
					// it every tick.
					StartCoroutine("WatchForHelp");
				}
			}
			else {
				helpButton.gameObject.SetActive(false);
				if (countdownNiceTimeLabel != null) {
					countdownNiceTimeLabel.gameObject.SetActive(false);
				}
			}
		}

		// The icon load runs through common's page coroutine, not this component's.
		common.StartPageCoroutine(SetIconTexture(message, texture));

		// Register comment contents as copyable text
		if ((
			message.type == "community_comment" ||
			message.type == "guild_comment"     ||
			message.type == "user_comment"      ||
			message.type == "battle_comment"	|| 
			message.type == "community_raid_call"
			) && 0 < textLabel.text.Length) {
			SetCopyable(textLabel);
		}
		if ((
			message.type == "community_comment" ||
			message.type == "guild_comment"     ||
			message.type == "user_comment"      ||
			message.type == "battle_comment"	||
			message.type == "community_raid_call"
			) && 0 < nameLabel.text.Length) {
			SetCopyable(nameLabel);
		}
		// For help messages only the writer name becomes copyable, not the text.
		if ((
			message.type == "community_help" ||
			message.type == "guild_help"
			) && 0 < nameLabel.text.Length) {
			SetCopyable(nameLabel);
		}
	}

	void SetCopyable(UILabel _label)
	{
		// GetOrAdd reuses components on the label, so calling this again adds no duplicates.
		var _collider = _label.gameObject.GetOrAddComponent<BoxCollider>();
		var _copyable = _label.gameObject.GetOrAddComponent<Copyable>();
		_copyable.checkMessageSetting = true;

		var _bounds = NGUIMath.CalculateRelativeWidgetBounds(_label.transform.parent, _label.transform);
		// Bounds are divided by 10 and the center is shifted half a width right and half a height
		// down; 200x40 bounds give size 20x4 and center (10, -2, 0).
		_collider.size   = _bounds.size / 10;
		_collider.center = new Vector3(_bounds.size.x / 2 / 10, -_bounds.size.y / 2 / 10, 0);

		var _dragContents = _label.gameObject.GetOrAddComponent<UIDragPanelContents>();
		// Without a link to the draggable panel three levels above the parent, the new collider
		// would catch drags meant to scroll the list.
		_dragContents.draggablePanel = _label.transform.parent.parent.parent.gameObject.GetComponent<UIDraggablePanel>();
	}

	void SetStamp()
	{
		// The texture loads asynchronously while the text label is hidden; the scale is 111x96
		// times stampSize, so stampSize 2 gives 222x192.
		StartCoroutine(IPageComponentExtentions.SetTexture(null, message.stamp, Stamp, null));
		Stamp.gameObject.SetActive(true);
		textLabel.enabled = false;
		Stamp.transform.localScale = new Vector3(
			111 * SingletonAppMonoBehaviour<Common>.instance.message.stampSize,
			 96 * SingletonAppMonoBehaviour<Common>.instance.message.stampSize,
			1
		);
	}

	void AdjustBackground()
	{
		if (m_Adjusted) {
			return;
		}
		m_Adjusted = true;

		var _size = Background.transform.localScale;
		// With no icon only the height changes: text height times 2 plus 52, at least 152. Text 60
		// high gives 172, and atLabel moves by (144-172)/2 = -14.
		if (texture == null) {
			_size.y = Mathf.Max(152,
				NGUIMath.CalculateRelativeWidgetBounds(transform, textLabel.transform).size.y * 2 + 32 + 20
			);
			Background.transform.localScale = _size;
			atLabel.transform.localPosition += new Vector3(0, 144 - _size.y, 0) / 2;
			return;
		}

		if (string.IsNullOrEmpty(message.stamp)) {
			// With no help button, the row widens to 704 and text gets 64 more line width.
			if ((!message.IsHelpRequired() && !message.IsRaidHelpRequired()) || helpButton == null) {
				_size.x = 704;
				textLabel.lineWidth += 64;
			}
			_size.y = Mathf.Max(152,
				NGUIMath.CalculateRelativeWidgetBounds(transform, textLabel.transform).size.y * 2 + 32 + 20
			);
		} else {
			// A stamp row's size is the stamp bounds doubled, plus 50 and 52 for margins.
			_size = NGUIMath.CalculateRelativeWidgetBounds(transform, Stamp.transform).size * 2;
			_size.x += 50;
			_size.y += 52;
		}
		Background.transform.localScale = _size;

		var _defaultSize = new Vector2(576, 144);
		// Offsets are measured from the default 576x144; width 704 gives offsetX -128. With the
		// icon on the left the sign flips and the text stays put; otherwise the text moves by
		// offsetX/2.
		float _offsetX = _defaultSize.x - _size.x;
		float _offsetY = _defaultSize.y - _size.y;
		if (texture.transform.localPosition.x < 0) {
			_offsetX *= -1;
		}
		else {
			textLabel.transform.localPosition += new Vector3(_offsetX, 0, 0) / 2;
		}
		atLabel.transform.localPosition += new Vector3(_offsetX, _offsetY, 0) / 2;
	}

	void SetSmallText()
	{
		smallLabel.text = message.smallText;
	}

	IEnumerator SetIconTexture(Message _message, UITexture _texture)
	{
		// An empty unitId passes a null asset path.
		if (_message.unitId == string.Empty) {
			return IPageComponentExtentions.SetImageAsset(null, null, _texture, null);
		}
		return IPageComponentExtentions.SetImageAsset(null, "unit/unit_square_" + _message.unitId, _texture, null);
	}

	void HelpButtonClick()
	{
		if (message.IsRaidHelpRequired()) {
			if (!linkable) {
				return;
			}

			// Raid help opens the quest select page, with the raid monster request escaped into
			// one parameter.
			string dataPath = "name=RaidQuestSelect&method=Stack&type=raid&additional_require_data_path=" +
				WWW.EscapeURL("/raid_monsters/show?id="+message.raidId);

			PageMessage pageMessage = new PageMessage(dataPath);
			common.ShowPage(pageMessage, null);
			return;
		}

		if (message.helpId == string.Empty) {
			return;
		}

		string url = "/users/help?help_id=" + message.helpId + "&id=" + message.userId + "&message_type_id=" + message.type;
		Modal _modal = common.modal;
		_modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		// AP cost for the confirmation text, 0 if the constant is missing.
		int _ap = SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("quest_help_ap", 0);
		_modal.SetBody(string.Format(
			Localization.instance.Get("C_MESSAGEROW_INFO_HELP_CONF"),
			_ap, message.writerName
		));
		_modal.SetCallback(url, (JSONObject _json) => {
			var document = new Document(_json);
			if (document.s("status", string.Empty) == "success") {
				// Moving postedAt makes every row's WatchForHelp rescan helpedIds.
				postedAt = (int)Common.GetServerTime();
				SingletonAppMonoBehaviour<Common>.instance.message.helpedIds.Add(message.helpId);
				const int _limit = 150;
				// Only the newest 150 ids are kept; with 151 entries _index is 1 and the range
				// 1..150 remains.
				if (_limit < SingletonAppMonoBehaviour<Common>.instance.message.helpedIds.Count) {
					int _index = SingletonAppMonoBehaviour<Common>.instance.message.helpedIds.Count - _limit;
					SingletonAppMonoBehaviour<Common>.instance.message.helpedIds = 
						SingletonAppMonoBehaviour<Common>.instance.message.helpedIds.GetRange(_index, _limit);
				}
				helpButton.isEnabled = false;
			}
		});
		_modal.ShowYesNoModal();
	}

	void TextureClick()
	{
		if (!linkable) {
			return;
		}
		if (message.userId == string.Empty) {
			return;
		}

		// Expires the cached comments before opening the user page.
		SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_user_comments");
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-1", 1f, 0f, 1f);
		string dataPath = "name=UserPage&base=Common/Pages/UserPage&method=Stack&additional_require_data_path=" +
			WWW.EscapeURL("/users/show?id=" + message.userId);
		PageMessage pageMessage = new PageMessage(dataPath);
		common.ShowPage(pageMessage, null);
	}

	void OnPress(bool _pressed)
	{
		// Touches are forwarded to the objects hit behind this row near the last touch point;
		// receivers are optional.
		var hits = SingletonAppMonoBehaviour<Common>.instance.BackRaycastHits(UICamera.lastTouchPosition, transform, 4f);

		foreach(var hit in hits) {
			hit.transform.gameObject.SendMessage("OnPress", _pressed, SendMessageOptions.DontRequireReceiver);
		}
	}
}
