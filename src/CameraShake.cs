using UnityEngine;

public class CameraShake : MonoBehaviour
{
    #region VARIABLES_EDITOR

    public float shakeDuration = 0.3f;
    public float shakeAmount = 0.1f;

    #endregion

    #region PRIVATE_VARIABLES
    private float shakeTimeLeft;
    private Vector3 restPosition;
    #endregion

    #region UNITY_CALLBACKS

    /// <summary>
    /// While a shake lasts the camera sits at a small random offset from where it rested, and
    /// goes back there when the shake ends.
    /// </summary>
    void Update()
    {
        if (shakeTimeLeft <= 0f)
        {
            return;
        }

        shakeTimeLeft -= Time.deltaTime;
        if (shakeTimeLeft > 0f)
        {
            transform.position = restPosition + new Vector3(Random.Range(-shakeAmount, shakeAmount),
                Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount));
        }
        else
        {
            transform.position = restPosition;
        }
    }

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// A shake during a shake lasts longer and keeps the first rest position.
    /// </summary>
    public void Shake()
    {
        if (shakeTimeLeft <= 0f)
        {
            restPosition = transform.position;
        }
        shakeTimeLeft = shakeDuration;
    }

    #endregion
}
