/*
 * Computes a unit's HP and attack for a level from the min/max values in its document. The curve
 * shape is chosen by growth_type_id, and a linear per-level bonus is added above base_max_level.
 */
using UnityEngine;

public class GrowthType
{
    private int growthTypeId;
    // レベル上限
    private int maxLevel;
    // HP最小値
    private int minHp;
    // HP最大値
    private int maxHp;
    // 攻撃力最小値
    private int minAt;
    // 攻撃力最大値
    private int maxAt;

    public GrowthType(Document _unitDocument)
    {
        growthTypeId = _unitDocument.i("growth_type_id", 0);
        maxLevel = _unitDocument.i("base_max_level", 0);
        minHp = _unitDocument.i("hp_min", 0);
        maxHp = _unitDocument.i("hp_max", 0);
        minAt = _unitDocument.i("at_min", 0);
        maxAt = _unitDocument.i("at_max", 0);
    }

    /// <summary>
    /// Hp初期値を計算
    /// </summary>
    /// <returns>The hp initial value.</returns>
    public int CalculateHp(int _level)
    {
        // The curve is capped at maxLevel; levels beyond it are covered by CalculateOverStatus.
        int adjustedLevel = Mathf.Min(_level, maxLevel);
        int hp = CalculateStatus(adjustedLevel, maxHp, minHp);

        if (maxLevel < _level)
        {
            hp += CalculateOverStatus(_level, maxHp, minHp);
        }

        return hp;
    }

    /// <summary>
    /// At初期値を計算
    /// </summary>
    /// <returns>The at initial value.</returns>
    public int CalculateAt(int _level)
    {
        int adjustedLevel = Mathf.Min(_level, maxLevel);
        int at = CalculateStatus(adjustedLevel, maxAt, minAt);

        if (maxLevel < _level)
        {
            at += CalculateOverStatus(_level, maxAt, minAt);
        }

        return at;
    }

    /// <summary>
    /// hpかatを計算
    /// </summary>
    /// <returns>The status.</returns>
    /// <param name="_level">Level.</param>
    private int CalculateStatus(int _level, int max, int min)
    {
        // Maps level 1 to min and maxLevel to max along a curve. 3 is a power 1.6 curve, 2 is
        // linear, and 1 or any other ID is a square root curve. With min 100, max 500, maxLevel 51
        // and level 26, types 2, 1 and 3 give 300, 382 and about 231.
        switch (growthTypeId)
        {
            case 3:
                return (int)(min + (max - min) * Mathf.Pow((((float)_level - 1f) / ((float)maxLevel - 1)), 1.6f));
            case 2:
                return (int)(min + (max - min) * ((float)((float)_level - 1f) / ((float)maxLevel - 1)));
            case 1:
            default:
                return (int)(min + (max - min) * Mathf.Pow((((float)_level - 1f) / ((float)maxLevel - 1)), 0.5f));
        }
    }

    /// <summary>
    /// レベルオーバー分も含めhpかatを計算
    /// </summary>
    /// <returns>The status.</returns>
    /// <param name="max">Max.</param>
    /// <param name="min">Minimum.</param>
    private int CalculateOverStatus(int _level, int max, int min)
    {
        // Integer division truncates the per-level gain first. (500 - 100) / (51 - 1) = 8 per
        // level, so level 55 adds 32. A maxLevel of 1 divides by zero.
        return (max - min) / (maxLevel - 1) * (_level - maxLevel);
    }
}
