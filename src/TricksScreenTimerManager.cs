/*
 * Registers with TricksManager on spawn and, while activated, copies the QTE timer text onto its
 * TextMesh each frame; Deactivate blanks it with a space.
 */
using UnityEngine;

public class TricksScreenTimerManager : MonoBehaviour
{
    private TricksManager tricksManager;
    public TextMesh textMesh;
    private bool isActivated =false;

    void OnSpawned()
    {
        tricksManager = TricksManager.GetInstance();
        tricksManager.SetScreenTimer(this.transform.gameObject);
    }

    public void Activate()
    {
        isActivated = true;
    }

    public void Deactivate()
    {
        isActivated = false;
        textMesh.text = " ";
    }

    void Update()
    {
        if (isActivated)
        {
            textMesh.text = tricksManager.qteGUI.QTETimerText.text;
        }
    }

}
