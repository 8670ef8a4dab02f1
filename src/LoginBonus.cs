/*
 * Runs the login-bonus page. It shows totals from the cached show_login_bonus document. A tap
 * either tells the player how long until the bonus can be received, or asks for confirmation and
 * then starts ClickPageCoroutine. That coroutine requests the bonus, fires one flying drop icon
 * per block of 10 in each reward in shuffled order, lists the rewards in a modal and clears
 * temp_login_bonus. ClickPage and the coroutine share the clicked and skip flags, so a second tap
 * during the animation cuts it short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginBonus : PageBase
{
	public GameObject fullscreenTwincleGo;
	public GameObject getEffectGo;
	public GameObject splashEffectPrefab;
	public Document tempLoginBonus;

	public bool clicked = false;
	private Document showLoginBonus;
	public UILabel contentsLabel;

	/// <summary>
	/// Set by a tap while clicked is true. It ends the drop loop early and is reset when the
	/// coroutine finishes.
	/// </summary>
	private bool skip = false;

	public override IEnumerator OnPrepare()
	{
		// Only pages opened with custom_bg wait for the required data and replace the background
		// with the bundle named by bg_asset_name; an empty name leaves the background unchanged.
		if(option.b("custom_bg", false))
		{
			while(!requireDataLoaded)
			{
				yield return 0;
			}

			showLoginBonus = common.cache.Get("show_login_bonus");
			var _assetName = showLoginBonus.s("bg_asset_name", string.Empty);
			if(_assetName != string.Empty)
			{
				SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_assetName);
				while (! SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_assetName))
				{
					yield return 0;
				}
				var bgTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_assetName);
				StartCoroutine(SingletonAppMonoBehaviour<Common>.instance.background.ApplyTexture(bgTexture));
			}

		}

		yield break;
	}

	public override IEnumerator OnShow()
	{
		showLoginBonus = common.cache.Get("show_login_bonus");
		clicked = false;
		skip = false;

		// RestSec() is 0 once the receivable time has passed. Only then are the two effects shown,
		// each unless its flag is false; otherwise both are hidden.
		if (RestSec() == 0)
		{
			if(showLoginBonus.b("show_get_effect", true))
			{
				getEffectGo.SetActive(true);
			}
			else
			{
				getEffectGo.SetActive(false);
			}
			if(showLoginBonus.b("show_twincle", true))
			{
				fullscreenTwincleGo.SetActive(true);
			}
			else
			{
				fullscreenTwincleGo.SetActive(false);
			}
		}
		else
		{
			getEffectGo.SetActive(false);
			fullscreenTwincleGo.SetActive(false);
		}

		UpdateDisplay();
		yield break;
	}

	private IEnumerator ClickPageCoroutine()
	{
		clicked = true;

		// ログインボーナスの受取処理(revieve)
		var _requestDoc = SingletonAppMonoBehaviour<Common>.instance.cache.DataLoad("temp_login_bonus", "/users/receive_login_bonus", true ,false, false);

		// Touch input stays disabled until the request completes, checked every 0.1 seconds.
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		while (! _requestDoc.IsRequestDone())
		{
			yield return new WaitForSeconds(0.1f);
		}
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();

		tempLoginBonus = SingletonAppMonoBehaviour<Common>.instance.cache.Get("temp_login_bonus");
		if (0 < tempLoginBonus.docs("contents").Count)
		{
			// テクスチャが入ったGameObjectを擬似プールしながら、演出開始
			GameObject _prefab = Resources.Load("Common/App/DropIcon") as GameObject;

			List<string> _textureNames = new List<string>();
			foreach(Document _row in tempLoginBonus.docs("contents"))
			{
				string _textureName = string.Empty;
				switch(_row.s("type", string.Empty))
				{
				case "gacha_point":
					_textureName = "questdrop_gold";
					break;
				case "guild_asset":
					_textureName = "questdrop_material";
					break;
				default:
					_textureName = "questdrop_gold";
					break;
				}

				var _count = _row.i("count", 0);
				var _countOnce = 10;
				// Adds one icon for each started block of 10: a count of 25 adds three entries (at
				// 25, 15 and 5 remaining), and 0 or less adds none.
				while (0 < _count)
				{
					_count -= _countOnce;
					_textureNames.Add(_textureName);
				}
			}

			// テクスチャ配列をシャッフル
		 	var rnd=new System.Random();
			// Swaps each entry with a random entry at or below its index, which leaves the list in
			// random order; lists of 0 or 1 entries are unchanged.
			for (var i=1; i<_textureNames.Count; i++)
			{
				var pos=rnd.Next(i+1);
				var x=_textureNames[i];
				_textureNames[i]=_textureNames[pos];
				_textureNames[pos]=x;
			}

			// 飛ばせるようにする
			var _time = Time.time;
			foreach (string _textureName in _textureNames)
			{
				// 拡散エフェクト
				var _obj = ObjectPool.Get(splashEffectPrefab, transform, () =>
				{
					var _newObj = GameObject.Instantiate(splashEffectPrefab) as GameObject;
					_newObj.transform.parent = transform;
					var _script = _newObj.GetComponent<EffectBase>();
					_script.pd = _newObj.GetComponentsInChildren<IcoParticleSystem>();
					_script.autoDestroySec = 0.5f;
					return _newObj.GetComponent<EffectBase>();
				});
				_obj.transform.localPosition = new Vector3(0, -60f, Random.Range(0f, 0.05f));

				// SE
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-15", 1f, 0f, 1f);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-44", 1f, 0f, 1f);

				_obj = ObjectPool.Get(_prefab, transform);

				// 親子関係をセットして、位置を設定
				_obj.transform.parent = this.transform;
				_obj.transform.localPosition = new Vector3(0, -60f, Random.Range(0f, 0.05f));

				// 飛ばすスクリプトを起動
				var script = _obj.GetComponent<DroppedIcon>();
				script.isSpringPage = true;
				script.StartDrop();

				// テクスチャを入れ替える
				_obj.GetComponent<UISprite>().spriteName = _textureName;

				// The loop stops after the current icon if a second tap set skip or more than 5
				// seconds have passed since the first icon. Otherwise icons are spaced 0.1 seconds
				// apart.
				if (skip) break;
				if (5f < Time.time - _time) break;
				yield return new WaitForSeconds(0.1f);
			}

			// リストモーダルを開く
			_prefab = Resources.Load("Common/ModalContents/List") as GameObject;
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(_prefab, null);

			// リストモーダルのカスタムコントローラー
			ListModalContents _contents = SingletonAppMonoBehaviour<Common>.instance.modal.customGo.GetComponent<ListModalContents>();

			// リストモーダルの上下位置調整
			var _pos = _contents.transform.localPosition;
			_pos.y = 11f;
			_contents.transform.localPosition = _pos;

			// タイトルを「ログインボーナス」に設定
			_contents.SetTitle(Localization.instance.Get("C_LOGINBONUS_TITLE_LOGIN_BONUS_GET"));

			// 指定日の日替わり情報を追加
			foreach(Document _row in tempLoginBonus.docs("contents"))
			{
				_contents.AddRow(Content.IconAssetName(_row.s("type", string.Empty)), _row.s("message", string.Empty), _row.i("rare_type_id", 0));
			}

			// 各行を整列
			_contents.GridRepositionNow();

			// 全体に掛かっているエフェクトのオフ
			getEffectGo.SetActive(false);
			fullscreenTwincleGo.SetActive(false);

			// Documentの削除
			common.cache.Add("temp_login_bonus", new Document());
			UpdateDisplay();
		}
		else
		{
			// もう一回彼女たちに逢いに行ってください
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("C_LOGINBONUS_TITLE_LOGIN_BONUS"), RestString());
		}

		// Both flags are cleared on either branch, so the next tap starts a fresh request.
		clicked = false;
		skip = false;
	}

	private int RestSec()
	{
		// Seconds left until login_bonus_receivable_sec, clamped at 0: with a receivable time of
		// 1000, server time 900 gives 100 and server time 1100 gives 0.
		return Mathf.Max((int)(Common.instance.user.i("login_bonus_receivable_sec") - Common.GetServerTime()), 0);
	}

	private string RestString()
	{
		string _message = string.Empty;
		var _sec = RestSec();
		if (60 < _sec)
		{
			var t = System.TimeSpan.FromSeconds(_sec);
			string _formatted = string.Empty;
			if (0 < t.Hours) _formatted += t.Hours.ToString() + Localization.instance.Get("C_LOGINBONUS_CONST_TIME_HOUR");
			if (0 < t.Minutes) _formatted += t.Minutes.ToString() + Localization.instance.Get("C_LOGINBONUS_CONST_TIME_MIN");
			_message = string.Format(Localization.instance.Get("C_LOGINBONUS_INFO_LOGIN_BONUS_LIMIT"), _formatted);
		}
		else
		{
			_message = string.Format(Localization.instance.Get("C_LOGINBONUS_INFO_LOGIN_BONUS_LIMIT_2"), _sec);
		}
		return _message;
	}

	// 受け取りボタン
	private void ClickPage()
	{
		if (skip) return;
		if (clicked)
		{
			skip = true;
		}
		else
		{
			// 指定日の0時になっていればボタン押下で受取可能になる
			var user = common.cache.Get("user");
			int _restSec = 0;
			if (user != null)
			{
				// Zero or positive means the receivable time has passed; a missing user leaves 0
				// and takes that branch.
				_restSec = (int)Common.GetServerTime() - user.i("login_bonus_receivable_sec", 0);
			}

			
			if (0 <= _restSec)
			{
				_restSec %= (60 * 60) * 4;	// 14400秒は4時間。
				// The confirmation shows the time left to the next 4-hour step after the
				// receivable time: 15000 seconds past it leaves 600 after the modulo, so 13800 is
				// shown.
				_restSec = (60 * 60) * 4 - _restSec;	// 14400秒から残り秒数を引く
				// 受取が可能なので受取確認モーダルを開く

				// SE
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2", 1.0f, 0f, 1.0f);

				string message = string.Format(Localization.instance.Get("C_MESSAGE_INFO_RECEIVE_LOGINBONUS_CONFIRM"), Common.NiceTime(_restSec));
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"), message,
				() =>
				{
					StartCoroutine("ClickPageCoroutine");
				});
			}
			else
			{
				// Negated so the message shows the seconds still to wait.
				_restSec = -_restSec;
				string _message = string.Format(Localization.instance.Get("C_MESSAGE_INFO_RECEIVE_LOGINBONUS_NONE"), Common.NiceTime(_restSec));

				// SE
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2", 1.0f, 0f, 1.0f);
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(string.Empty, _message);
			}
		}
	}

	private void UpdateDisplay()
	{
		showLoginBonus = common.cache.Get("show_login_bonus");
		// Rates are fractions scaled to percent with one decimal, so 0.1234 is shown as 12.3.
		float _progress = showLoginBonus.f("progress_rate", 0f) * 100;
		float _progressHard = showLoginBonus.f("hard_mode_progress_rate", 0f) * 100;
		int _gachaPoint = showLoginBonus.i("gacha_point", 0);
		// Counts above 99999 are shown as the text 99,999+; lower counts use N0 grouping, so 12345
		// is shown as 12,345.
		string _gachaPointString = _gachaPoint <= 99999 ? _gachaPoint.ToString("N0") : "99,999+";

		int _guildAsset = showLoginBonus.i("guild_asset", 0);
		string _guildAssetString = _guildAsset <= 99999 ? _guildAsset.ToString("N0") : "99,999+";

		int _battlePoint = showLoginBonus.i("battle_point", 0);
		contentsLabel.text = _progress.ToString("N1") + "％\n" + _progressHard.ToString("N1") + "％\n" + _gachaPointString.ToString() + "\n" + _guildAssetString.ToString() + "\n" + _battlePoint.ToString() + "\n" + string.Format(Localization.instance.Get("C_COMMON_FORMAT_MEDAL_COUNT"), "？");
	}
}
