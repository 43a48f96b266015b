using System;
using UnityEngine;

/// <summary>
/// A stroke of lightning. Each time its object is switched on, the Thunder sound starts and the
/// object's Light flickers on and off at random short intervals for flashTime seconds; then the
/// light goes out and the object switches itself off until the next stroke.
/// </summary>
[Serializable]
public class flickeringLight : MonoBehaviour
{
	public AudioSource Thunder;

	public float flashTime = 1f;

	public float minFlicker = 0.03f;

	public float maxFlicker = 0.12f;

	private Light lightComp;

	private float timer;

	private float flickerTimer;

	public virtual void OnEnable()
	{
		timer = 0f;
		flickerTimer = 0f;
		lightComp = GetComponent<Light>();
		if (Thunder != null)
			Thunder.Play();
	}

	public virtual void Update()
	{
		timer += Time.deltaTime;
		if (timer >= flashTime)
		{
			if (lightComp != null)
				lightComp.enabled = false;
			gameObject.SetActive(false);
			return;
		}

		flickerTimer -= Time.deltaTime;
		if (flickerTimer <= 0f)
		{
			if (lightComp != null)
				lightComp.enabled = !lightComp.enabled;
			flickerTimer = UnityEngine.Random.Range(minFlicker, maxFlicker);
		}
	}
}
