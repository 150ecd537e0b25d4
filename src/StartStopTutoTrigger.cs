using UnityEngine;
public class StartStopTutoTrigger : MonoBehaviour
{
    private AvatarController avatarController;   // mobile Optim = We use to not find everytime the singleton
    public StartStopTutoTriggerType type;
    // Use this for initialization
    void Start()
    {
        avatarController = AvatarController.GetInstance();
    }

    /// <summary>
    /// Any collider entering fires this, not only the player. START sets MoveStop; STOP clears it
    /// and resets the fault count.
    /// </summary>
    void OnTriggerEnter()
    {
        if (type == StartStopTutoTriggerType.START)
        {
            avatarController.MoveStop = true;
        }
        else if (type == StartStopTutoTriggerType.STOP)
        {
            avatarController.MoveStop = false;
            avatarController.ResetNbFault();
        }
    }
}
