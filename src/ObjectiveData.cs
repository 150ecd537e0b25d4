/*
 * Each objective asset names a type and a sprite; ObjectiveData pairs one of these assets with a
 * target value.
 */
using UnityEngine;
using System;

public class ObjectiveDataAsset : ScriptableObject {

    public string name;

    public string editorName;

	public ObjectiveType type;

	public Sprite sprite;
}



[Serializable]
public class ObjectiveData {

	public ObjectiveDataAsset assetRef;
	public float value;
}
