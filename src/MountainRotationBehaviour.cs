/*
 * Each frame, freezes the Animator while the shared pause flag is set and runs it again once the
 * flag is cleared.
 */
using UnityEngine;

public class MountainRotationBehaviour : MonoBehaviour {

    #region PRIVATE_VARIABLES

    private Animator animator;
    #endregion

    #region UNITY_CALLBACKS

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (GlobalInfo.MainGameInfo.pauseFlag)
        {
            animator.enabled = false;
        }
        else
        {
            animator.enabled = true;
        }
    }

    #endregion
}
