/*
 * Starts an animator and each listed dependency at one shared random normalized time, which keeps
 * them in step with each other.
 */
using System;
using UnityEngine;

public class AnimOffset : MonoBehaviour
{
	public Animator anim;

	public bool fatRange;

	public Animator[] dependencies;

	private void Start()
	{
		Reload();
	}

	public void Reload()
	{
		float normalizedTime = UnityEngine.Random.Range(0f, (!fatRange) ? 1 : 4);
		anim.ForceStateNormalizedTime(normalizedTime);
		for (int i = 0; i < dependencies.Length; i++)
		{
			dependencies[i].ForceStateNormalizedTime(normalizedTime);
		}
	}
}
