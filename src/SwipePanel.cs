/*
 * Lies over two control panels and turns touches into messages for whatever is behind it. A press
 * stores the touch point and forwards OnPress true. A release sends OnSwipe when vertical travel
 * exceeds swipePx, or OnClick otherwise, then sends OnPress false. It also swaps the unit and seed
 * panels with paired slide and fade tweens. Their finish callbacks slide both panels back to the
 * start position and then deactivate the hidden one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipePanel : MonoBehaviour
{
  public const float DURATION = 0.1f;
  public enum ActivePanel {
    Unit,
    Seed,
  };

  /// <summary>
  /// Press point per touch id. SwipePanelRelease reads the entry that SwipePanelPress wrote for the
  /// same id, so a press must come first.
  /// </summary>
  Dictionary<int, Vector3> pressMousePosition = new Dictionary<int, Vector3>();
  Vector3 rightPos;
  Vector3 leftPos;
  Vector3 initialPos;
  float	swipePx = 20.0f;

  public Quest  quest;
  public GameObject seedPanel;
  public GameObject unitPanel;
  public ActivePanel activePanel;

  public GameObject shownPanel {
    get { return activePanel != ActivePanel.Unit ? seedPanel : unitPanel; }
  }

  public GameObject hiddenPanel {
    get { return activePanel == ActivePanel.Unit ? seedPanel : unitPanel; }
  }

  public bool isUnitPanelActive {
    get { return (activePanel == ActivePanel.Unit); }
  }

  void Start() {
    // Slide targets come from whichever panel activePanel names when Start runs, before
    // activePanel is forced to Unit.
    rightPos = shownPanel.transform.localPosition + new Vector3(swipePx, 0, 0);
    leftPos = shownPanel.transform.localPosition - new Vector3(swipePx, 0, 0);
    initialPos = shownPanel.transform.localPosition;
    activePanel = ActivePanel.Unit;
  }

  void SwipePanelPress() {
    pressMousePosition[UICamera.currentTouchID] = UICamera.lastTouchPosition;
    sendMessageToBack(pressMousePosition[UICamera.currentTouchID], "OnPress", true);
  }

  void SwipePanelRelease() {
    Vector3 releaseMousePosition = UICamera.lastTouchPosition;
    // Only vertical travel counts. With swipePx 20, pressing at y 100 and releasing at y 70
    // travels 30 and sends OnSwipe with isSwipeDown true; releasing at y 90 sends OnClick.
    if (swipePx < Mathf.Abs(releaseMousePosition.y - pressMousePosition[UICamera.currentTouchID].y)) {
      var isSwipeDown = (releaseMousePosition.y - pressMousePosition[UICamera.currentTouchID].y) < 0;
      sendMessageToBack(pressMousePosition[UICamera.currentTouchID], "OnSwipe", isSwipeDown);
    } else {
      sendMessageToBack(releaseMousePosition, "OnClick");
    }
    sendMessageToBack(pressMousePosition[UICamera.currentTouchID], "OnPress", false);
  }

  void sendMessageToBack(Vector3 _screenPoint, string _message, bool _value = false) {
    // Every object hit behind this one gets the message, not just the nearest.
    var hits = quest.common.BackRaycastHits(_screenPoint, transform, 1f);
    foreach (RaycastHit hit in hits) {
      hit.collider.gameObject.SendMessage(_message, _value);
    }
  }

  // SwipePanel がクリックされると加勢かセルPanel が換わる
  public void ChangePanelAnimation() {
    // A seed_atack_rate of 0 disables switching; a missing key counts as 1.
    if (quest.document.f("seed_atack_rate", 1f) == 0f) {
      return;
    }
    activePanel = isUnitPanelActive ? ActivePanel.Seed : ActivePanel.Unit;
    PanelAnimation();
  }

  public void PanelAnimation() {
    // active panel スライドアップ
    shownPanel.SetActive(true);
    TweenAlpha.Begin(shownPanel, 0.2f, 1f);
    TweenPosition tweenShownPanel = TweenPosition.Begin(
      shownPanel, DURATION, isUnitPanelActive ? leftPos : rightPos);
    tweenShownPanel.eventReceiver = gameObject;
    tweenShownPanel.callWhenFinished = "ShowPanelAnimation";
    
    // active じゃない panel スライドアップ
    hiddenPanel.SetActive(true);
    TweenAlpha.Begin(hiddenPanel, 0.2f, 0f);
    TweenPosition tweenHiddenPanel = TweenPosition.Begin(
      hiddenPanel, DURATION, isUnitPanelActive ? rightPos : leftPos);
    tweenHiddenPanel.eventReceiver = gameObject;
    tweenHiddenPanel.callWhenFinished = "HidePanelAnimation";
    
    foreach (UnitControllerPanel controller in unitPanel.GetComponentsInChildren<UnitControllerPanel>()) {
      controller.OnPanelAnimation(isUnitPanelActive);
    }
  }

  // どちらかのパネルがスライドアップ終了時に呼ばれる
  public void ShowPanelAnimation() {
    // Both panels end back at initialPos. Only the hidden one goes on to ShowHidePanel, which
    // deactivates it.
    TweenPosition.Begin(shownPanel, DURATION, initialPos);
  }

  // コールバック HidePanelAnimation
  // スライドアップしたパネルを隠す
  public void HidePanelAnimation() {
    TweenPosition tweenHiddenPanel = TweenPosition.Begin(hiddenPanel, DURATION, initialPos);
    tweenHiddenPanel.eventReceiver = gameObject;
    tweenHiddenPanel.callWhenFinished = "ShowHidePanel";
  }

  public void ShowHidePanel() {
    shownPanel.SetActive(true);
    hiddenPanel.SetActive(false);
  }

  // toggle で加勢とシードを切り替える
  public void TogglePanel(bool isChecked) {
    // Checked means the unit panel. A switch happens only when the toggle disagrees with the
    // current panel.
    if (isChecked && !isUnitPanelActive) {
      ChangePanelAnimation();
    } else if (!isChecked && isUnitPanelActive) {
      ChangePanelAnimation();
    }
  }
}
