/*
 * Readies a dummy for a special gameplay phase: Init reloads the animation offset, clears Stop and
 * fires Action on the root and first dependent animators, and shows four meshes with their props.
 * A shoot phase also fires ActionStricker, and a tackle phase hides slots 0 and 2 plus one of 1 or
 * 3.
 */
using UnityEngine;

public class Dummy : MonoBehaviour {

    public Animator rootAnimator;
    public AnimOffset animOffset;

    public GameObject[] meshes;
    public GameObject[] animatedProps;
    public GameObject[] controllers;

    BonusType currentSpecialGamePlay;

    public void Init(BonusType _currentSpecialGamePlay)
    {
        animOffset.Reload();

        rootAnimator.SetBool("Stop", false);
        rootAnimator.SetTrigger("Action");

        animOffset.dependencies[0].SetBool("Stop", false);
        animOffset.dependencies[0].SetTrigger("Action");

        currentSpecialGamePlay = _currentSpecialGamePlay;

        // Needs at least four entries in both meshes and animatedProps, paired by index.
        for (int j = 0; j < 4; j++)
        {
            meshes[j].SetActive(true);
            animatedProps[j].SetActive(true);
        }

        if (currentSpecialGamePlay == BonusType.SHOOT_PHASE)
        {
            animOffset.dependencies[0].SetBool("Stop", false);
            animOffset.dependencies[0].SetTrigger("ActionStricker");
            rootAnimator.SetTrigger("ActionStricker");
        }
        

        if (currentSpecialGamePlay == BonusType.TACLE_PHASE)
        {
            // At the moment we do only nose pass

            meshes[0].SetActive(false);
            animatedProps[0].SetActive(false);
            meshes[2].SetActive(false);
            animatedProps[2].SetActive(false);

            // Equal odds: a value of 0.5 or above hides slot 3, otherwise slot 1 is hidden.
            if (Random.value >= 0.5f)
            {
                meshes[3].SetActive(false);
                animatedProps[3].SetActive(false);
            }
            else
            {
                meshes[1].SetActive(false);
                animatedProps[1].SetActive(false);
            }
        }

}

 
}
