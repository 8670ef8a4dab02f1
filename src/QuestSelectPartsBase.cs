/*
 * Provides the shared state and label-filling helpers for quest selection pages. It keeps the
 * chosen difficulty, and difficultyToString turns it into the key used to pick a quest's
 * weapon_rate_hash entry. Weapon-rate labels show each rate as a percentage, colored by whether it
 * is above, below or at 100. Limit labels and the limit detail modal are both filled from the
 * quest document; the modal is placed at the z depth of HUD4 and shown or hidden with zoom tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestSelectPartsBase : PagePartsBase
{
	public GameObject selectedGo;

	/// <summary>
	/// NOT_SELECTED maps to an empty string in difficultyToString.
	/// </summary>
	protected enum Difficulty{
		NORMAL = 0,
		HARD,
		VERY_HARD,
		IMPOSSIBLE,
		NOT_SELECTED,
	}
	protected Difficulty originalDifficulty = Difficulty.NORMAL;
	protected Difficulty difficulty;

	public DifficultySelectImageButton normalButton;
	public DifficultySelectImageButton hardButton;
	public DifficultySelectImageButton veryHardButton;
	public DifficultySelectImageButton impossibleButton;

	public UIImageButton startButton;

	public List<UILabel> weaponRateLabels;

	public List<UILabel> questLimitLabels = new List<UILabel>();

	public QuestLimitDetailModal questLimitModal;
	public GameObject questLimitModalGo;
	public GameObject questLimitModalOverlay;

	public bool startClicked = false;
	public bool isHardMode = false;

	public override IEnumerator OnDispose()
	{
		selectedGo.SetActive(false);

		yield break;
	}

	protected void ShowWeaponRateLabels(Document _questDocument, string _difficultyStr)
	{
		// The difficulty string, such as "very_hard", selects which rate set to show.
		Document targetDoc = _questDocument.doc ("weapon_rate_hash").doc (_difficultyStr);
		ShowWeaponRateLabels (targetDoc);
	} 

	protected void ShowWeaponRateLabels(Document _document)
	{
		// Label order must match this key order; with more than seven labels, keys[keysIndex]
		// throws.
		List<string> keys = new List<string>() { "slash_rate", "rush_rate", "hit_rate", "arrow_rate", "magic_rate", "gun_rate", "heal_rate" };
		int keysIndex = 0;
		foreach(UILabel label in weaponRateLabels)
		{
			// A missing rate defaults to 0.1, i.e. "10%"; decimal keeps 1.15 × 100 at exactly 115
			// before the cast truncates.
			decimal realValue = _document.dec(keys[keysIndex], 0.1m) * 100m;
			int completeValue = (int)realValue;
			label.text = string.Format("{0}%", completeValue);

			// 色設定
			if(completeValue > 100)
			{
				label.color = new Color(1f, 0.99215686f, 0.4862745f, 1f);
				label.effectColor = new Color(1f, 0.49803922f, 0f, 1f);
			}
			else if(completeValue < 100)
			{
				label.color = new Color(1f, 0.4862745f, 0.4862745f, 1f);
				label.effectColor = new Color(0.7490196f, 0f, 0f, 1f);
			}
			else
			{
				label.color = new Color(1, 1, 1, 1);
				label.effectColor = new Color(0.27450980392156865f, 0.21960784313725491f, 0.18431372549019609f, 1f);
			}
			keysIndex++;
		}
	}

	protected void ShowQuestLimitLabels(Document _questDocument) {
		// Only an empty list is skipped; a non-empty list needs at least four labels, indexed 0 to
		// 3 below.
		if(questLimitLabels.Count <= 0)
		{
			return;
		}

		Dictionary<string, Document> wave_conf_hash = _questDocument.docHash ("wave_conf");
		UILabel targetLabel = questLimitLabels[0];
		string targetString = Localization.instance.Get ("QUEST_SELECT_WITHOUT_LIMIT");
		// Shows the with-limit text as soon as any wave has a time_limit.
		if(_questDocument.has("wave_conf"))
		{
			foreach(KeyValuePair<string,Document> pair in wave_conf_hash)
			{
				Document oneWaveDoc = pair.Value;
				if(oneWaveDoc.has("time_limit"))
				{
					targetString = Localization.instance.Get ("QUEST_SELECT_WITH_LIMIT");
					break;
				}
			}
		}
		targetLabel.text = targetString;

		targetLabel = questLimitLabels[1];
		// A missing unit_count_limit shows 5.
		int unitCountLimit = _questDocument.i("unit_count_limit", 5);
		targetLabel.text = string.Format(Localization.instance.Get ("QUEST_SELECT_UNIT_COUNT"), unitCountLimit);

		targetLabel = questLimitLabels[2];
		// A missing rate shows "x1.0"; the field name is read exactly as written here.
		float seedAttackRate = _questDocument.f("seed_atack_rate", 1f);
		targetLabel.text = "x" + seedAttackRate.ToString("N1");

		targetLabel = questLimitLabels[3];
		float unitHelpRate = _questDocument.f("unit_help_rate", 1f);
		targetLabel.text = "x" + unitHelpRate.ToString("N1");
	}

	// 制限表示用モーダルに文字列作成のための処理を橋渡し
	protected void SetQuestLimitModal(Document _questDocument)
	{
		// Pages without a limit modal skip all modal work; Show and Hide check the same way.
		if(questLimitModalGo == null)
		{
			return;
		}
		//z軸を他のモーダルと同じにする
		float pos_z = Common.instance.transform.Find("HUD4").position.z;
		questLimitModalGo.transform.position = new Vector3(0, 0, pos_z);
		questLimitModalOverlay.transform.position = new Vector3(0, 0, pos_z);

		// Only the first call fills the modal, because SetLabels ignores later calls.
		questLimitModal.SetLabels(_questDocument);
	}

	// 制限表示用モーダルを表示するための処理
	void ShowQuestLimitModal()
	{
		if(questLimitModalGo == null)
		{
			return;
		}
		Common.instance.TweenZoomIn(questLimitModalGo, questLimitModalOverlay);
	}

	// 制限表示用モーダルを消すための処理
	void HideQuestLimitModal()
	{
		if(questLimitModalGo == null)
		{
			return;
		}
		Common.instance.TweenZoomOut(questLimitModalGo, questLimitModalOverlay);
	}

	/// <summary>
	/// Gives the weapon_rate_hash key for the current difficulty; NOT_SELECTED and any other value
	/// give an empty string.
	/// </summary>
	protected string difficultyToString
	{
		get
		{
			switch(this.difficulty)
			{
			case Difficulty.NORMAL:
				return "normal";
			case Difficulty.HARD:
				return "hard";
			case Difficulty.VERY_HARD:
				return "very_hard";
			case Difficulty.IMPOSSIBLE:
				return "impossible";
			case Difficulty.NOT_SELECTED:
			default:
				return string.Empty;
			}
		}
	}
}
