/*
 * Run bonus asset with name, locale key, type, drop chance, duration, quantity and icon.
 */
using UnityEngine;

public class RunBonusData : ScriptableObject {
    
    public int id;

    public string bonusName;

    public string localeIdentifier;

    public RunBonusType bonusType;

    public int dropChance;

    public int duration;

    public int qty;

    public Sprite icon;
}
