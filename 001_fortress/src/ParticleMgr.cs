/*
 * Creates particle effects, either from a given prefab or by name from the Prefabs/Partical/
 * folder under Resources. It can also move a new particle from one object's position to another's
 * with a HOTween tween. The manager itself is created on a new GameObject on first use.
 */
using UnityEngine;

public class ParticleMgr:MonoBehaviour {
	private static ParticleMgr mInstance = null;

	public static ParticleMgr GetInstance()
    {
		if (mInstance == null)
        {
			GameObject obj_take = new GameObject();
			mInstance = obj_take.AddComponent<ParticleMgr>();
		}

		return mInstance ;
	}
	
	public void PlayTrail(string particleRes,float dur,GameObject fromObj,GameObject toObject)
    {
		GameObject particle = Instantiate(Resources.Load("Prefabs/Partical/"+particleRes)) as GameObject;

		Quaternion rotation = particle.transform.localRotation;

		Vector3 pos_from = fromObj.transform.position;

		particle.transform.position= pos_from;

		Vector3 pos_to = toObject.transform.position;
		
		// Tweens the position over dur seconds with an ease-in sine curve. The target position is
		// read once at call time, so a moving target is not followed.
		Holoville.HOTween.HOTween.To(particle.transform,dur,
			new Holoville.HOTween.TweenParms()
			.Prop( "position", pos_to )
			.Ease(Holoville.HOTween.EaseType.EaseInSine)	
			);

	}

    public GameObject CreateParticle(GameObject prefab, Vector3 pos)
    {
        GameObject particle = Instantiate(prefab) as GameObject;
        particle.transform.position = pos;

        return particle;
    }

    public GameObject CreateParticle(string prefabName, Vector3 pos)
    {
        GameObject particle = Instantiate(Resources.Load("Prefabs/Partical/" + prefabName)) as GameObject;
        particle.transform.position = pos;

        return particle;
    }
}
