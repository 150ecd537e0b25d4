/*
 * Skill shop item with parallel arrays of values, prices and upgrade durations.
 */
using UnityEngine;

public class ShopSkillData : ShopItemData {

    public BonusType bonusType;

    public float[] values;

    public float[] prices;

    public float[] upgradeDurations;

    public float upgradeDuration;

}
