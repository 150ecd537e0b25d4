// The Curvy spline library's enums, as the first commit held them (moved here from src/ so the Curvy stand-in can use them).
using System;

public enum CurvyClamping
{
    Clamp,
    Loop,
    PingPong
}

public enum CurvyInitialUpDefinition
{
    ControlPoint,
    MinAxis
}

public enum CurvyInterpolation
{
    Linear,
    CatmulRom,
    TCB,
    Bezier
}

public enum CurvyOrientation
{
    None,
    Tangent,
    ControlPoints
}

public enum CurvyOrientationSwirl
{
    None,
    Segment,
    Spline
}

/// <summary>
/// No member uses bit 1. All = 65535 sets bits 0–15. Example: Curve | Tangents = 10.
/// </summary>
[Flags]
public enum CurvySplineGizmos
{
    None = 0,
    Curve = 2,
    Approximation = 4,
    Tangents = 8,
    Orientation = 16,
    Labels = 32,
    UserValues = 64,
    Network = 128,
    All = 65535
}

public enum SplinePathCloneBuilderMode
{
    CloneIndividual,
    CloneGroup
}

namespace FluffyUnderware.Curvy
{
    public enum CurvyUpdateMethod
    {
        Update,
        LateUpdate,
        FixedUpdate
    }
}
