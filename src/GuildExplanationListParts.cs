/*
 * When the carousel centers on a page, it fades out the previously shown title and activates and
 * fades in the title matching that page.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildExplanationListParts : SelectListParts {
  public List<GameObject> titleGameObjects;
  private GameObject lastShownGo;

  //グリッドの表示切り替え時刻に処理を追加。
  protected override void AfterCenterOnChild() {
    base.AfterCenterOnChild();

    // Child names are 1-based, so "002" parses to 2 and selects titleGameObjects[1].
    int i = int.Parse( centerOnChild.centeredObject.name ) - 1;
    GameObject tweenGo = titleGameObjects[ i ];
    if( lastShownGo != null && lastShownGo == tweenGo ) return;
    if( lastShownGo != null ) {
      TweenAlpha.Begin( lastShownGo, 0.25f, 0.0f );
    }
    tweenGo.SetActive( true );
    TweenAlpha.Begin( tweenGo, 0.25f, 1.0f );

    lastShownGo = tweenGo;
  }
}
