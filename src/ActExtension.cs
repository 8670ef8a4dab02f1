/*
 * Extension predicates on the Act enum, so callers can test a piece's current action by name. Each
 * one compares the act against a single enum value.
 */
using UnityEngine;

public static class ActExtension {
  public static bool isIdle (this Act act) { return act == Act.Idle; }
  public static bool isWalk (this Act act) { return act == Act.Walk; }
  public static bool isBack (this Act act) { return act == Act.Back; }
  public static bool isAttack (this Act act) { return act == Act.Attack; }
  public static bool isKnockBack (this Act act) { return act == Act.Knockback; }
  public static bool isDead (this Act act) { return act == Act.Dead; }
  public static bool isRunAway (this Act act) { return act == Act.RunAway; }
  public static bool isParalysis (this Act act) { return act == Act.Paralysis; }
  /// <summary>
  /// A piece that is running away counts as already dead, just like one whose act is Dead.
  /// </summary>
  public static bool isAlreadyDead (this Act act) { return isRunAway(act) || isDead(act); }
}
