/*
 * Base for a controller panel bound to one unit slot. InitPanel stores the quest, the unit
 * document and the slot number, then runs the onInit hook, where a subclass can set isUsable. Only
 * a usable panel reads the unit id and uuid, records the image's resting and lowered positions,
 * and shows its labels. OnSwipe tweens the image between those two positions and, when the tween
 * ends, calls SetPairControllerPosition by name for subclasses to handle.
 */
using UnityEngine;

public class ControllerPanelBase : MonoBehaviour {
  public int num;
  public int unitId;
  public string unitUuid;
  public Unit unit_;
  public virtual Unit unit {
      get { return this.unit_; }
      set { this.unit_ = value; }
  }
  public int monsterId;
  public Quest quest;

  protected const float DURATION = 0.1f;

  public Document unitDocument;
  public bool isEmpty;
  /// <summary>
  /// isUsable starts false and only subclasses can set it, so a panel whose onInit leaves it false
  /// ignores swipes and skips the rest of InitPanel.
  /// </summary>
  public bool isUsable { get; protected set; }

  public Texture activeTexture;
  public Texture inactiveTexture;

  public GameObject pieceGo;

  public UITexture image;
  public UILabel label;
  public UILabel titleLabel;
  public Collider collider;

  protected Vector3 downPos;
  protected Vector3 initialPos;

  protected virtual void onInit() { }

  public virtual void InitDisablePanel() { }

  public void InitPanel(Quest _quest, Document _unitDocument, int _num) {
    this.quest = _quest;
    this.unitDocument = _unitDocument;
    this.num = _num;

    this.onInit();

    if (!this.isUsable) {
      return;
    }
    this.unitId = this.unitDocument.i("id", 0);
    this.unitUuid = this.unitDocument.s("uuid", string.Empty);

    this.initialPos = this.pieceGo.transform.localPosition;
    // The lowered position sits 19 units below the resting one. Both are captured once, so later
    // swipes tween between fixed points.
    this.downPos = this.pieceGo.transform.localPosition - new Vector3(0, 19, 0);
    this.label.gameObject.SetActive(true);
    this.titleLabel.gameObject.SetActive(true);
  }

  public virtual void OnSwipe(bool isSwipeDown) {
    if (!this.isUsable) {
      return;
    }
    // A swipe does nothing until a unit is attached.
    if (this.unit == null) {
      return;
    }
    // Swipe down lowers the image unless the unit is already retreating; swipe up raises it unless
    // the unit is already walking. Subclasses react in SetPairControllerPosition when the tween
    // ends.
    if (isSwipeDown) {
      if (this.unit.act != Act.Back) {
        TweenPosition tween = TweenPosition.Begin(this.pieceGo, DURATION, this.downPos);
        tween.eventReceiver = this.gameObject;
        // The callback is looked up by this string name on eventReceiver, so it must match the
        // method below exactly.
        tween.callWhenFinished = "SetPairControllerPosition";
      }
    } else {
      if (this.unit.act != Act.Walk) {
        TweenPosition tween = TweenPosition.Begin(this.pieceGo, DURATION, this.initialPos);
        tween.eventReceiver = this.gameObject;
        tween.callWhenFinished = "SetPairControllerPosition";
      }
    }
  }

  public virtual void SetPairControllerPosition() {
    //executed when animation is completed
  }

  /// <summary>
  /// Only plays a sound effect, at volume 1.
  /// </summary>
  public void DisableButtonClick () {
    this.quest.common.audioManager.PlaySE("sound/S-4", 1f, 0f, 1f);
  }
}
