/*
 * Component on a level piece that holds its lane type and first spline. It also holds start and
 * end segments for the left, center and right lanes, in both primary and secondary sets, plus
 * per-lane spline arrays, end transforms, the trigger that checks for the next piece, and the
 * current obstacle pattern.
 */
using UnityEngine;

public class SplineLDData : MonoBehaviour
{
    public LaneData laneData;

    public CurvySpline FirstSpline;

    public CurvySplineSegment leftStartSegment;
    public CurvySplineSegment leftEndSegment;

    public CurvySplineSegment centerStartSegment;
    public CurvySplineSegment centerEndSegment;

    public CurvySplineSegment rightStartSegment;
    public CurvySplineSegment rightEndSegment;

    public CurvySplineSegment leftSecondaryStartSegment;
    public CurvySplineSegment leftSecondaryEndSegment;

    public CurvySplineSegment centerSecondaryStartSegment;
    public CurvySplineSegment centerSecondaryEndSegment;

    public CurvySplineSegment rightSecondaryStartSegment;
    public CurvySplineSegment rightSecondaryEndSegment;

    public CurvySpline[] leftSpline;
    public CurvySpline[] centerSpline;
    public CurvySpline[] rightSpline;

    public Transform leftEnd;
    public Transform rightEnd;
    public Transform end;

    public CheckNextLDPartTrigger checker;

    public Transform currentObstaclePattern;

}
