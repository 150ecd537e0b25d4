/*
 * Singleton run clock. OnPlayerStartsRun records Time.time. Update then sends elapsed seconds
 * minus paused seconds to OnTimeUpdate listeners each frame while not paused, and PauseRun and
 * ResumeRun add up the pause length. It also provides server-corrected time from
 * UnbiasedTimeWithServer. A value of -1 means not set.
 */
using UnityEngine;
using System;

public class TimeManager : MonoBehaviour
{
	public static TimeManager instance;
	private float runPauseTime = 0;
	private float pauseTime = -1;
	private UnbiasedTimeWithServer unbiasedTime;

	public delegate void TimeUpdate(float value);
	public event TimeUpdate OnTimeUpdate;

	private float startTime = -1;
	private float currentTimeElapsed = -1;

	public static TimeManager GetInstance()
	{
		if (instance == null) {
			instance = FindObjectOfType<TimeManager> ();
			DontDestroyOnLoad (instance.gameObject);
		}
		return instance;
	}

	public DateTime GetUnbiasedTime()
	{
		if(unbiasedTime == null)
		{
			unbiasedTime = UnbiasedTimeWithServer.Instance;
		}
		return unbiasedTime.Now();
	}
	
	public void UpdateTimeOffset()
	{
		unbiasedTime.UpdateTimeOffset();
	}
	
	public float GetStartTime(){
		return startTime;
	}
	
	public float GetCurrentTime(){
		// Computes the elapsed time only if Update has not done so yet. Otherwise it returns
		// Update's last value.
		if (currentTimeElapsed == -1) {
			currentTimeElapsed = Time.time - startTime;
		} 
		return currentTimeElapsed - runPauseTime;
	}

	public void ResetTime(){
		startTime = -1;
		runPauseTime = 0;
		currentTimeElapsed = -1;
		pauseTime = -1;
		// Also drops every listener, so subscribers must register again after a reset.
		ResetOnTimeUpdate();
	}

	public void OnPlayerStartsRun(){
		startTime =  Time.time;
	}

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else if(this != instance)
		{
			// Only this component is removed, not its GameObject.
			Destroy(this);
		}
	}

	void Start ()
	{
		unbiasedTime = UnbiasedTimeWithServer.Instance;
	}

	public void PauseRun(){
		pauseTime = GetCurrentTime ();
	}

	public void ResumeRun(){
		// Example: paused at 10 s and resumed at 14 s adds 4 to runPauseTime, so the reported time
		// goes on from 10. A pause taken at 0 or earlier wipes all pause time.
		if(pauseTime > 0){
			runPauseTime += GetCurrentTime () - pauseTime;
		}else{
			runPauseTime = 0;
		}
		pauseTime = -1;
	}

	void Update()
	{
	    if(startTime >= 0)
		{
			currentTimeElapsed = Time.time - startTime;
			if(OnTimeUpdate != null && pauseTime == -1)
			{
				OnTimeUpdate(currentTimeElapsed - runPauseTime);
			}
		}
	}

	public void ResetOnTimeUpdate()
	{
		OnTimeUpdate = null;
	}
}
