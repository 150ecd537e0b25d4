/*
 * Lists the selectable languages, each with an id, identifier, flag sprite and text, plus a
 * default identifier.
 */
using UnityEngine;
using System;

public class LanguageData : ScriptableObject {

    public LanguageInformation[] availableLanguages;

    public string defaultLangIdentifier = "french";

}


[Serializable]
public class LanguageInformation
{
    public int id;

    public string identifier;

    public Sprite flagTexture;

    public string text;
}
