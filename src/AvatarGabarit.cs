using UnityEngine;

public class AvatarGabarit : ScriptableObject
{
    public int id;
    public AvatarGabaritType type;

    public string prefabName;
    public string bodyMeshName;
    public string ballMeshName;
    public string bodyMaterialName;

    // player collider will be sized down depending the height of the character.
    // idea is to keep the "feet" on the ground
    public float jumpColliderHeight = 1f;
    public float jumpColliderYCenter = 1.25f;
    public float runColliderHeight = 0.5f;
    public float runColliderYCenter;

    public float slideColliderHeight = 0.5f;
    public float slideYCenter;
}
