/*
 * Shows the quest-failure screen and reports the loss to the server. Start begins loading two
 * textures and the failure and cross animations. Once the clips are ready, StartCore plays the
 * failure clip while SyncResultToServer retries until the server accepts the result. Two frame
 * scripts drive the rest: the first pauses the clip and waits for a tap, and the second builds the
 * reward rows and buttons and fades in the panels. From there the continue path ends in
 * quest.Continue once any modal has closed, and the cancel path ends in Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SWFQuestLose : SWFBase
{
	public Quest quest;
	private pumpkin.display.MovieClip textMc;
	private pumpkin.display.MovieClip loseCrossMc;
	public bool continuable;
	public GameObject dropItemPrefab;
	public bool syncComplete;

	public UIPanel f1Panel;
	public UIPanel f2Panel;
	public Transform seedBaseTr;
	public UILabel gachaPointLabel;
	public Transform runeBaseTr;
	public Transform itemBaseTr;
	public Transform assetBaseTr;
	public UIGrid rowGrid;
	public GameObject rowSeedGo;
	public GameObject rowGoldGo;
	public GameObject rowSkillGo;
	public GameObject rowItemGo;
	public GameObject rowAssetGo;
	public UILabel continueDescLabel;
	public UILabel nextSpLabel;
	public UILabel coinLabel;
	public GameObject buttonsGo;
	public GameObject noSeedBaseGo;
	public GameObject noRuneBaseGo;
	public GameObject noItemBaseGo;
	public GameObject noAssetBaseGo;
	public GameObject buyButtonGo;
	public GameObject continueButtonGo;
	public GameObject continueNoDiaButtonGo;
	public UITexture characterTexture;
	public UITexture loseTexture;
	/// <summary>
	/// Index 0 is the character image and index 1 is the caption image. Start swaps index 1 for
	/// guild battles before anything reads it, so the loading and the lookups in StartCore both use
	/// the changed name.
	/// </summary>
	private string[] assetNames = {"common/chara_failed", "common/txt-failed"};

	private string swfName;
	private bool communicationWaitAppear;

	private void Start ()
	{
		swfName = "uniSWF/SWF/questFailed.swf";
		if (quest.isGuildBattle) {
			swfName = "uniSWF/SWF/battleLose.swf";
			assetNames[1] = "common/txt-lose_battle";
		}

		// These asset-bundle requests are only started here. StartCore polls them later, so they
		// load while the SWF clips are loading.
		foreach (string _name in assetNames) {
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (_name);
		}

		LoadMovieClips (
			new string[] {
				swfName,
				"uniSWF/SWF/loseCross.swf"
			}, () => {
				StartCoroutine (StartCore ());
			});
	}

	private IEnumerator StartCore ()
	{
		// The sync and the two-second timer start before the texture wait, so the server call runs
		// alongside asset loading.
		communicationWaitAppear = false;
		StartCoroutine ("SyncResultToServer");
		StartCoroutine ("SetCommunicationWaitAppear");

		foreach (string _name in assetNames) {
			// Polls every 0.05 seconds with no timeout, so a request that never completes keeps
			// this coroutine waiting here.
			while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone (_name))
				yield return new WaitForSeconds (0.05f);
		}

		// Both panels stay invisible until ShowPanels fades them in, after the frame-39 script has
		// built the window.
		f1Panel.alpha = 0f;
		f2Panel.alpha = 0f;

		f1Panel.transform.parent.gameObject.SetActive (true);
		characterTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (assetNames [0], string.Empty);
		loseTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (assetNames [1], string.Empty);

		// 元画像
		root = new pumpkin.display.MovieClip (swfName + ":root");
		root.looping = false;

		loseCrossMc = new pumpkin.display.MovieClip ("uniSWF/SWF/loseCross.swf:root");
		loseCrossMc.looping = false;

		canvas.stage.addChild (root);

		if (quest.mode == "quest") {
			// SE : 初期再生
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM ("sound/J-3"); //#5181 SE->BGM
		} else {
			// SE : 初期再生
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM ("sound/J-5"); //#5181 SE->BGM
			// Hiding these rows also makes CreateWindowUI skip them, because it checks
			// activeInHierarchy. Reposition closes up the gaps the hidden rows leave in the grid.
			rowSeedGo.SetActive (false);
			rowSkillGo.SetActive (false);
			rowItemGo.SetActive (false);
			rowGrid.Reposition ();
		}

		// 28F
		root.addFrameScript (24, (e) => {
			// Replacing the script with an empty one makes this handler run only once.
			root.addFrameScript(24, (_e) => {});

			root.stop ();
			// When continuable, a tap resumes the clip until frame 39 builds the window. Otherwise
			// the clip stays here, and a tap finishes only after syncComplete. Taps in the first
			// two seconds do nothing, and later ones show a wait modal while onClick stays set, so
			// the player can tap again.
			if (continuable) {
				// 継続可能の場合は下ボタンをクリックしたらアニメーション継続
				// ボタンを見やすくしたいなら継続可能な場合であっても一度止めて見やすくしてもらった後に、
				// もう一度タップさせるようにする。
				onClick = () => {
					onClick = null;
					root.play();
				};
			} else {
				onClick = () => {
					if (syncComplete) {
						onClick = null;
						Finish ();
					} else if (communicationWaitAppear) {
						common.modal.ShowOkModal (Localization.instance.Get("C_SWFQUESTCLEAR_TITLE_COMMUNICATION_WAIT"), Localization.instance.Get("C_SWFQUESTCLEAR_INFO_COMMUNICATION_WAIT"), null);
					}
				};
			}
		});

		// 43F
		root.addFrameScript (39, (e) => {
			// Stops the clip for good and builds the result window with its buttons.
			root.addFrameScript(39, (_e) => {});
			root.stop ();
			CreateWindowUI ();
		});
	}

	private IEnumerator SetCommunicationWaitAppear ()
	{
		yield return new WaitForSeconds (2f);
		communicationWaitAppear = true;
	}

	private IEnumerator SyncResultToServer ()
	{
		// Without lose_url nothing is sent, and the sync counts as done at once, so a tap can
		// finish immediately.
		if (!quest.questExecuteDocument.has ("lose_url")) {
			syncComplete = true;
			yield break;
		}

		// With questSec 90, for example, the URL continues "&time=90" and then adds one
		// damage[key] pair for each calcDamages entry.
		string _url = Setting.getBaseURL () + quest.questExecuteDocument.s ("lose_url", string.Empty) + "&time=" + quest.questSec;
		foreach (KeyValuePair<string, EncryptInt> _kvp in quest.calcDamages)
			_url += "&damage[" + _kvp.Key + "]=" + _kvp.Value;

		// Loops until one attempt succeeds, waiting ten seconds between attempts.
		while (true) {
			bool _hasReturned = false;
			bool _synced = false;

			// The callback only sets flags, and the loop below checks them once per second. A null
			// response, or any status other than success, already_received or no_damage, leaves
			// _synced false.
			JSONRequester.GetFromServer (_url, (_json) =>
				{
					if (_json != null) {
						Document _resultDoc = new Document (_json);
						// The response is stored on the quest even when its status leads to a
						// retry.
						quest.resultDocument = _resultDoc;
						common.ResponseFilter (_resultDoc, false, true);
						if (_resultDoc.s ("status", string.Empty) == "success")
							_synced = true;
						else if (_resultDoc.s ("status", string.Empty) == "already_received")
							_synced = true;	// 既に送信済みの場合も本来の処理を続行
						else if (_resultDoc.s ("status", string.Empty) == "no_damage")
							_synced = true;	// ダメージなしの場合もエラーとせず処理を続行したい
					}
					_hasReturned = true;
				});

			while (!_hasReturned)
				yield return new WaitForSeconds (1f);

			if (_synced) {
				// The help modal runs before syncComplete is set, so a tap cannot finish the
				// screen while it is open.
				if (quest.questExecuteDocument.b ("help_callable", false))
					yield return StartCoroutine (quest.raidHelpModal.Show ());
				syncComplete = true;
				yield break;
			}
			//正常動作しなかった場合、再送信
			yield return new WaitForSeconds (10.0f);
		}
	}

	// ここまで受け取った情報を画面に反映する感じに動くように修正
	private void CreateWindowUI ()
	{
		//ガチャポイントを表示
		gachaPointLabel.text = quest.gachaPointRewards.ToString ("N0");

		// In the player's own guild battle the cost and coin labels are hidden and a plain
		// question is shown. Otherwise the cost is for the next continue: after one continue,
		// GetContinuePower(2) is displayed.
		if (quest.isSelfGuildBattle) {
			continueDescLabel.gameObject.SetActive (false);
			coinLabel.gameObject.SetActive (false);
			nextSpLabel.text = Localization.instance.Get ("SWFQUESTLOSE_INFO_ASK_CONTINUE");
		} else {
			continueDescLabel.gameObject.SetActive (true);
			nextSpLabel.text = string.Format (Localization.instance.Get ("C_SWFQUESTLOSE_INFO_CONTINUE_QUEST"), quest.GetContinuePower (quest.continuedCount + 1).ToString ("N0"));
			coinLabel.text = string.Format (Localization.instance.Get ("C_SWFQUESTLOSE_INFO_HAS_DIAMOND_NUM"), common.cache.Get ("user_coin").i ("amount", 0).ToString ("N0"));
		}

		// Rows hidden in non-quest mode fail activeInHierarchy and are skipped entirely.
		if (rowSeedGo.activeInHierarchy) {
			// ドロップした種が0ではない場合、ドロップを表示
			if (0 < quest.seedRewards.Count) {
				// Clears whatever the seed base holds before adding one icon per reward entry.
				foreach (Transform _child in seedBaseTr) {
					GameObject.Destroy (_child.gameObject);
				}
				foreach (KeyValuePair<int, int> _kvp in quest.seedRewards) {
					CreateDropItem ("seed", _kvp.Key, _kvp.Value);
				}
			} else {
				noSeedBaseGo.SetActive (true);
			}
		}

		if (rowSkillGo.activeInHierarchy) {
			// ドロップしたスキーがない場合
			if (0 < quest.skillRewards.Count) {
				foreach (Transform _child in runeBaseTr) {
					GameObject.Destroy (_child.gameObject);
				}
				foreach (KeyValuePair<int, int> _kvp in quest.skillRewards) {
					CreateDropItem ("skill", _kvp.Key, _kvp.Value);
				}
			} else {
				noRuneBaseGo.SetActive (true);
			}
		}

		if (rowItemGo.activeInHierarchy) {
			if (0 < quest.powerupItemRewards.Count) {
				foreach (KeyValuePair<int, int> _kvp in quest.powerupItemRewards) {
					CreateDropItem ("item", _kvp.Key, _kvp.Value);
				}
			} else {
				noItemBaseGo.SetActive (true);
			}
		}

		// The asset row always gets exactly one entry, with id 0 and the reward total as its
		// count, even when that total is zero.
		if (rowAssetGo.activeInHierarchy)
			CreateDropItem ("guild_asset", 0, quest.guildAssetRewards);

		// Passing true selects the 0.7-second fade, which matches the panel fades.
		UpdateButton (true);
		StartCoroutine (ShowPanels ());
	}

	/// <summary>
	/// ドロップアイテムを表示
	/// 4つ以上ある場合はドロップを圧縮する
	/// </summary>
	/// <param name="_key">Key.</param>
	/// <param name="_id">Identifier.</param>
	/// <param name="_count">Count.</param>
	private void CreateDropItem (string _key, int _id, int _count)
	{
		// Horizontal step between icons; each further icon sits 32 units to the left.
		float _PITCH = -32f;

		Transform _baseTr = null;
		switch (_key) {
		case "seed":
			_baseTr = seedBaseTr;
			break;
		case "skill":
			_baseTr = runeBaseTr;
			break;
		case "item":
			_baseTr = itemBaseTr;
			break;
		case "guild_asset":
			_baseTr = assetBaseTr;
			break;
		default:
			return;
		}

		// _num is how many drops are already placed. The first drop gets _num 0 and is placed at x
		// = -15, and the second at -47. At most four icons plus one "more" marker are shown, and
		// later drops return early.
		int _num = _baseTr.childCount - 1;	// 初期状態で１つ指揮官専用表示があるために-1する

		// 一つの行に表示できる最大個数
		int _MAXCOUNT = 4;
		// 表示を圧縮する場合は、圧縮前にすでに_MAXCOUNT個表示されているので多い場合は表示は行わない
		if (_MAXCOUNT < _num)
			return;

		GameObject _prefab = (GameObject)(SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio (dropItemPrefab));
		_prefab.transform.parent = _baseTr;
		Vector3 _vec3 = new Vector3 (_num * _PITCH - 15f, 0f, -1f);
		_prefab.transform.localPosition = _vec3;
		_prefab.transform.localScale = new Vector3 (1f, 1f, 1f);
		DropItemDisplay _dropItemDisplay = _prefab.GetComponent<DropItemDisplay> ();

		// The fifth drop becomes a "more" label. Every child, the new one included, moves 28 left,
		// and then the new one is put back at x = -15.
		if (_MAXCOUNT == _num) {
			// 表示アイテムが圧縮表示対象になる場合は少しだけずらす
			foreach (Transform _child in _baseTr) {
				_child.localPosition += new Vector3(-28f, 0, 0);
			}

			// _MAXCOUNT個を超える場合は圧縮して表示する
			_dropItemDisplay.UpdateLabel (Localization.instance.Get ("COMMON_CONST_MORE"));

			_vec3 = new Vector3 (-15f, 0f, -1f);
			_prefab.transform.localPosition = _vec3;
		} else {
			// 表示を圧縮する場合はスケールを変化させる
			if (_MAXCOUNT - 1 <= _num) {
				_baseTr.transform.localScale = new Vector3 (0.7f, 0.7f, 1.0f);
			}

			// Sprite and texture names are built from the key and the id; guild_asset ignores the
			// id.
			switch (_key) {
			case "seed":
				_dropItemDisplay.UpdateTexture ("monster/monster_square_" + _id, _count);
				break;
			case "skill":
				_dropItemDisplay.UpdateSprite ("questdrop_skill_" + _id, _count);
				break;
			case "item":
				_dropItemDisplay.UpdateSprite ("questdrop_powerup_item_" + _id, _count);
				break;
			case "guild_asset":
				_dropItemDisplay.UpdateSprite ("questdrop_material", _count);
				break;
			}
		}
	}

	private IEnumerator ShowPanels ()
	{
		float _duration = 0.7f;
		// The two panels fade in one after the other, 0.7 seconds each. The cross clip is added at
		// a fixed position about 1.4 seconds after the fades start.
		TweenAlpha.Begin (f1Panel.gameObject, _duration, 1f);
		yield return new WaitForSeconds (_duration);
		TweenAlpha.Begin (f2Panel.gameObject, _duration, 1f);
		yield return new WaitForSeconds (_duration);

		loseCrossMc.x = 500;
		loseCrossMc.y = 770;
		canvas.stage.addChild (loseCrossMc);
	}

	private void Continue ()
	{
		Modal _modal = common.modal;
		// Shows a yes/no modal that sends the continue request when confirmed.
		_modal.Init (Localization.instance.Get ("C_SWFQUESTLOSE_TITLE_CONTINUE_CONF"), true);
		_modal.SetBody (Localization.instance.Get ("C_SWFQUESTLOSE_INFO_CONTINUE_CONF"));

		string _url = "/quests/continue?time=" + this.quest.questSec + this.quest.messageQuery;
		_modal.SetCallback (_url, (_json) => {
			common.ResponseFilter (_json, false, true);
			// Buttons are disabled while the response is handled and are re-enabled on any
			// non-success status; a no_coin status also offers the shop.
			UIImageButton[] _imageButtons = buttonsGo.GetComponentsInChildren<UIImageButton> ();
			foreach (UIImageButton _button in _imageButtons) {
				_button.isEnabled = false;
			}

			Document _document = new Document (_json);
			if (_document.s ("status", string.Empty) == "success") {
				StartCoroutine ("ContinueAfterModalClose");
			} else {
				foreach (UIImageButton _button in _imageButtons) {
					_button.isEnabled = true;
				}
				if (_document.s ("status", string.Empty) == "no_coin") {
					common.modal.Init (Localization.instance.Get ("C_SWFQUESTLOSE_TITLE_OPEN_SHOP_CONF"), true);
					common.modal.SetBody (Localization.instance.Get ("C_SWFQUESTLOSE_INFO_OPEN_SHOP_CONF"));
					common.modal.SetCallback (() => {
						GoShop ();
					});
					common.modal.ShowYesNoModal ();
				}
			}
		});
		_modal.ShowYesNoModal ();
	}

	private void ContinueNoDia ()
	{
		StartCoroutine ("ContinueAfterModalClose");
	}

	private void Cancel ()
	{
		// Disabling the buttons first keeps a second tap from acting while Finish runs.
		UIImageButton[] _buttons = buttonsGo.GetComponentsInChildren<UIImageButton> ();
		foreach (UIImageButton _button in _buttons) {
			_button.isEnabled = false;
		}
		Finish ();
	}

	private IEnumerator ContinueAfterModalClose()
	{
		// Waits in 0.1-second steps until no modal is shown. Destroy takes effect at the end of
		// the frame, so quest.Continue still runs after it.
		while (common.modal.IsShow ()) {
			yield return new WaitForSeconds(0.1f);
		}

		Destroy(gameObject);
		quest.Continue();
	}

	private void GoShop ()
	{
		PageBase _page = common.ShowPage (new PageMessage (
			"name=CoinShopNoFooter&method=Stack"
		), null);
		// When the shop closes, the buttons and the coin label are refreshed from the cache,
		// because the coin amount may have changed.
		_page.SetCallback ("OnClose", (System.Object _object) => {

			UpdateButton ();
			coinLabel.text = string.Format (
				Localization.instance.Get ("C_SWFQUESTLOSE_INFO_HAS_DIAMOND_NUM"),
				common.cache.Get ("user_coin").i ("amount", 0)
			);

		});
	}

	private void UpdateButton (bool _onShow = false)
	{
		// Fades take 0.7 seconds when the window first appears and 0.2 seconds when refreshed
		// after the shop.
		float _duration = _onShow ? 0.7f : 0.2f;

		if (quest.isSelfGuildBattle) {
			continueNoDiaButtonGo.SetActive (true);
			TweenAlpha.Begin (continueNoDiaButtonGo, _duration, 1f);
		} else {
			// With any coins, the continue button fades in and the buy button fades out; with
			// none, the reverse happens.
			if (common.cache.Get ("user_coin").i ("amount", 0) > 0) {
				TweenAlpha.Begin (buyButtonGo, _duration, 0);
				TweenAlpha.Begin (continueButtonGo, _duration, 1f);
			} else {
				TweenAlpha.Begin (continueButtonGo, _duration, 0);
				TweenAlpha.Begin (buyButtonGo, _duration, 1f);
			}
		}
	}
}
