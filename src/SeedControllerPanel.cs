/*
 * Drives one summon button. onInit finds the monster record behind the unit, scales its power cost
 * and cooldown by the quest's seed_attribute_rates, and loads its button texture. Each frame,
 * Update asks IsCallable whether to use the normal or the gray material, and shrinks the overlay
 * by the share of cooldown left. OnClick rechecks the same gates, shows the cutin, spends power
 * and restarts the cooldown. The cooldown only falls when updateCallbackSec runs or when
 * ResetResetCallableSec clears it.
 */
using UnityEngine;

public class SeedControllerPanel : ControllerPanelBase
{
  Vector3 originalOverlayLocalScale;
  Material activeMaterial;
  Material inactiveMaterial;
  EncryptInt      cost = 0;
  EncryptFloat    callIntervalSec = 0.0f;
  /// <summary>
  /// Seconds left before the button may be used again. A positive value means it is still cooling
  /// down; zero or below means it is ready.
  /// </summary>
  EncryptFloat    restCallableSec = 0f;

  public Document monsterDocument;
  public UITexture   overlay;

  [HideInInspector]
  public UnitControllerPanel unitControllerPanel;

  public void ResetResetCallableSec() {
    restCallableSec = 0f;
  }

  public override Unit unit {
    get { return unitControllerPanel.unit; }
  }

  void Awake() {
    originalOverlayLocalScale = overlay.transform.localScale;
  }

  // monster_uuid から monster_id が分かる
  protected override void onInit() {
    // In the tutorial the monster is matched by id against the quest's own monster list. Otherwise
    // it is looked up in the cached user_monsters by uuid.
    if (quest.common.IsTutorial()) {
      string monsterId = unitDocument.s("monster_id");
      foreach (var targetMonsterDocument in quest.questExecuteDocument.monsterDocuments) {
        string id = targetMonsterDocument.Value.s("id");
        if (id == monsterId) {
          monsterDocument = targetMonsterDocument.Value;
          break;
        }
      }
    } else if (unitDocument != null) {
      monsterDocument = quest.common.cache.FindByKey("user_monsters", "uuid", unitDocument.s("monster_uuid"));
    }

    // With no record the panel is marked unusable and cost, interval and textures stay unset.
    // Update and OnClick then stop at their isUsable checks.
    if (monsterDocument == null || monsterDocument.Count <= 0) {
      isUsable = false;
      return;
    }
    isUsable = true;

    cost = monsterDocument.i("cost");
    // seed_attribute_rates/cost_rate
    cost = (int)Mathf.Round(cost * quest.questExecuteDocument.doc("seed_attribute_rates").f("cost_rate", 1));

    callIntervalSec = monsterDocument.sec("call_interval_ms", 30f);
    // seed_attribute_rates/call_interval_rate
    callIntervalSec = callIntervalSec * quest.questExecuteDocument.doc("seed_attribute_rates").f("call_interval_rate", 1);

    restCallableSec = 0f;

    activeTexture = quest.textures["monster/monster_btn_" + monsterDocument.s("id")];
    inactiveTexture = quest.textures["monster/monster_btn_" + monsterDocument.s("id")];
    image.mainTexture = activeTexture;
    titleLabel.text = "Size.\nCost.";

    UpdateDisplay();
  }

  public void updateCallbackSec() {
    restCallableSec = restCallableSec - Time.deltaTime;
  }

  public bool IsCallable() {
    // A cutin already in progress also counts as running, so a chained call can pass this gate
    // even outside normal play.
    bool exec = quest.IsPlaying() || quest.swfQuestCutin.IsCalling();
    // check cost.
    if (!exec || !quest.powerupButton.IsEnoughPower(cost)) {
      return false;
    }
    // 消えている場合はコールしない
    if (!quest.unitMap.ContainsKey(unitUuid)) {
      return false;
    }
    if (unit != null && unit.IsDead()) {
      // 死んでいる場合は除外
      return false;
    }
    if (0 < restCallableSec) {
      return false;
    }

    // Once every earlier check has passed, a chainable cutin allows a call. Otherwise a call is
    // allowed only when no cutin is running.
    if (quest.swfQuestCutin.IsChainable()) {
      return true;
    } else {
      return !quest.swfQuestCutin.IsCalling();
    }
  }

	// Update is called once per frame
	void Update()
  {
    if (!isUsable) {
      return;
    }

    // ここで MarkAsChanged を呼んでやらないと MaterialInstance の値が更新されない
    // つまり、Shader や Texture がブレンドモードごとに切り替わらない
    // SeedControllerPanel.Update() では material 切り替えをやっているので必要
    // 理由は不明
    if (image.panel != null) {
      image.panel.MarkMaterialAsChanged(image.material, false);
    }

    if (IsCallable()) {
      if (activeMaterial == null) {
        activeMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
      }
      image.material = activeMaterial;
      image.material.mainTexture = activeTexture;
    } else {
      if (inactiveMaterial == null) {
        inactiveMaterial = new Material(Shader.Find("Custom/Gray"));
      }
      image.material = inactiveMaterial;
      image.material.mainTexture = inactiveTexture;
    }

    // 召喚可能時間の更新
    Vector3 deplyOverlayLocalScale = overlay.transform.localScale;
    // The overlay height follows the share of cooldown left. With a 30-second interval and 15
    // seconds left it is half the original height; negative time clamps to zero and hides it.
    deplyOverlayLocalScale.y = originalOverlayLocalScale.y * (Mathf.Max(restCallableSec, 0) / callIntervalSec);
    // restCallableが無くなったら非表示です
    if (deplyOverlayLocalScale.y <= 0) {
      overlay.gameObject.SetActive(false);
      return;
    }
    overlay.gameObject.SetActive(true);

    overlay.transform.localScale = deplyOverlayLocalScale;
  }
  
  void OnDestroy()
  {
    if (image != null) {
      Destroy(image.material);
    }
    if (activeMaterial != null) {
      Destroy(activeMaterial);
    }
    if (inactiveMaterial != null) {
      Destroy(inactiveMaterial);
    }
    image.material = null;
    activeMaterial = null;
    inactiveMaterial = null;
  }
  
  public void OnClick()
  {
    if (!isUsable) {
      DisableButtonClick();
      return;
    }

    if (!quest.IsPlaying() && !quest.IsPaused()) {
      DisableButtonClick();
      return;
    }

		if (!quest.IsUserPlayPlaying()) {
			DisableButtonClick();
			return;
		}

    if (!IsCallable()) {
      DisableButtonClick();
      return;
    }

    // 召喚する
    if (quest.common.IsTutorial()) {
      // チュートリアル時は強制的に召喚する
      quest.swfQuestCutin.ShowCutin(this);
    } else {
      // Outside the tutorial a call happens only when quest.HasMonster() is true; then power is
      // spent, the cooldown restarts and the overlay returns to full height. The tutorial path
      // skips both cost and cooldown.
      if (quest.HasMonster()) {
        quest.swfQuestCutin.ShowCutin(this);
        quest.powerupButton.UsePower(cost);
        restCallableSec = callIntervalSec;
        overlay.transform.localScale = originalOverlayLocalScale;
      }
    }
  }

  public override void OnSwipe(bool isSwipeDown) {
    return;
  }

  public void UpdateDisplay()
  {
    // N0 adds group separators and no decimals, e.g. 1200 shows as 1,200 under a culture that
    // groups with commas.
    label.text = "{0}\n{1}".F(monsterDocument.s("category_str"), cost.ToString("N0"));
  }
}
