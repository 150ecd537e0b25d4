/*
 * Keeps the run's distance as a whole-number total. UpdateDistance adds an increment and passes
 * the new total to OnDistanceUpdate listeners. GetCurrentDistance returns the total as a float,
 * and the static instance is set in Awake.
 */
using UnityEngine;

public class DistanceManager : MonoBehaviour
{
	public delegate void DistanceUpdate(float value);
	
	public event DistanceUpdate OnDistanceUpdate;
	
	private static DistanceManager instance;
	
	private int currentDistance;
	
	public static DistanceManager GetInstance()
	{
		return instance;
	}
	
	public float GetCurrentDistance()
	{
		return currentDistance;
	}
	
	public void UpdateDistance(int distanceToAdd)
	{
		currentDistance += distanceToAdd;
		
		if (OnDistanceUpdate != null)
			OnDistanceUpdate(currentDistance);
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}
}
