/*
 * Holds the tunable runner values: forward and lane-change speeds for normal and fast-forward
 * play, on the ground and in the air. It also holds gravity, jump and fall timing, retry and
 * complete prices, gold for a perfect run, ad frequency, and a version string.
 */
using UnityEngine;
using System;

/// <summary>
/// Runner movement and price tuning.
/// </summary>
public class RunnerData : ScriptableObject
{
	public float Speed = 20f;
    public float FastForwardSpeed = 20f;

    public float SwitchLaneSpeed = 15f;
    public float FastForwardSwitchLaneSpeed = 15f;

    public float SwitchLaneSpeedInAir = 15f;
    public float FastForwardSwitchLaneSpeedInAir = 15f;


	public float Gravity = 12f;
	public float JumpTime = 0.30f;
	public float JumpForce = 20f;
    public float FallTime = 0.15f;
    public float SlideMinimumDuration = 0.5f;
    
    public int InitialRetryPrice = 5;
    public int InitialCompletePrice = 25;
    public int nbGoldWhenPerfect = 5;
    public int adsDisplayedEvery = 3;

    /// <summary>
    /// Both curves default to easing from 1 at time 0 down to 0.3 at time 1.
    /// </summary>
    public AnimationCurve JumpCurves = AnimationCurve.EaseInOut(0, 1, 1, 0.3f);
    public AnimationCurve FallCurve = AnimationCurve.EaseInOut(0, 1, 1, 0.3f);

    // Version
    [Space(20)] 
	public string version = string.Empty;
}
