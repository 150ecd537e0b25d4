/*
 * Runs a rotating field for the special game-play phases. StartRotation copies the phase settings
 * from SpecialGamePlayData, calls ResetField to clear the previous layout, and then spawns dummies
 * and targets from the spawn pool at angles that keep adding up around the field. Update turns the
 * field each frame while rotationStarted is set. GenerateNextDummy and GenerateNextTarget each
 * despawn the oldest object in their queue and add a new one past the newest. In goal-keeper phase
 * a coroutine loop lights one random goal target at a time, reports it to the current
 * SpecialGamePlay by SendMessage, and judges the save with FailedMovement until
 * StopCurrentGamePlay ends the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldManager : MonoBehaviour {

	private const float ZERO = 0f;

	private Vector3 eulerAngleVelocity;
	/// <summary>
	/// Captured once in Awake. Rotate uses it in world space, so the axis stays fixed while the
	/// field turns.
	/// </summary>
	private Vector3 rightVector;
	private Transform mTransform;
	private Quaternion deltaRotation;
	private bool rotationStarted = false;

	private SpecialGamePlayData currentSpecialGamePlay;
	/// <summary>
	/// Used as a queue: new objects go on at Last, and the Generate methods despawn and remove
	/// First, the oldest.
	/// </summary>
	private LinkedList<Transform> dummies = new LinkedList<Transform>();
	private LinkedList<Transform> targets = new LinkedList<Transform>();
	
	public PathologicalGames.SpawnPool mSpawnPool;
	
	/// <summary>
	/// Each new dummy is placed a random offset from this range beyond the running total, so the
	/// range sets the spacing between neighbours.
	/// </summary>
	private float dummiesAngleOffsetMin;
	private float dummiesAngleOffsetMax;
	
	private float targetsAngleOffsetMin;
	private float targetsAngleOffsetMax;

	/// <summary>
	/// Running sum of the offsets, reset by ResetField. With offsets 10 then 12, the first dummy
	/// sits at 295+0+10=305 and the second at 295+10+12=317.
	/// </summary>
	private float totalAngleDummies = ZERO;
	private float totalAngleTargets = ZERO;

	public GameObject goalMesh_shootPhase;
	
	/// <summary>
	/// Defaults are replaced by the phase data in StartRotation.
	/// </summary>
	private int basisDummiesNb = 30;
	private int basisTargetsNb = 30;

	public Transform goalCagePos;
	
	public Transform goalCagePosForGoalKeeper;
	
	/// <summary>
	/// Degrees per second passed to Rotate. StopFieldForStrikerAWhile changes it, and a negative
	/// value turns the field the other way.
	/// </summary>
	public float rotationSpeed = 5f;
	
	private SpecialGamePlay currentGamePlay;
	public Transform playerPos;
	public Transform playerPosForGoalKeeper;
	public Transform playerTransform;

	public GameObject[] targetsGoal;
	/// <summary>
	/// Gate for the StartTargetGeneration loop. ActivateRandomTarget clears it for the whole of a
	/// cycle and sets it back at the end.
	/// </summary>
	bool canActivateTarget = true;
	
	/// <summary>
	/// Stays -1 until the first target is lit. After that it keeps the last lit index, because the
	/// end of a cycle does not clear it.
	/// </summary>
	int _currentTargetIndex = -1;

	public Color targetNormalColor;
	public Color targetFadedColor;
	
	public ParticleSystem[] greenHalos;
	public ParticleSystem[] redHalos;
	
	/// <summary>
	/// Once set, any ActivateRandomTarget that starts exits at once; ResetField clears it.
	/// </summary>
	private bool isStopped = false;
	private LTDescr targetPulse;

	void Awake () {
		mTransform = transform;
		rightVector = mTransform.right;

		eulerAngleVelocity = rightVector + new Vector3(ZERO, rotationSpeed, ZERO);
	}

	void Start() {
	}
	
	void Update () {
		if (rotationStarted) {
			Rotate ();
		}
	}
	
	/// <summary>
	/// StopCoroutine by name only reaches coroutines started by name. Both coroutines here are
	/// started that way.
	/// </summary>
	public void StopCurrentGamePlay()
	{
		canActivateTarget = false;
		isStopped = true;	
		StopCoroutine("StartTargetGeneration");
		StopCoroutine("ActivateRandomTarget");
		// A cycle cut short leaves its pulse and lit target behind.
		if (targetPulse != null) targetPulse.cancel();
		if (_currentTargetIndex >= 0) targetsGoal[_currentTargetIndex].SetActive(false);
	}

	/// <summary>
	/// Scaling by Time.deltaTime keeps the turn rate the same whatever the frame rate.
	/// </summary>
	void Rotate() {
			mTransform.Rotate (rightVector, rotationSpeed * Time.deltaTime, Space.World);
	}
	
	public void GenerateNextDummy()
	{
		RemoveLastDummyAndGenerateNew ();
	}
	
	public void GenerateNextTarget()
	{
		RemoveLastTargetAndGenerateNew ();
	}

	/// <summary>
	/// The fields are copied before ResetField because ResetField reads the phase type. Spawning
	/// happens after the reset so the new objects are not despawned. The goal and player placement
	/// below runs after ResetField, so its values are the ones that stand.
	/// </summary>
	public void StartRotation(SpecialGamePlayData _currentSpecialGamePlay, SpecialGamePlay _currentGamePlay)
	{
		currentGamePlay = _currentGamePlay;
		currentSpecialGamePlay = _currentSpecialGamePlay;
		basisDummiesNb = currentSpecialGamePlay.basisDummiesNb;
		dummiesAngleOffsetMin = currentSpecialGamePlay.dummiesAngleOffsetMin;
		dummiesAngleOffsetMax = currentSpecialGamePlay.dummiesAngleOffsetMax;
		basisTargetsNb = currentSpecialGamePlay.basisTargetsNb;
		targetsAngleOffsetMin = currentSpecialGamePlay.targetsAngleOffsetMin;
		targetsAngleOffsetMax = currentSpecialGamePlay.targetsAngleOffsetMax;
		
		ResetField ();
		
		if (currentSpecialGamePlay.hasDummies) {
			for (int i = 0; i < basisDummiesNb; i++) {
				AddNewDummies ();
			}
		}
		if (currentSpecialGamePlay.hasTarget) {
			for (int i = 0; i < basisTargetsNb; i++) {
				AddNewTarget ();		
			}
		}	
		if(currentSpecialGamePlay.type == BonusType.GOAL_KEEPER_PHASE)
		{
			goalMesh_shootPhase.transform.localPosition = goalCagePosForGoalKeeper.localPosition;
			goalMesh_shootPhase.transform.localEulerAngles = goalCagePosForGoalKeeper.localEulerAngles;
			goalMesh_shootPhase.transform.localScale = goalCagePosForGoalKeeper.localScale;
			playerTransform.position = playerPosForGoalKeeper.position;
		}
		else
		{
			goalMesh_shootPhase.transform.localPosition = goalCagePos.localPosition;
			goalMesh_shootPhase.transform.localEulerAngles = goalCagePos.localEulerAngles;
			goalMesh_shootPhase.transform.localScale = goalCagePos.localScale;
			playerTransform.position = playerPos.position;		
		}
		// Every goal target starts hidden. Only ActivateRandomTarget shows them again.
		for(int i=0; i<targetsGoal.Length; i++)
		{
			targetsGoal[i].SetActive(false);
		}
		if(currentSpecialGamePlay.type == BonusType.GOAL_KEEPER_PHASE)
		{
			// This must be set back to true because StopCurrentGamePlay may have cleared it in an
			// earlier phase.
			canActivateTarget = true;
			StartCoroutine("StartTargetGeneration");
		}
	}
	
	/// <summary>
	/// Waits 3 s, then checks the gate every frame. Yielding the inner coroutine holds the loop
	/// until the whole cycle ends, so only one target is lit at a time. The loop stops only through
	/// StopCoroutine.
	/// </summary>
	IEnumerator StartTargetGeneration()
	{
		yield return new WaitForSeconds(3);
		
		while(true)
		{
			if(canActivateTarget)
			{
				yield return StartCoroutine("ActivateRandomTarget");
			}
			yield return 0;
		}
	}
	
	public int CurrentTargetIndex
	{
		get
		{
			return _currentTargetIndex;
		}
	}
	
	/// <summary>
	/// Timing example with randomTime 0.8: the target fades in over 0.4 s and is judged 0.4+0.8=1.2
	/// s after it appears. Then comes a 3 s pause on a miss or 2 s on a save, and the target is
	/// hidden 0.8 s later.
	/// </summary>
	IEnumerator ActivateRandomTarget()
	{
		if(isStopped)
		{
			yield break;
		}
		canActivateTarget = false;
		// The integer Range excludes its maximum, so any index it returns is within targetsGoal.
		int indexTarget = Random.Range(0, targetsGoal.Length);
		_currentTargetIndex = indexTarget;
		GameObject currentTarget = targetsGoal[indexTarget];

		currentTarget.SetActive(true);
		currentTarget.GetComponent<Renderer>().material.color = targetNormalColor;
		// The target pulses to double scale and back every 0.25 s until the cancel call below.
		targetPulse = LeanTween.scale(currentTarget, new Vector3(2.0f, 2.0f, 2.0f), 0.25f).setLoopPingPong();
		
		float randomTime = Random.Range(0.4f, 1.2f);
		
		// This message goes to components on currentGamePlay's GameObject. Later the same message
		// with -1 tells them no target is active.
		currentGamePlay.SendMessage("NewTargetAppear",CurrentTargetIndex);
		
		currentGamePlay.SendMessage("SetCurrentTarget", currentTarget.transform);
		
		LeanTween.alpha(currentTarget, 1f ,randomTime/2f).setFromColor(targetFadedColor);
		yield return new WaitForSeconds(randomTime/2);

		yield return new WaitForSeconds(randomTime);
		targetPulse.cancel();
		currentGamePlay.SendMessage("NewTargetAppear",-1);
		LeanTween.alpha(currentTarget, 0f ,randomTime);
		// The result is read only after the window closes. Any value except SUCCEED counts as a
		// miss. The halo arrays use the same index as targetsGoal.
		if(currentGamePlay.FailedMovement() != FailedMovementType.SUCCEED)
		{
			currentGamePlay.SendMessage("FailedBall", CurrentTargetIndex);
			redHalos[indexTarget].Play();
			yield return new WaitForSeconds(3f);
		}
		else
		{
			greenHalos[indexTarget].Play();
			yield return new WaitForSeconds(2f);
		}
		currentGamePlay.SendMessage("ResetPlayerSuccess");
		yield return new WaitForSeconds(randomTime);
		currentTarget.SetActive(false);
		canActivateTarget = true;
	}
	
	public void StopRotation()
	{
		rotationStarted = false;		
	}
	
	/// <summary>
	/// This must be started by the caller. After 0.4 s the field turns back at -2.5 for 0.433 s,
	/// holds still for 0.4 s, then steps through -0.5, -1, -2 and -3 about every 0.098 s. It ends
	/// at -5, which is about 1.625 s in total, whatever the speed was before.
	/// </summary>
	public IEnumerator StopFieldForStrikerAWhile()
	{
		yield return new WaitForSeconds(0.4f);
		
		rotationSpeed = -2.5f;
		yield return new WaitForSeconds(0.433f);
		rotationSpeed = 0f;
		yield return new WaitForSeconds(0.4f);
	
		rotationSpeed = -0.5f;
		yield return new WaitForSeconds(0.098f);
		rotationSpeed = -1f;
		yield return new WaitForSeconds(0.098f);
		rotationSpeed = -2f;
		yield return new WaitForSeconds(0.098f);
		rotationSpeed = -3f;
		yield return new WaitForSeconds(0.098f);
		rotationSpeed = -5f;

	}
	

	
	#region private methods
	  
	/// <summary>
	/// Stops target generation, zeroes the angle totals, and shows the goal mesh only in the shoot
	/// and goal-keeper phases. It then despawns every queued object and squares the field, and
	/// turns rotation on except in goal-keeper phase.
	/// </summary>
	private void ResetField()
	{
		isStopped = false;
		StopCoroutine("StartTargetGeneration");

		totalAngleDummies = ZERO;
		totalAngleTargets = ZERO;
		
		goalMesh_shootPhase.SetActive (currentSpecialGamePlay.type == BonusType.SHOOT_PHASE || currentSpecialGamePlay.type == BonusType.GOAL_KEEPER_PHASE);

		if( currentSpecialGamePlay.type == BonusType.GOAL_KEEPER_PHASE )
		{
			goalMesh_shootPhase.transform.localPosition = goalCagePosForGoalKeeper.localPosition;
			goalMesh_shootPhase.transform.localEulerAngles = goalCagePosForGoalKeeper.localEulerAngles;
			playerTransform.position = playerPos.position;
		}
		else
		{
			goalMesh_shootPhase.transform.localPosition = goalCagePos.localPosition;
			goalMesh_shootPhase.transform.localEulerAngles = goalCagePos.localEulerAngles;
			playerTransform.position = playerPosForGoalKeeper.position;
		}
		
		foreach(Transform tr in dummies)
		{
			mSpawnPool.Despawn(tr);
		}
		// The lists are cleared after the loops because a foreach cannot change the list it walks.
		dummies.Clear();

		foreach(Transform tr in targets)
		{
			mSpawnPool.Despawn(tr);
		}
		targets.Clear();
		
		// The field is reset to zero so that the new spawn angles are measured from the same start
		// every time.
		mTransform.eulerAngles = Vector3.zero;

		if(currentSpecialGamePlay.type != BonusType.GOAL_KEEPER_PHASE)
		{
			rotationStarted = true;
		}
	}
	
	/// <summary>
	/// Relies on at least one dummy being queued, since it reads First.Value.
	/// </summary>
	private void RemoveLastDummyAndGenerateNew()
	{
		if (currentSpecialGamePlay.hasDummies) {
			mSpawnPool.Despawn(dummies.First.Value);

			dummies.RemoveFirst();
	
			AddNewDummies ();
		}
	}
	
	private void RemoveLastTargetAndGenerateNew()
	{
		if (currentSpecialGamePlay.hasTarget) {
			mSpawnPool.Despawn(targets.First.Value);
			
			targets.RemoveFirst();
			
			AddNewTarget ();
		}
	}
	
	/// <summary>
	/// In the tackle phase a dummy goes to x=±1.75, and in the dribble and shoot phases to ±1.25,
	/// each side about equally likely. A left-side dummy is mirrored by a negative x scale. Other
	/// phase types leave the pooled transform as it is, but they still advance the total and queue
	/// the dummy.
	/// </summary>
	private void AddNewDummies()
	{
		Transform dummy = mSpawnPool.Spawn("[OBS]-Dummy");
		float random = Random.value;
		float randomAngleOffset = Random.Range (dummiesAngleOffsetMin, dummiesAngleOffsetMax);
		if(currentSpecialGamePlay.type == BonusType.TACLE_PHASE){
			if (random > 0.5f) {
				dummy.transform.localPosition = new Vector3 (1.75f, ZERO, ZERO);
				dummy.localScale = new Vector3 (1f, 1f, 1f);
			} else {
				dummy.transform.localPosition = new Vector3 (-1.75f, ZERO, ZERO);
				dummy.localScale = new Vector3 (-1f, 1f, 1f);
			}
			dummy.localEulerAngles = new Vector3(295f + totalAngleDummies + randomAngleOffset ,ZERO ,ZERO);
		}
		else if(currentSpecialGamePlay.type == BonusType.DRIBBLE_PHASE || currentSpecialGamePlay.type == BonusType.SHOOT_PHASE){
			dummy.transform.localPosition = Vector3.zero;
			if (random > 0.5f) {
				dummy.transform.localPosition = new Vector3 (1.25f, ZERO, ZERO);
				dummy.localScale = new Vector3 (1f, 1f, 1f);
			} else {
				dummy.transform.localPosition = new Vector3 (-1.25f, ZERO, ZERO);
				dummy.localScale = new Vector3 (-1f, 1f, 1f);
			}
			dummy.localEulerAngles = new Vector3(295f + totalAngleDummies + randomAngleOffset ,ZERO ,ZERO);
		}
		dummy.SendMessage("Init", currentSpecialGamePlay.type);
		
		totalAngleDummies += randomAngleOffset;
		
		dummies.AddLast(dummy);
	
	}
	
	/// <summary>
	/// Only the shoot phase places targets. Random.value picks the lane: above 0.66 gives x=2.5,
	/// from 0.33 to 0.66 gives x=0, and anything else gives x=-2.5. The z angle of 180 flips the
	/// target over.
	/// </summary>
	private void AddNewTarget()
	{
		Transform target = mSpawnPool.Spawn("[OBS]-Target");
		float random = Random.value;
		float randomAngleOffset = Random.Range (targetsAngleOffsetMin, targetsAngleOffsetMax);
		if(currentSpecialGamePlay.type == BonusType.SHOOT_PHASE){
			target.transform.localPosition = Vector3.zero;
			if (random > 0.66f) {
				target.transform.localPosition = new Vector3 (2.5f, ZERO, ZERO);
			} else if (random > 0.33f && random <= 0.66f) {
				target.transform.localPosition = new Vector3 (ZERO, ZERO, ZERO);
			} else {
				target.transform.localPosition = new Vector3 (-2.5f, ZERO, ZERO);			
			}
			target.localEulerAngles = new Vector3(15f + totalAngleTargets + randomAngleOffset , ZERO, 180f);
		}
	
		// The total advances for every phase type, even when no placement happened.
		totalAngleTargets+= randomAngleOffset;
		
		targets.AddLast(target);
	}
	
	#endregion
}
