/*
 * Shakes the object this script sits on, normally the camera, by moving it to a new random x/y
 * offset every frame for a set time, then puts it back where it started. The static Instance is
 * set in Awake, so the last one to wake up is the one callers reach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraEffect : MonoBehaviour
{
    public static CameraEffect Instance;
    private bool isShaking;

    private void Awake()
    {
        Instance = this;
    }

    public void ShakeCam(float duration, float magnitude)
    {
        // A call made while a shake is running is dropped, not queued, so the first shake's
        // duration and magnitude stay in effect.
        if (!isShaking)
        {
            StartCoroutine(Shake(duration, magnitude));
        }
    }

    IEnumerator Shake(float duration, float magnitude)
    {
        isShaking = true;

        float elapsed = 0.0f;

        Vector3 originalCamPos = gameObject.transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // The damper keeps full strength up to 75% of the duration, then falls linearly to
            // zero. At 87.5%, 4*0.875-3 = 0.5, so the damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            // z is kept, and every offset is measured from the position captured at the start, so
            // the shake does not drift.
            gameObject.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        gameObject.transform.position = originalCamPos;

        isShaking = false;
    }
}
