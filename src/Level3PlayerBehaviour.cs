/*
 * Drives the player's weapon and damage feedback from the shared state in GlobalInfo.MainGameInfo.
 * Each frame, while shotPeriod is set, Update ejects a cartridge; the shot pressed and released
 * handlers run or freeze the Animator. OnDamage lowers the shared health, turns on the death
 * effects once when it reaches zero, and starts HitAction, which flashes a random blood splat and
 * a noise overlay. The hitAction flag keeps only one HitAction running at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Level3PlayerBehaviour : MonoBehaviour
{
    #region VARIABLES_EDITOR

    public GameObject explosion;
    public GameObject flame;

    public GameObject muzzleFlash;
    public GameObject mgCatridge;

    public Transform catridge_Pos;
    public Transform instPos;

    public GameObject mainBlood;
    public GameObject[] hdBloodSplat;
    public GameObject noiseSplat;

    #endregion

    #region PRIVATE_VARIABLES
    private float t_Delay;
    private float catridgeTimeCounter;

    private Animator animator;

    private bool hitAction;
    private int randIndex;
    #endregion

    #region UNITY_CALLBACKS

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (GlobalInfo.MainGameInfo.shotPeriod)
        {
            catridgeTimeCounter += Time.deltaTime;
            // The counter keeps its value while shotPeriod is off, so ejection resumes where it
            // left off; at 60 fps a cartridge appears about every 13 frames.
            if (catridgeTimeCounter > 0.2f)
            {
                Instantiate(mgCatridge, catridge_Pos.position, catridge_Pos.rotation);
                catridgeTimeCounter = 0f;
            }
        }
    }

    #endregion

    #region PUBLIC_METHODS

    public void OnCharacterShotPressed()
    {
        animator.enabled = true;
    }

    public void OnCharacterShotReleased()
    {
        animator.enabled = false;
    }

    public void OnDamage(float val)
    {
        if (GlobalInfo.MainGameInfo.pauseFlag)
        {
            return;
        }

        // Once health is down to zero, the player is dead and further hits are ignored.
        if (GlobalInfo.MainGameInfo.health <= 0f)
        {
            return;
        }

        GlobalInfo.MainGameInfo.health -= val;

        // The guard above means this branch runs only on the hit that first crosses zero, so the
        // Rigidbody is added once.
        if (GlobalInfo.MainGameInfo.health <= 0f)
        {
            explosion.SetActive(true);
            flame.SetActive(true);
            gameObject.AddComponent<Rigidbody>();
        }
        if (!hitAction)
        {
            StartCoroutine(HitAction());
            // The coroutine runs up to its first yield before this line, so the flag is set well
            // before HitAction clears it.
            hitAction = true;
        }

        // Nothing here turns mainBlood off again.
        if (GlobalInfo.MainGameInfo.health < 50f)
        {
            mainBlood.SetActive(true);
        }
    }

    #endregion


    IEnumerator HitAction()
    {
        if (GlobalInfo.MainGameInfo.currentMission != 11)
        {
            Camera.main.GetComponent<CameraShake>().Shake();
        }

        // The integer overload excludes the maximum, giving 0 to 2, so hdBloodSplat needs at least
        // three entries.
        randIndex = Random.Range(0, 3);

        hdBloodSplat[randIndex].SetActive(true);
        noiseSplat.SetActive(true);

        if (hdBloodSplat[randIndex].GetComponent<TweenAlpha>() != null)
        {
            Destroy(hdBloodSplat[randIndex].GetComponent<TweenAlpha>());
        }
        if (noiseSplat.GetComponent<TweenAlpha>() != null)
        {
            Destroy(noiseSplat.GetComponent<TweenAlpha>());
        }

        // Destroy takes effect after the current frame, so waiting stops the GetComponent calls
        // below from finding the old TweenAlpha.
        yield return new WaitForEndOfFrame();

        hdBloodSplat[randIndex].AddComponent<TweenAlpha>();

        hdBloodSplat[randIndex].GetComponent<TweenAlpha>().from = 0.5f;
        hdBloodSplat[randIndex].GetComponent<TweenAlpha>().to = 0f;
        hdBloodSplat[randIndex].GetComponent<TweenAlpha>().duration = 1f;

        noiseSplat.AddComponent<TweenAlpha>();

        noiseSplat.GetComponent<TweenAlpha>().from = 0.2f;
        noiseSplat.GetComponent<TweenAlpha>().to = 0f;
        noiseSplat.GetComponent<TweenAlpha>().duration = 1f;

        // The fades end after 1 s, but hits during the full 3 s don't restart the effect, because
        // hitAction is still set.
        yield return new WaitForSeconds(3f);

        hdBloodSplat[randIndex].SetActive(false);
        noiseSplat.SetActive(false);

        hitAction = false;
    }
}
