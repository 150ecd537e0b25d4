/*
 * Base asset for bonuses, holding ids, names, icon, type, allowed player type, duration and help
 * texts.
 */
using UnityEngine;

public class BonusData : ScriptableObject
{
    public int id;

    public string name;

    public string editorName;

    public Sprite icon;

    public BonusType type;

    public PlayerType authorizedPlayerType;

    public float duration;

    public string shortDescription;

    public string helpText;
}
