/*
 * Pause-menu popup for a quest. SetDocument fills in the name, difficulty and sound toggles, and
 * must run before AddDropItem because it creates the three id-keyed icon maps. Prepare refreshes
 * the wave, time and hard-mode limits each time the popup is shown. Drops reported during play
 * become icons in the seed, skill or item row, and a repeated id updates its existing icon's
 * count. The BGM and SE toggles write volumes to the user settings, restoring the levels captured
 * in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuPopup : PopupBase {
  /// <summary>
  /// Per row, children at indexes 0 through 4 show real icons, the sixth becomes an overflow entry,
  /// and later ones are ignored.
  /// </summary>
  private const int MAX_DISPLAY_DROP_ITEM = 5;

  public QuestDocument document;
  public Quest quest;
  public UIDraggablePanel draggablePanel;
  public GameObject dropItemPrefab;
  public UILabel questLabel;
  public UILabel waveLabel;
  public UILabel difficultyLabel;
  public UILabel timeLabel;
  public GameObject noSeedGo;
  public GameObject noRuneGo;
  public GameObject noItemGo;
  public GameObject difficultyGo;
  public GameObject dropPanelsGo;
  public GameObject seedIconsGo;
  public GameObject dropSkillGo;
  public GameObject dropItemGo;
  private Dictionary<int, DropItemDisplay> seedIcons;
  public GameObject skillIconsGo;
  private Dictionary<int, DropItemDisplay> skillIcons;
  public GameObject itemIconsGo;
  private Dictionary<int, DropItemDisplay> itemIcons;
  public GameObject questLimitGo;
  public UILabel questLimitLeftLabel;
  public UILabel questLimitCenterLabel;
  public UILabel questLimitRightLabel;

  public UICheckbox bgmButton;
  public UICheckbox seButton;
  /// <summary>
  /// Captured once in Awake; muting writes 0 to the settings but not to these fields, so switching
  /// sound back on restores the original levels.
  /// </summary>
  private float beforeBgmVolume;
  private float beforeSoundVolume;

  public Common common {
    get { return quest.common; }
  }

  void Awake() {
    beforeBgmVolume = UserInfo.Instance.BGMVolume;
    beforeSoundVolume = UserInfo.Instance.SoundVolume;
  }

  public void BGMMenuPopupToggle(bool isChecked) {
    BGMSettingChange(isChecked);
  }

  public void SEMenuPopupToggle(bool isChecked) {
    SESettingChange(isChecked);
  }

	public void SetDocument(QuestDocument _document) {
		document = _document;
    questLabel.text = document.s("name", string.Empty);
    difficultyLabel.text = document.s ("difficulty_name", string.Empty);

    bgmButton.isChecked = common.audioManager.isPlayBGM;
    seButton.isChecked = common.audioManager.isPlaySoundEffect;

    // The checkboxes call these public methods by name, so renaming them breaks the toggles.
    bgmButton.functionName = "BGMMenuPopupToggle";
    seButton.functionName = "SEMenuPopupToggle";

    seedIcons = new Dictionary<int, DropItemDisplay>();
    skillIcons = new Dictionary<int, DropItemDisplay>();
    itemIcons = new Dictionary<int, DropItemDisplay>();

    SetPanel();
	}

  void SetPanel() {
    if (quest.isGuildBattle) {
      // ギルバトならシード・ボス回復・ドロップスキルは表示しない
      difficultyGo.SetActive(false);
      dropPanelsGo.SetActive(false);
    } else if (quest.isRaidBattle) {
      // レイドならドロップスキルは表示しない
      dropSkillGo.SetActive(false);
      dropItemGo.SetActive(false);
    }
  }

  void BGMSettingChange(bool isOn) {
    if (isOn) {
      if (0f < beforeBgmVolume) {
        // isOn前（ゲーム開始前）に音量が入っていたらその音量にする
        UserInfo.Instance.BGMVolume = beforeBgmVolume;
      } else {
        // 入っていなかったら0.5fにする
        UserInfo.Instance.BGMVolume = 0.5f;
      }
      // BGM is restarted through the quest here, while the SE branch only changes the stored
      // volume.
      quest.StartBgm();
    } else {
      // ミュート(0f)にしてBGMを止める
      UserInfo.Instance.BGMVolume = 0f;
      common.audioManager.StopBGM();
    }
  }

  void SESettingChange(bool isOn) {
    if (isOn) {
      if (0f < beforeSoundVolume) {
        // 音量が0f以上なら音量を元に戻す
        UserInfo.Instance.SoundVolume = beforeSoundVolume;
      } else {
        // 音量が0fだったら0.3fにする
        UserInfo.Instance.SoundVolume = 0.3f;
      }
    } else {
      // ミュート(0f)にしてSEを止める
      UserInfo.Instance.SoundVolume = 0f;
    }
  }

  public override void Prepare() {
    // For example, wave 3 of a table whose last wave id is 10 shows "WAVE 3/10".
    waveLabel.text = string.Format("WAVE {0}/{1}",
        quest.currentWaveId, quest.questExecuteDocument.appearTableDocument.LastWaveId);
    timeLabel.text = quest.GetCurrentWaveTimeInString();

    if (quest.document.b("is_hard_mode", false)) {
      questLimitGo.SetActive(true);
      // The details list must hold at least three entries, one per label.
      List<string> details = QuestLimitDetailModal.GetDetails(quest.document, quest.currentWaveId);
      questLimitLeftLabel.text = details[0];
      questLimitCenterLabel.text = details[1];
      questLimitRightLabel.text = details[2];
    } else {
      questLimitGo.SetActive(false);
    }
  }

  public override void OnShowFinish() {
    // Returns the scrollable list to its starting position once the show has finished.
    draggablePanel.ResetPosition();
  }

  public void AddDropItem(string _key, int _id, int _count) {
    Dictionary<int, DropItemDisplay> icons;

    // Unknown keys are ignored; a known key also hides that row's empty placeholder.
    switch (_key) {
      case "seed":
        icons = seedIcons;
        noSeedGo.SetActive(false);
        break;
      case "skill":
        icons = skillIcons;
        noRuneGo.SetActive(false);
        break;
      case "item":
        icons = itemIcons;
        noItemGo.SetActive(false);
        break;
      default:
        return;
    }

    // A known id only updates its count. Ids past the row limit are never registered, so they fall
    // through to CreateDropItem, which drops them again.
    if (icons.ContainsKey(_id)) {
      icons[_id].UpdateLabelCount(_count);
    } else {
      CreateDropItem(_key, _id, _count);
    }
  }

  void CreateDropItem(string _key, int _id, int _count) {
    const float itemSpacing = 32.0f;
    
    Transform iconsTr = null;
    float randomY = 0.0f;
    int iconChildCount;
    Dictionary<int, DropItemDisplay> icons;

    switch (_key) {
      case "seed":
        iconsTr = seedIconsGo.transform;
        iconChildCount = iconsTr.childCount;
        icons = seedIcons;
        break;
      case "skill":
        iconsTr = skillIconsGo.transform;
        iconChildCount = iconsTr.childCount;
        icons = skillIcons;
        break;
      case "item":
        iconsTr = itemIconsGo.transform;
        iconChildCount = iconsTr.childCount;
        icons = itemIcons;
        break;
      default:
        return;
    }
    if (MAX_DISPLAY_DROP_ITEM < iconChildCount) return;

    Vector3 localPos = new Vector3(
        iconChildCount * itemSpacing - 100, randomY, -1f);
    GameObject dropItem = (GameObject)SingletonAppMonoBehaviour<Common>.
        instance.InstantiateByRatio(dropItemPrefab);
    dropItem.transform.parent = iconsTr;
    dropItem.transform.localPosition = localPos;
    dropItem.transform.localScale = Vector3.one;
    UnityEngine.Object.Destroy(dropItem.GetComponent<UIPanel>());

    DropItemDisplay dropItemDisplay = dropItem.GetComponent<DropItemDisplay>();
    // Registered even as the overflow entry, so later counts for this id update that entry.
    icons[_id] = dropItemDisplay;
    
    // Only the first five get a texture or sprite named after the id; the sixth shows a fixed text
    // label instead.
    if (iconChildCount < MAX_DISPLAY_DROP_ITEM) {
      switch (_key) {
        case "seed":
          dropItemDisplay.UpdateTexture("monster/monster_square_" + _id, _count);
          break;
        case "skill":
          dropItemDisplay.UpdateSprite("questdrop_skill_" + _id, _count);
          break;
        case "item":
          dropItemDisplay.UpdateSprite("questdrop_powerup_item_" + _id, _count);
          break;
      }
    } else {
      dropItemDisplay.UpdateLabel("ほか");
    }
  }
}
