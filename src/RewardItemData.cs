/*
 * Shop item extended with a reward value and a selection weight.
 */
using UnityEngine;

public class RewardItemData : ShopItemData {

    public float value;

    public float weight;
}
