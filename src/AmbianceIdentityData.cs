/*
 * Describes a visual ambiance: a skybox material name, fog settings that default to linear from 25
 * to 300, ambient light, and a global particle effect type.
 */
using UnityEngine;

public class AmbianceIdentityData : ScriptableObject {

    public int id;

    public string name;

    public string skyboxMaterialName;
    
    public bool fogActivated = true;

    public FogMode fogMode = FogMode.Linear;
    public float fogDensity = 1;
    public float fogStart = 25;
    public float fogEnd = 300;
    public Color fogColor;

    public Color ambientLight;

    public GlobalParticulesFXType globalFXType;
    public string ambianceName;
}
