/*
 * Moves the object around an ellipse centred on its start position and tilted by SLOPE_DEGREE. At
 * the same time it rocks the z rotation between swingStartDegree and swingEndDegree, driven by a
 * coroutine that Start launches.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class WaveMotionAnimator : MonoBehaviour
{
    Transform trans;
    float centerX;
    float centerY;
    public float waveSpeed;
    public float waveMajor;
    public float waveMinor;
    public float swingStartDegree;
    public float swingEndDegree;
    readonly float
            SLOPE_DEGREE;

    public WaveMotionAnimator()
    {
        waveSpeed = 1f;
        waveMajor = 0.017f;
        waveMinor = 0.017f;
        swingStartDegree = -1.5f;
        swingEndDegree = 1.5f;
        this.SLOPE_DEGREE = 26.565f;
    }

    public virtual void Start()
    {
        trans = this.transform;
        // The centre is captured once, so any later move of the object elsewhere is overwritten by
        // the orbit around this point.
        centerX = trans.position.x;
        centerY = trans.position.y;
        StartCoroutine(WaveMotion());
    }

    IEnumerator WaveMotion()
    {
        float time = 0;

        for (; ; )
        {
            time += Time.deltaTime * waveSpeed;
            // Wrapping at 2π keeps time small. With waveSpeed 1, one loop takes about 6.28
            // seconds.
            time %= 2 * Mathf.PI;
            float x = waveMajor * Mathf.Cos(time);
            float y = waveMinor * Mathf.Sin(time);
            Vector2 newPoint = this.Rotate(x, y, -SLOPE_DEGREE * Mathf.Deg2Rad);
            trans.SetXY(newPoint.x + centerX, newPoint.y + centerY);
            object swingAngle = null;

            // The first half of the loop swings from start to end and the second half swings back.
            // At time π/2 the angle is the midpoint, which is 0 with the defaults.
            if (!(time >= Mathf.PI))
                swingAngle = Mathf.Lerp(swingStartDegree, swingEndDegree, time / Mathf.PI);
            else
                swingAngle = Mathf.Lerp(swingEndDegree, swingStartDegree, (time - Mathf.PI) / Mathf.PI);

            trans.eulerAngles = new Vector3(0, 0, RuntimeServices.UnboxSingle(swingAngle));
            yield return null;
        }
    }

    Vector2 Rotate(float x, float y, float angle)
    {
        float sin = Mathf.Sin(angle);
        float cos = Mathf.Cos(angle);
        float xPrime = x * cos - y * sin;
        float yPrime = x * sin + y * cos;
        return new Vector2(xPrime, yPrime);
    }
}
