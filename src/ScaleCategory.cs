/// <summary>
/// Sorts a monster scale into size categories 1 to 4 using inclusive upper bounds of 1.35, 1.55 and
/// 1.70. For categories 1 to 3 it picks the powerup item matching the attribute id, with rank Seed,
/// Bud or Flower. maxItemForNextCategory counts 0.02 steps until the scale exceeds the current
/// bound and caches the result after the first read. For example, scale 1.50 in category 2 steps to
/// 1.52, 1.54 and 1.56, giving 3. CategoryWhenPowerup returns the next category's name only when
/// the count equals that step count. Category 4 needs 0 items.
/// </summary>
public class ScaleCategory {
  public decimal scale;
  public int id;
  public int attrId;
  public string name;
  public PowerupItem powerupItem;
  public readonly static decimal SCALE_INCREASE_AMOUNT = 0.02m;
  public static decimal[] scaleTable = new decimal[] { 1.35m, 1.55m, 1.70m };
  private int maxItemForNextCategory_;

  public bool isMaxScale {
    get {
      return this.id == 4;
    }
  }

  public int maxItemForNextCategory {
    get {
      if (isMaxScale) { return 0; }
      if (this.maxItemForNextCategory_ == 0) {
        decimal s = this.scale;
        int c = 0;
        while (s <= scaleTable[this.id - 1]) {
          s += SCALE_INCREASE_AMOUNT;
          c++;
        }
        this.maxItemForNextCategory_ = c;
      }
      return this.maxItemForNextCategory_;
    }
  }

  public string nextCategoryName {
    get {
      switch (this.id) {
        case 1: return Localization.instance.Get("C_MONSTER_CONST_SIZE_L");
        case 2: return Localization.instance.Get("C_MONSTER_CONST_SIZE_2L");
        case 3: return Localization.instance.Get("C_MONSTER_CONST_SIZE_3L");
        default: return string.Empty;
      }
    }
  }

  public ScaleCategory(decimal _scale, int _attrId) {
    this.scale = _scale;
    this.attrId = _attrId;
    var rank = PowerupItem.Rank.Seed;
    bool isTargetRank = true;
    if (this.scale <= 1.35m) {
      this.id = 1;
      this.name = Localization.instance.Get("C_MONSTER_CONST_SIZE_M");
      rank = PowerupItem.Rank.Seed;
    } else if (this.scale <= 1.55m) {
      this.id = 2;
      this.name = Localization.instance.Get("C_MONSTER_CONST_SIZE_L");
      rank = PowerupItem.Rank.Bud;
    } else if (this.scale <= 1.7m) {
      this.id = 3;
      this.name = Localization.instance.Get("C_MONSTER_CONST_SIZE_2L");
      rank = PowerupItem.Rank.Flower;
    } else {
      this.id = 4;
      this.name = Localization.instance.Get("C_MONSTER_CONST_SIZE_3L");
      isTargetRank = false;
    }

    if (isTargetRank) {
      foreach (PowerupItem item in PowerupItem.All()) {
        if ((int)item.type != _attrId) {
          continue;
        }
        if (item.rank == rank) {
          this.powerupItem = item;
          break;
        }
      }
    }
  }

  public decimal ScaleWhenPowerup(int _count) {
    return this.scale + SCALE_INCREASE_AMOUNT * _count;
  }

  public string CategoryWhenPowerup(int _count) {
    return maxItemForNextCategory == _count ? nextCategoryName : name;
  }
}
