/*
 * Looks up a particle system by effect type in two parallel arrays, then enables and plays it.
 */
using UnityEngine;

public class CameraGlobalFXManager : MonoBehaviour {

	public UnityEngine.ParticleSystem[] particules;
	public GlobalParticulesFXType[] fxTypes;

	// Use this for initialization
	void Start () {
	
	}

	private void ActivateGlobalFX(GlobalParticulesFXType type)
	{
		UnityEngine.ParticleSystem system = GetParticulesSystem(type);
		if (system != null){
			system.gameObject.SetActive(true);
			system.Play();
		}
	}

	private UnityEngine.ParticleSystem GetParticulesSystem(GlobalParticulesFXType type)
	{
		// The first fxTypes entry equal to type picks the particules entry at the same index; no
		// match, or an index beyond particules, returns null so nothing plays.
		for (int i = 0; i < fxTypes.Length; i++)
		{
			if (type == fxTypes[i] && i < particules.Length)
			{
				return particules[i];
			}
		}
		
		return null;
	}
}
