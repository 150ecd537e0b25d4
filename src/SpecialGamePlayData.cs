/*
 * Bonus subtype describing a special gameplay mode. It holds an ambiance, animator controllers and
 * a trigger name, flags for ball, dummies, targets and lane changes, dummy and target counts with
 * angle offset ranges, camera follow distance and height, and an objective count.
 */
using UnityEngine;

public class SpecialGamePlayData : BonusData
{
    public AmbianceIdentityData ambiance;

    public RuntimeAnimatorController animController;
    public RuntimeAnimatorController ballAnimController;

    public string triggerAnimName;

    public bool hasBall;
    public bool ballInsidePlayer = true;
    public bool hasDummies = true;
    public bool hasTarget;
    public bool canChangeLane = true;

    public int basisDummiesNb = 25;
    public float dummiesAngleOffsetMin = 4;
    public float dummiesAngleOffsetMax = 4;

    public int basisTargetsNb = 25;
    public float targetsAngleOffsetMin = 4;
    public float targetsAngleOffsetMax = 4;

    public float cameraFollowDistance = 6f;
    public float cameraFollowHeight = 1.5f;

    public int objectiveToReach = 10;
}
