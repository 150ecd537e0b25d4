/*
 * Shop item with a pack value and a per-day purchase cap.
 */
using UnityEngine;

public class ShopBallsPackData : ShopItemData {

    public float value;

    public int maxPerDay;
   }
