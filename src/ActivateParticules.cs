using UnityEngine;

public class ActivateParticules : MonoBehaviour {

    //Afin de contourner le probleme des particules arrêtés car désactivé avant d'avoir fini leur emission , on utilise ce script sur l'élement en question

    public ParticleSystem particles;

    /// <summary>
    /// Runs on every enable, including pooled reuse. particles must be assigned.
    /// </summary>
    void OnEnable()
    {
        particles.Play();
    }

}
