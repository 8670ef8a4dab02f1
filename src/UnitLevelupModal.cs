/*
 * Lets the player raise a unit's level with gacha points. Init reads the unit document and the
 * cached user's points, fills the current and cap stat labels, and preselects one level above the
 * current one. The up and down buttons, which also have hold-to-repeat coroutines, move that
 * level, and UpdateLabel recomputes costs and button states from expTable after every change; the
 * cost from orgLevel to level is expTable[level-1] minus expTable[orgLevel-1]. ExecuteButton sends
 * the training request while isExecuting and hideable block repeats and closing, and Hide destroys
 * the loaded unit objects and then the modal itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UnitLevelupModal : MonoBehaviour {
	/// <summary>
	/// Holds the parent objects made by LoadUnit; Hide destroys each one and replaces the list.
	/// </summary>
	public List<GameObject> objects = new List<GameObject>();

	public UILabel nameLabel;
	public UILabel upLevelLabel;

	/// <summary>
	/// Cumulative points per level, indexed by level minus one; filled in Init.
	/// </summary>
	public int[] expTable;
	
	// ユーザーのこの子供パラメータ
	public Document document;
	
	// 現在のレベル
	public int orgLevel;
	
	// 現在の設定レベル
	public int level;
	
	// 最大レベル
	public int maxLevel;
	
	// 自分の所持GP
	public int myGachaPoint;
	
	// 残りつかえそうなお金
	public int restGachaPoint;
	
	// 次のレベルアップに必要なお金
	public int needGachaPoint;

	public UIImageButton upButton;
	public UIImageButton downButton;
	public UIImageButton levelupButton;
	
	public Script_SpriteStudio_PartsRoot sprite;
	public Vector3 unitPos;
	public Transform tempPanelTr;
	/// <summary>
	/// Built from the unit document in Init and used for HP and AT at any level.
	/// </summary>
	private GrowthType growthType;

	public UILabel beforeLevelLabel;
	public UILabel beforeHpLabel;
	public UILabel beforeAtLabel;

	public UILabel afterLevelLabel;
	public UILabel afterHpLabel;
	public UILabel afterAtLabel;
	
	public UILabel nextLvLabel;
	public UILabel needGpLabel;
	public UILabel currentGpLabel;
	
	// 上限ステータス
	public UILabel dup0Title;
	public UILabel dup0HpLabel;
	public UILabel dup0AtLabel;
	
	public UILabel dup15Title;
	public UILabel dup15HpLabel;
	public UILabel dup15AtLabel;
	
	/// <summary>
	/// Set while a training request or its animation is running, so ExecuteButton ignores repeat
	/// taps.
	/// </summary>
	private bool isExecuting;

	/// <summary>
	/// False while the request is pending, which makes Hide do nothing until the response arrives.
	/// </summary>
	public bool hideable = true;
	
	#region init
	public void Init(Document _doc) {
		this.document = _doc;
		// level starts equal to orgLevel and goes up by one unless max_level is reached, so the
		// modal opens with one level of gain chosen; at max both stay equal.
		this.level = this.orgLevel = this.document.i("level");
		this.maxLevel = this.document.i("max_level");
		if (this.level < this.maxLevel) {
			this.level++;
		}
		// The user's points are read only here, from the cached user document.
		this.myGachaPoint = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user").i("gacha_point");
		this.growthType = new GrowthType(_doc);

		// Lv表示
		this.beforeLevelLabel.text = document.l("level").ToString("N0");

		// HP表示
		beforeHpLabel.text = growthType.CalculateHp(orgLevel).ToString("N0");
		
		// AT表示
		beforeAtLabel.text =   growthType.CalculateAt(orgLevel).ToString("N0");
		
		// 上限値
		dup0Title.text = Localization.instance.Get("UNITLEVELUPMODAL_STATUS_TITLE_0");//"上限値(0凸)
		dup0HpLabel.text = document.l("hp_max").ToString("N0");
		dup0AtLabel.text = document.l("at_max").ToString("N0");
		
		dup15Title.text = string.Format(Localization.instance.Get("UNITLEVELUPMODAL_STATUS_TITLE_15"), document.i("max_duplicated_count"));
		dup15HpLabel.text = document.l("hp_15_max").ToString("N0");
		dup15AtLabel.text = document.l("at_15_max").ToString("N0");

		// Lvアップテーブルは個別実装なので直打ち
		this.expTable = new int[] {0,60,180,360,600,900,1260,1680,2160,2700,3300,3990,4770,5640,6600,7650,8790,10020,11340,12750,14250,15870,17610,19470,21450,23550,25770,28110,30570,33150,35850,38700,41700,44850,48150,51600,55200,58950,62850,66900,71100,75480,80040,84780,89700,94800,100080,105540,111180,117000,123000,129210,135630,142260,149100,156150,163410,170880,178560,186450,194550,202890,211470,220290,229350,238650,248190,257970,267990,278250,288750,299500,310500,321750,333250,345000,357000,369250,381750,394500,407500,420750,434250,448000,462000,476250,490750,505500,520500,535750,551250,567000,583000,599250,615750,632500,649500,666750,684250,702000,720000,738250,756750,775500,794500,813750,833250,853000,873000,893250,913750,934500,955500,976750,998250,1020000,1042000,1064250,1086750,1109500,1132500,1155750,1179250,1203000,1227000,1251250,1275750,1300500,1325500,1350750,1376250,1402000,1428000,1454250,1480750,1507500,1534500,1561750,1589250,1617000,1645000,1673250,1701750,1730500,1759500};
		
		this.UpdateLabel();
	}
	#endregion
	
	// 次のレベルに必要なGP量
	private int GetNextNeedGachaPoint() {
		// At or above maxLevel there is no next step, and UpdateLabel shows the resulting 0 as a
		// dash.
		if (this.maxLevel <= this.level) {
			return 0;
		}
		// Cost of going from level to level+1: with level 3 it is expTable[3] - expTable[2] = 360
		// - 180 = 180.
		return  this.expTable[this.level] - this.expTable[this.level-1];
	}
	
	#region load unit unit_
	private IEnumerator LoadUnit() {
		unitPos = new Vector3 (-100F, 25F , -5.0f);
		
		// 画像をここに作る
		string assetName = "unit/unit_" + this.document.s("id"); 
		string contentName = "unit_" + this.document.s ("id");

 		// Requests the unit bundle and the shared shader bundle, then yields each frame until both
 		// report done.
 		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (assetName);
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName ("common/ssshader");
		while (
 			!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone (assetName) ||
 			!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone ("common/ssshader")
		) {
			yield return null;
		}
		// The sprite is built under a new empty parent placed under tempPanelTr; the parent is
		// then moved to unitPos and scaled to 0.2.
		GameObject _base = new GameObject ();
		_base.transform.parent = this.tempPanelTr;
		
		GameObject _prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<GameObject>(assetName, contentName);
	 	this.sprite = SSHelper.InitAssetBundle (_prefab, _base.transform).Root;
		
		_base.transform.localPosition = this.unitPos;
		_base.transform.localScale = new Vector3 (0.2f, 0.2f, 1);

		// The r motion starts once sprite is set, and the parent goes into objects so Hide can
		// destroy it.
		this.RunUnit ();
		this.objects.Add (_base);
	}
	#endregion
	#region update label
	// 画面を最新にする
	private void UpdateLabel() {

		// Points already committed by the chosen level: orgLevel 2 and level 4 give expTable[3] -
		// expTable[1] = 360 - 60 = 300.
		int _nowLvneedGp =  expTable[level-1] - expTable[orgLevel-1];
		// 残りの現在金額を更新する
		this.restGachaPoint = this.myGachaPoint - _nowLvneedGp;
		
		// 次の単位に必要な金額
		this.needGachaPoint = GetNextNeedGachaPoint();

		// 表示系更新
		nameLabel.text = this.document.s("name");

		// 右下欄
		if(needGachaPoint == 0){
			afterLevelLabel.text = level.ToString();
			nextLvLabel.text = "-";
		}else{
			afterLevelLabel.text = level.ToString();
			nextLvLabel.text = needGachaPoint.ToString("N0");
		}
		needGpLabel.text = _nowLvneedGp.ToString("N0");
		currentGpLabel.text = myGachaPoint.ToString("N0");
		
		upLevelLabel.text = string.Format("Lv. {0}", this.level);
		
		// The level-up button is on when the user's points cover the committed cost; the check
		// below forces it off when the unit was already at max.
		if(maxLevel < level || myGachaPoint >= expTable[level-1] - expTable[orgLevel-1]) {
			levelupButton.isEnabled = true;
		} else {
			levelupButton.isEnabled = false;
		}
		
		// 既に最大レベルで強化できない場合
		if(maxLevel <= orgLevel){
			levelupButton.isEnabled = false;
			levelupButton.transform.Find("Title").GetComponent<UILabel>().text = Localization.instance.Get("UNITLEVELUPMODAL_CANNOT_LEVELUP");
		}else{
			levelupButton.transform.Find("Title").GetComponent<UILabel>().text = Localization.instance.Get("UNITLEVELUPMODAL_BTN_LEVELUP");
		}
		
		// Down stays enabled only while level is at least two above orgLevel, so one level of gain
		// always stays chosen.
		this.upButton.isEnabled = this.CanLevelup();
		
		this.downButton.isEnabled = (this.orgLevel+1)< this.level;

		this.afterHpLabel.text = this.growthType.CalculateHp(level).ToString("N0");
		this.afterAtLabel.text = this.growthType.CalculateAt(level).ToString("N0");
	}
	
	#endregion
	// 次のレベルへ上げられるかどうか
	private bool CanLevelup() {
		if (this.maxLevel <= this.level) {
			return false;
		}
		// Passes only when points exceed the committed cost plus the next step: with 300 committed
		// and 300 next, more than 600 points are needed.
		if (this.myGachaPoint <=  (this.needGachaPoint + (this.expTable[this.level-1] - expTable[this.orgLevel-1]))) {
			return false;
		}
		return true;
	}

	#region button function
	///  上下ボタン
	public void UpButton(bool asDash = false) {
		// Refused when CanLevelup fails, so holding the button stops at the last level the points
		// allow.
		if (!this.CanLevelup()) {
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-3");
		this.level++;
		
		this.UpdateLabel();
	}
	#endregion
	
	#region long push function
	/// <summary>
	/// Hold-to-repeat: one step at once, then after 0.6 s one step every 0.05 s until the release
	/// handler stops it by name.
	/// </summary>
	private IEnumerator UpButtonPressCoroutine () {
		this.UpButton(true);
		yield return new WaitForSeconds(0.6f);
		while (true) {
			this.UpButton(true);
			yield return new WaitForSeconds(0.05f);
		}
	}
	private IEnumerator DownButtonPressCoroutine () {
		this.DownButton();
		yield return new WaitForSeconds(0.6f);
		while (true) {
			this.DownButton();
			yield return new WaitForSeconds(0.05f);
		}
	}
	private void UpButtonPress () {
		// Stopping the other direction first keeps only one repeating coroutine alive.
		base.StopCoroutine("DownButtonPressCoroutine");
		base.StartCoroutine("UpButtonPressCoroutine");
	}
	private void DownButtonPress () {
		base.StopCoroutine("UpButtonPressCoroutine");
		base.StartCoroutine("DownButtonPressCoroutine");
	}
	private void UpButtonRelease () {
		base.StopCoroutine("UpButtonPressCoroutine");
	}
	private void DownButtonRelease () {
		base.StopCoroutine("DownButtonPressCoroutine");
	}
	#endregion
	
	public void DownButton() {
		// Never goes below orgLevel + 1; the Max with 1 is a further floor.
		if (this.level <= this.orgLevel + 1) {
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-4");
		this.level--;
		this.level = Mathf.Max( this.level , 1);
		
		this.UpdateLabel();
	}
		
	// ユニットを r モーションで動かす
	private void RunUnit() {
		
		// まだロードしてなければ何もしない
		if (this.sprite == null) {
			return;
		}
		this.sprite.AnimationNo = this.sprite.AnimationGetIndexNo("r");
		this.sprite.PlayTimes = 0;
	}

	public void ExecuteButton() {
		
		// Repeat taps are ignored, and all three buttons stay disabled until the response arrives.
		if(isExecuting){
			return;
		}
		isExecuting = true;

		// ボタン閉じ込み対処
		this.upButton.isEnabled = false;
		this.downButton.isEnabled = false;
		this.levelupButton.isEnabled = false;
		
		// /user_units/training
		string _url = Setting.getBaseURL() + string.Format("/user_units/training?id={0}&before={1}&after={2}", document.s ("id"), orgLevel, level);
		// Blocks Hide, and so CancelButton, until the response callback runs.
		this.hideable = false;
		JSONRequester.GetFromServer(_url,
			delegate(JSONObject _json) {
				this.hideable = true;
				bool _result = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, false);
				// When ResponseFilter returns true the modal stays open, the buttons are
				// re-enabled and isExecuting is cleared; otherwise the response updates the cache
				// and the level-up animation plays.
				if (_result) {

					// ボタン閉じ込みを解除する
					this.upButton.isEnabled = true;
					this.levelupButton.isEnabled = true;
					this.downButton.isEnabled = true;
					this.isExecuting = false;

					return;
				} else {
					string _path = "Common/SWF/SWFUnitLevelup";
					// The animation is created under HUD0 and moved to z -10; the overlay stays up
					// until its onFinish, which also clears isExecuting.
					SWFUnitLevelup _levelup = (SWFUnitLevelup)(SingletonAppMonoBehaviour<Common>.instance.CreateSWF(_path, SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0")));
					Document _res = new Document(_json);
					SingletonAppMonoBehaviour<Common>.instance.cache.UpdateDataByResponse(_res);
					_levelup.ShowAnimation(this.document.s ("id"));

					Vector3 _pos = _levelup.transform.localPosition;
					_pos.z = -10.0f;
					_levelup.transform.localPosition = _pos;

					SingletonAppMonoBehaviour<Common>.instance.ShowOverlay();
					_levelup.onFinish = delegate() {
						SingletonAppMonoBehaviour<Common>.instance.HideOverlay();
						
						this.isExecuting = false;
					};

					// Hide(false) zooms out without touching the overlay, leaving it to the
					// animation's onFinish, and destroys this modal.
					this.Hide(false);
				}
			}
		);
	}

	public void CancelButton() {
		this.Hide (true);
	}

	// モーダルを表示する
	public void Show() {
		this.hideable = true;
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
		// Position is reset to the origin and z is copied from HUD0 so the modal sits on that
		// layer; the unit loads last.
		this.transform.position = Vector3.zero;
		
		Vector3 _pos = this.transform.position;
		_pos.z = SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").position.z;
		this.transform.position = _pos;
		StartCoroutine("LoadUnit");
	}
	
	// モーダルを隠す
	public void Hide(bool _hideOverlay = true) {
		if (! this.hideable ){
			return;
		}
		
		
		// With false the tween gets null instead of the overlay, so the overlay stays shown.
		if (_hideOverlay) {
			SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut (this.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
		} else {
			SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut (this.gameObject, null);
		}
		// The sprite and every object from LoadUnit are destroyed before the modal object itself.
		if (this.sprite != null) {
			UnityEngine.Object.Destroy (this.sprite.gameObject);
			this.sprite = null;
		}

		if (this.objects != null) {
			foreach (GameObject _obj in this.objects) {
				UnityEngine.Object.Destroy (_obj);
			}
		}
		this.objects = new List<GameObject> ();
		// Destroyしないと、Loadingがいつまでもいる
		UnityEngine.Object.Destroy (this.gameObject);
	}
}
