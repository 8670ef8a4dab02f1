/*
 * Horizontal extents of a piece, measured from its base transform's local x. offsetX is the
 * half-width, scaled by imageScale. Reach and attack range come from the document. For example, x
 * 100, offsetX 20, reach 30 and attack range 10 give a body of 80–120, a reachable span of 50–150
 * and an attackable span of 40–160.
 */
using UnityEngine;
using LitJson;

public class TriggerRange {
  public Piece owner { get; private set; }
  public float offsetX { get; private set; }
  public float reach { get; private set; }
  public float attackRange { get; private set; }
  public float leftX { get { return this.owner.baseTr.localPosition.x - this.offsetX; } }
  public float rightX { get { return this.owner.baseTr.localPosition.x + this.offsetX; } }
  /// <summary>
  /// The front is the edge facing the owner's direction: the left edge when facing Left, otherwise
  /// the right edge.
  /// </summary>
  public float frontX {
    get {
      if (this.owner.direction == DirectionType.Left) return this.leftX;
      else return this.rightX;
    }
  }
  public float backX {
    get {
      if (this.owner.direction == DirectionType.Left) return this.rightX;
      else return this.leftX;
    }
  }
  public float attackableMaxX { get { return this.rightX + this.reach + this.attackRange; } }
  public float attackableMinX { get { return this.leftX - this.reach - this.attackRange; } }
  public float reachableMaxX { get { return this.rightX + this.reach; } }
  public float reachableMinX { get { return this.leftX - this.reach; } }

  public TriggerRange(Piece owner, Document doc) {
    this.owner = owner;
    this.offsetX = doc.f("front_offset_x_base", 0f);
    if (owner != null) {
      this.offsetX *= owner.imageScale;
    }
    this.reach = doc.f("reach", 0f);
    this.attackRange = doc.f("attack_range", 0f);
  }

  public bool IsInside(float x) {
    return this.leftX <= x && x <= this.rightX;
  }

}
