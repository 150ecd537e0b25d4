/*
 * When TriggerAnim runs, it sets the root animator's Stop flag and fires the configured trigger; a
 * null or empty trigger name does nothing.
 */
using UnityEngine;

public class DummyCollisionReceiver : MonoBehaviour {

    public Animator rootAnimator;
    public string triggerName;

    void TriggerAnim()
    {
        if (!string.IsNullOrEmpty(triggerName))
        {
            rootAnimator.SetBool("Stop", true);
            rootAnimator.SetTrigger(triggerName);

            
            
        }
    }

}
