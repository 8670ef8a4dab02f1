/*
 * Shared AI that, on each UpdateAct call, picks one of dead, idle, walk or attack for its piece.
 * Subclasses decide only the walk condition through ShouldWalk. UpdateTargets rebuilds
 * Self.targets from the quest's units or monsters according to actTargetId. It caps some modes at
 * attackableCount plus the penetrate count, then may append the main character. ChangeFormation
 * moves FormIndex before a walk or an attack starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Miscs;

public abstract class BaseAI<T> : IPieceAI where T : Piece {
  protected T Self;

  protected abstract bool ShouldWalk();

  public BaseAI(T p) {
    this.Self = p;
  }

  /// <summary>
  /// The target list is cleared and rebuilt on every call. An actTargetId not handled below yields
  /// an empty list, except "sidebase", which yields only the main character.
  /// </summary>
  public virtual void UpdateTargets() {
    this.Self.targets.Clear();
    float x, a;
    float attackableMinX = this.Self.Range.attackableMinX;
    float attackableMaxX = this.Self.Range.attackableMaxX;
    // For example, attackableCount 2 plus a penetrate count of 1 allows 3 targets in the capped
    // modes.
    int MAX_TARGET_COUNT = this.Self.attackableCount + this.Self.DeterminePenetrateCount();
    int frontUnitCount = 0;

    switch (this.Self.actTargetId) {
      case "all_units":
      case "all_units_with_sidebase":
        // The "all_" modes ignore both range and cap and take every targetable piece.
        foreach (Unit unit in this.Self.quest.units) {
          if (unit.IsTargetable()) {
            this.Self.targets.Add(unit);
          }
        }
        break;
      case "all_monsters":
      case "all_monsters_with_sidebase":
        foreach (Monster monster in this.Self.quest.monsters) {
          if (monster.IsTargetable()) {
            this.Self.targets.Add(monster);
          }
        }
        break;
      case "reachable_units":
      case "reachable_units_with_sidebase":
        foreach (Unit unit in this.Self.quest.units) {
          a = unit.Range.frontX;
          // A candidate is in range when its front edge lies within self's attackable span. Only
          // units that are not retreating use up the cap, so retreating units in range are added
          // freely and the list can grow past the cap.
          if (attackableMinX <= a && a <= attackableMaxX && unit.IsTargetable()) {
            this.Self.targets.Add(unit);
            if (!unit.act.isBack()) {
              frontUnitCount++;
            }
            if (MAX_TARGET_COUNT <= frontUnitCount) {
              // Returning here also skips the main character step below, even in the
              // "_with_sidebase" modes.
              return;
            }
          }
        }
        break;
      case "weak_units":
        // Sorting a copy by ascending HpRate puts the most injured units first and leaves
        // quest.units in its original order.
        List<Unit> us = new List<Unit>(this.Self.quest.units);

        us.Sort((_p1, _p2) => {
          x = _p1.HpRate() - _p2.HpRate();
          if (x < 0) return -1;
          if (0 < x) return 1;
          return 0;
        });
        foreach (Unit unit in us) {
          if (unit.IsTargetable()) {
            // The first pass takes damaged, healable units but holds back help units when healing.
            // The second pass adds those help units only for heal, so they come after regular
            // units.
            if (!(this.Self.actTypeId == "heal" && unit.IsHelp())) {
              if (unit.HpRate() < 1 && !unit.noHeal) {
                this.Self.targets.Add(unit);
              }
            }
            // The cap is checked after every targetable unit, including ones that were not added.
            if (MAX_TARGET_COUNT <= this.Self.targets.Count) {
              return;
            }
          }
        }

        foreach (Unit unit in us) {
          if (unit.IsTargetable()) {
            if (this.Self.actTypeId == "heal" && unit.IsHelp() && unit.HpRate() < 1 && !unit.noHeal) {
              this.Self.targets.Add(unit);
            }
            if (MAX_TARGET_COUNT <= this.Self.targets.Count) {
              return;
            }
          }
        }
        break;
      case "reachable_monsters":
      case "reachable_monsters_with_sidebase":
        foreach (Monster monster in this.Self.quest.monsters) {
          a = monster.Range.frontX;
          if (attackableMinX <= a && a <= attackableMaxX && monster.IsTargetable()) {
            this.Self.targets.Add(monster);
            if (MAX_TARGET_COUNT <= this.Self.targets.Count) {
              return;
            }
          }
        }
        break;
    }

    // This step runs only when no capped loop returned early.
    switch (this.Self.actTargetId) {
      case "all_units_with_sidebase":
      case "all_monsters_with_sidebase":
      case "sidebase":
        this.Self.targets.Add(this.Self.quest.mainCharacter);
        break;
      case "reachable_units_with_sidebase":
      case "reachable_monsters_with_sidebase":
        a = this.Self.quest.mainCharacter.Range.frontX;
        if (attackableMinX <= a && a <= attackableMaxX) {
          this.Self.targets.Add(this.Self.quest.mainCharacter);
        }
        break;
    }
  }

  /// <summary>
  /// Order matters: death is handled first, a quest that is not playing forces idle, walking takes
  /// priority over attacking, and targets are refreshed only when not walking.
  /// </summary>
  public virtual void UpdateAct() {
    if (this.Self.IsDead()) {
      this.Self.Dead();
      return;
    }
    if (!this.Self.quest.IsPlaying()) {
      this.Self.Idle();
      return;
    }
    if (this.ShouldWalk()) {
      this.ChangeFormation();
      this.Self.Walk();
      return;
    }

    this.UpdateTargets();
    bool hasTarget = false;
    // A healer attacks only if some target is below max hp. For example, when all targets are at
    // full hp it idles even though the list is not empty.
    if (this.Self.actTypeId != "heal") {
      hasTarget = this.Self.targets.Count > 0;
    } else {
      foreach (var target in this.Self.targets) {
        if (target.hp != target.maxHp) {
          hasTarget = true;
          break;
        }
      }
    }
    if (hasTarget) {
      this.ChangeFormation();
      this.Self.Attack();
    } else {
      this.Self.Idle();
    }
  }

  void ChangeFormation() {
    switch (this.Self.FormationType) {
      case PieceFormationType.Random:
        this.Self.FormIndex = UnityEngine.Random.Range(0, this.Self.FormationCount);
        break;
      case PieceFormationType.Sequential:
        this.Self.FormIndex++;
        break;
      case PieceFormationType.Hp:
        // The index rises as hp falls. With FormationCount 3, HpRate 1 gives 3 − min(3, 2) = 1,
        // HpRate 0.5 gives 3 − 1 = 2, and HpRate 0.1 gives 3 − 0 = 3.
        this.Self.FormIndex = this.Self.FormationCount - Mathf.Min((int)(this.Self.HpRate() * this.Self.FormationCount), this.Self.FormationCount - 1);
        break;
      case PieceFormationType.Time:
        // Once the piece has existed past FormationChangeBoarder seconds of wave time, every later
        // call increments again, not just the first.
        if (this.Self.quest.waveSec - this.Self.createdAt > this.Self.FormationChangeBoarder) {
          this.Self.FormIndex++;
        }
        break;
      case PieceFormationType.KnockBack:
        if (this.Self.KnockbackLength > this.Self.FormationChangeBoarder) {
          this.Self.FormIndex++;
        }
        break;
    }
  }
}
