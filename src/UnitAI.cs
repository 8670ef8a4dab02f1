/*
 * AI for player units. A unit walks unless a live monster's front is left of its reachable right
 * edge. Help units past their time limit run away, and a retreat requested by the panel overrides
 * the base decision.
 */
using System;

public class UnitAI : BaseAI<Unit> {

  public UnitAI(Unit p) : base(p) { }

  protected override bool ShouldWalk() {
    // With no monsters the unit walks.
    if (this.Self.quest.monsters.Count <= 0) {
      return true;
    }

    // if unit is behind sidebase, walk
    if (this.Self.baseTr.localPosition.x < -225) {
      return true;
    }

    float maxX = this.Self.Range.reachableMaxX;
    foreach (var monster in this.Self.quest.monsters) {
      if (!monster.IsDead() && monster.Range.frontX < maxX) {
        return false;
      }
    }
    return true;
  }

  public override void UpdateAct() {
    if (this.Self.IsHelp() && this.Self.helpLimit &&
        this.Self.createdAt + this.Self.helpAvailableTime < this.Self.quest.questSec) {
      this.Self.RunAway();
    } else if (this.Self.unitControllerPanel != null && this.Self.unitControllerPanel.IsBack()) {
      this.Self.Back();
    } else {
      base.UpdateAct();
    }
  }
}
