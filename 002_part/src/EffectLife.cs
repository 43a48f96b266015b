/*
 * Once timer passes 2 seconds, destroys this object and also the first active object named
 * "_InstanceObject" found in the scene.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EffectLife : MonoBehaviour
{
    public float timer;

    public virtual void FixedUpdate()
    {
        timer += Time.deltaTime;
        if (!(timer <= 2.0f))
        {
            UnityEngine.Object.Destroy(this.gameObject);
            GameObject gameObject = GameObject.Find("_InstanceObject");
            if (gameObject != null)
                UnityEngine.Object.Destroy(gameObject);
        }
    }
}
