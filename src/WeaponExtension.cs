/*
 * Gives the damage multiplier for a weapon against a hardness. When the cached hardness enum has a
 * name for id 4, the rate comes from that hardness record's bonus_rates, keyed by the weapon's
 * integer value with a default of 1, and is memoized per hardness and weapon. Otherwise a fixed
 * table applies: Physical and Purge deal 1.2 to Slime and 0.8 to Armor, Attribute and Pierce the
 * reverse, and every other pair gives 1.
 */
using System.Collections.Generic;

public static class WeaponExtension {

  static Dictionary<Hardness, Dictionary<Weapon, float>> bonusRateCache = new Dictionary<Hardness, Dictionary<Weapon, float>>();

  /// <summary>
  /// Drops all memoized rates, so the next lookup re-reads the hardness data.
  /// </summary>
  public static void ExpireBonusRateCache() {
    bonusRateCache = new Dictionary<Hardness, Dictionary<Weapon, float>>();
  }

  public static float BonusRate(this Weapon weapon, Hardness hardness) {
    if (Common.instance.cache.Enum ("hardness", "4", "name") != string.Empty) {
      if (bonusRateCache.ContainsKey (hardness)) {
        if (bonusRateCache [hardness].ContainsKey (weapon)) {
          return bonusRateCache [hardness] [weapon];
        }
        // The key is the weapon's integer as a string. For example, a weapon with value 3 reads
        // bonus_rates["3"].
        bonusRateCache [hardness] [weapon] = Common.instance.cache.FindByKey ("hardness", "id", (int)hardness).doc ("bonus_rates").f ("" + (int)weapon, 1f);
      } else {
        bonusRateCache [hardness] = new Dictionary<Weapon, float> ();
        bonusRateCache [hardness] [weapon] = Common.instance.cache.FindByKey ("hardness", "id", (int)hardness).doc ("bonus_rates").f ("" + (int)weapon, 1f);
      }
      return bonusRateCache [hardness] [weapon];
    }
    switch(weapon) {
    case Weapon.Physical:
      switch(hardness) {
      case Hardness.Slime:
        return 1.2f;
      case Hardness.Normal:
        return 1f;
      case Hardness.Armor:
        return 0.8f;
      }
      break;
    case Weapon.Magic:
      // no use
      return 1f;
    case Weapon.Attribute:
      switch(hardness) {
      case Hardness.Slime:
        return 0.8f;
      case Hardness.Normal:
        return 1f;
      case Hardness.Armor:
        return 1.2f;
      }
      break;
    case Weapon.Purge:
      switch(hardness) {
      case Hardness.Slime:
        return 1.2f;
      case Hardness.Normal:
        return 1f;
      case Hardness.Armor:
        return 0.8f;
      }
      break;
    case Weapon.Crawl:
      // no use
      return 1f;
    case Weapon.Pierce:
      switch(hardness) {
      case Hardness.Slime:
        return 0.8f;
      case Hardness.Normal:
        return 1f;
      case Hardness.Armor:
        return 1.2f;
      }
      break;
    case Weapon.None:
      // no use
      return 1f;
    }
    return 1f;
  }

}
