/*
 * Hides a pooled ball pickup when it is collected and restores it on respawn. Awake caches the
 * starting local position, the renderer and mObject's collider; PicksUp disables them, and
 * OnSpawned re-enables them after moving the ball back.
 */
using UnityEngine;
public class PickUpBall : MonoBehaviour {

    public GameObject mObject;

    private Collider objectCollider;
    private Renderer mRenderer;
    private Vector3 initialLocalPos;
    private Transform mTransform;


    void Awake()
    {
        mTransform = transform;
        initialLocalPos = mTransform.localPosition;

        mRenderer = GetComponent<Renderer>();
        objectCollider = mObject.GetComponent<Collider>();
    }

    void PicksUp()
    {


        mRenderer.enabled = false;
        objectCollider.enabled = false;
    }

    void OnSpawned()
    {
        mTransform.localPosition = initialLocalPos;
        mRenderer.enabled = true;
        objectCollider.enabled = true;
    }
}
