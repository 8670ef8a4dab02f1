/*
 * Fills the monster detail page from two cached documents: the monster record (monsterDocument)
 * and its album entry (albumListDocument). OnPrepare first looks the id up in the cached user
 * monster list, and if nothing matches it reloads the "album_monster" key from the page's
 * data_path and waits for it. OnShow then fills labels and images through LoadDisplayByDocuments,
 * so both documents must be set before it runs. If neither source yields any data, showing the
 * page is cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// モンスター詳細ページ
public class AlbumMonsterDetail : DetailPageBase
{
	public UILabel        summaryLabel2;
	public UILabel        summaryLabel3;
	public UILabel        summaryLabel4;
	public UILabel        summaryLabel5;
	public UILabel        summaryLabel6;
	public UILabel        summaryLabel7;
	public UILabel        summaryRareTypeLabel;
	public UITexture      monsterImage;
	public UILabel        rightpanelNameLabel;
	public UILabel        rightPanelStoryLabel;
	public UILabel        rightPanelSkillLabel;

	public Document          monsterDocument;
	public Document          albumListDocument;

	/// <summary>
	/// Starts as the user list key and is switched to "album_monster" only when the id is not found
	/// there; the reload and the Get that follow use whichever key is current.
	/// </summary>
	string documentKey = "user_monsters";

	public override IEnumerator OnPrepare()
	{
		pieceId  = pageMessage.data["id"];

		// FindByKey returns the entry whose "id" equals pieceId; an empty result (Count <= 0) is
		// what sends control into the reload branch below.
		monsterDocument = common.cache.FindByKey(documentKey, "id", pieceId);
		albumListDocument = common.cache.FindByKey("monster_albums", "id", pieceId);

		if (monsterDocument.Count <= 0) {
			documentKey = "album_monster";

			// "album_monster" is the same key for every monster page, so it is expired before
			// DataLoad is given this page's data_path.
			common.cache.Expire(documentKey);

			// data_path arrives URL-escaped in the page message and is unescaped before being
			// passed to DataLoad.
			string url = WWW.UnEscapeURL(pageMessage.data["data_path"] as string);

			common.cache.DataLoad(documentKey, url, true, false, false);

			// キャッシュデータのロード完了を待つ
			yield return StartCoroutine(common.cache.WaitForData(documentKey));

			// Get reads the whole document under the key rather than searching by id, so the
			// loaded data is used as the monster record itself.
			monsterDocument = common.cache.Get(documentKey);

			if (monsterDocument.Count <= 0) {
				//データ取得に失敗
				common.CancelShowPage();
			}
		}
	}

	public override IEnumerator OnShow()
	{
		LoadDisplayByDocuments();

		//回転、拡大については各ページ共通処理（SelectListParts）で行う
		SelectListParts selectList = raderChartDraggablePanel.transform.parent.gameObject.GetComponent<SelectListParts>();
		selectList.SetCenterOnChild();
		yield break;
	}

	/// <summary>
	/// Ignores _direction and attackSpeed: it finds the animation index by name and plays it
	/// playTimes times, and does nothing when no sprite is loaded.
	/// </summary>
	protected override void SetAnimation(string _animationName, DirectionType _direction, float attackSpeed = 1.0f, int playTimes = 0)
	{
		if (null == sprite) {
			return;
		}
		sprite.Root.AnimationNo = sprite.Root.AnimationGetIndexNo(_animationName);
		sprite.Root.PlayTimes   = playTimes;
		sprite.Root.AnimationPlay();
	}

	/// <summary>
	/// Monster sprites use Left as their default facing.
	/// </summary>
	protected override DirectionType defaultDirection {
		get {
			return DirectionType.Left;
		}
	}


	public override void LoadDisplayByDocuments()
	{
		summaryLabel2.text = monsterDocument.s("attr_name", string.Empty);

		string hardnessName = common.cache.Enum("hardness", monsterDocument.s("hardness_id", string.Empty), "name");
		summaryLabel3.text = hardnessName;

		// N0 adds group separators and drops decimals, so a cost of 1500 shows as "1,500" in an
		// English culture.
		summaryLabel4.text = monsterDocument.f("cost", 0).ToString("N0");
		summaryLabel5.text = string.Format(Localization.instance.Get("ALBUMMONSTERDETAIL_LABEL_NEXT_USE_SEC_VALUE"), monsterDocument.sec("call_interval_ms", 0).ToString("N1"));
		summaryLabel6.text = string.Format(Localization.instance.Get("ALBUMMONSTERDETAIL_LABEL_SIM_ATTACK_NUM_VALUE"), monsterDocument.s("attackable_count", "0"));
		// max_scale comes from the album entry, not the monster record, and is shown with three
		// decimals.
		summaryLabel7.text = albumListDocument.f("max_scale", 0).ToString("N3");

		int seed_skill_id = monsterDocument.i("seed_skill_id", 0);
		// The seed_skill_id number is cast straight to SeedSkill.Type; when the description is
		// empty the skill label keeps whatever text it already had.
		string descriptionSeedSkill = SeedSkill.OnlyDescription((SeedSkill.Type)seed_skill_id);
		if (descriptionSeedSkill != string.Empty) {
			rightPanelSkillLabel.text = descriptionSeedSkill;
		}

		rightpanelNameLabel.text = monsterDocument.s("name", string.Empty);
		// The description holds the two characters backslash and n, and Replace turns each pair
		// into a real line break.
		rightPanelStoryLabel.text = monsterDocument.s("description", string.Empty).Replace(@"\n","\n");

		common.background.ChangeBackgroundMask();
		common.background.UpdateMaskTr(raderChartDraggablePanel.transform);

		this.SetLabel(monsterDocument.s("rare_type_name", string.Empty), summaryRareTypeLabel);
		StartCoroutine(this.SetTexture("monster/monster_large_ns_" + monsterDocument.s("id", string.Empty), monsterImage));
		// The same texture path goes to both monsterImage and detailImage; for id 12 it is
		// "monster/monster_large_ns_12".
		StartCoroutine(this.SetTexture("monster/monster_large_ns_" + monsterDocument.s("id", string.Empty), detailImage));
		detailImageOriginalPosition = detailImage.transform.localPosition;

		// Started last, after every label and texture request, with the record OnPrepare resolved.
		StartCoroutine(LoadMonster(monsterDocument));
	}

}
