/*
 * Checks the frame rate once after a start delay and, if it is too low, switches off a set of
 * scene objects. The Start coroutine takes one frame's delta time per sampling interval and
 * averages MaxSampleCount of them. It then deactivates its own game object whatever the result.
 */
using UnityEngine;
using System.Collections;

public class FPSMonitor : MonoBehaviour {
    [SerializeField]
    private GameObject[] objectsToSwitchOff;



    public float MinimalFPS = 15.0f;

    public float IntervalToSample = 0.5f;

    public int MaxSampleCount = 5;

    public float TimeToStartMonitor = 5.0f;



    int sampleCount = 0;


    float totalDeltaTime;

    IEnumerator Start() {
        yield return new WaitForSeconds(TimeToStartMonitor);

        do {
            totalDeltaTime += Time.deltaTime;

            yield return new WaitForSeconds(IntervalToSample);

            sampleCount++;

            Debug.Log("TotalDeltaTime:" + totalDeltaTime);
            Debug.Log("sampleCount:" + sampleCount);

        } while(sampleCount < MaxSampleCount);

        Debug.Log("average time:" + totalDeltaTime / MaxSampleCount);


        float maxDeltaTime = 1.0f / MinimalFPS;


        // With MinimalFPS 15 the limit is about 0.0667 s; five samples summing 0.4 s average 0.08
        // s, so the objects are switched off.
        if(totalDeltaTime / MaxSampleCount >= maxDeltaTime) {
            DeactiveObjects();
        }

        gameObject.SetActive(false);
    }


    void DeactiveObjects() {
        foreach(GameObject go in objectsToSwitchOff) {
            go.SetActive(false);
        }
    }
}
