/*
 * Shakes the NGUI camera each time this component is enabled. It finds the camera that renders the
 * NGUI layer and adds an Animator to it if there is none. It then assigns the shake controller and
 * fires the trigger "PlayEffect" plus the index, so OnEnable fires "PlayEffect1".
 */
using UnityEngine;

public class WorldBossEffect : MonoBehaviour {


    public RuntimeAnimatorController anim_shakeCam;

    private float spanedTime = 0;
    public float minInterval = 0.5f;
    public float maxInterval = 1.5f;
    public float intervalIndex = 0.3f;
    public GameObject darkLayer;
    private float nextInterval = 1;

    public Transform transOfEffect;
    private int effectIndex = 0;

	void Start () {
	
	}
	
	void Update () {
        
    }

    void ShakeCamera(int index)
    {
        // Without a controller asset nothing happens and no Animator is added.
        if (anim_shakeCam != null)
        {
            Camera cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
            if (cam != null)
            {
                Animator anim = cam.GetComponent<Animator>();
                if (anim == null)
                {
                    anim = cam.gameObject.AddComponent<Animator>();
                }
                anim.runtimeAnimatorController = anim_shakeCam;
                anim.SetTrigger("PlayEffect" + index);
            }
        }
    }

    void OnEnable()
    {
        ShakeCamera(1);
    }
}
