/*
 * Walk rule for monsters: a monster stops when the main character's front reaches its reachable
 * left bound, or when any unit that is neither dead nor retreating has its front past that bound.
 */
using System;

public class OriginalAI : BaseAI<Monster> {

  public OriginalAI(Monster p) : base(p) { }

  protected override bool ShouldWalk() {
    float mainCharacterX = this.Self.quest.mainCharacter.Range.frontX;
    float reachableMinX = this.Self.Range.reachableMinX;

    if (reachableMinX <= mainCharacterX) {
      return false;
    }

    // With no units, only the main character's position can stop the walk.
    if (this.Self.quest.units.Count > 0) {
      foreach (var unit in this.Self.quest.units) {
        if (unit.IsDead() || unit.act.isBack()) {
          continue;
        }
        if (reachableMinX < unit.Range.frontX) {
          return false;
        }
      }
      return true;
    } else {
      return true;
    }
  }

}
