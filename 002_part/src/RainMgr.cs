/*
 * Builds a grid of RainBox copies under the rain object, moves them along z in every Update and
 * wraps them around, and turns on a lighting effect on a random timer. Init must run first: it
 * creates the list and leaves the manager disabled. SetDisable(false) then builds the grid if the
 * list is empty. Update does nothing while disabled.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RainMgr {
    public Vector3 startPos= new Vector3(0,0,0);

    public int boxHorizontalXNum;//横向长度
    public int boxHorizontalYNum;//纵向长度
    public int boxVerticalNum = 0;//垂直厚度
    public int areaHeight; //每块高度

    /// <summary>
    /// Lower z bound; a box whose z falls below it is pushed back up by areaHeight.
    /// </summary>
    public int cachedMinY = 0;

    public int fallingSpeed;

    public Mesh[] rainMeshes;

    private UnityScript.Lang.Array rainsBox;
    private bool isRain;

    public RainBox rainBox;
    public GameObject rain;
    public flickeringLight lighting;
    public int internalLighting = 30;

    /// <summary>
    /// Mesh cursor kept across rebuilds, so mesh cycling continues where the previous grid stopped.
    /// </summary>
    private int index = 0;
    private bool disable;
    private float LightingTime;

    public virtual void Init() {
        lighting.gameObject.SetActiveRecursively(false);

        enableCloudySky(false);
        rainsBox = new UnityScript.Lang.Array();
        disable = true;
        LightingTime = UnityEngine.Random.Range(internalLighting, 60f);
    }

    public virtual void createRainBoxArr() {
        RainBox RB = null;
        rainsBox = new UnityScript.Lang.Array();
        // Creates X times Y times vertical boxes, so with boxVerticalNum left at 0 none are made.
        // Rows with larger j fall slower and are smaller: fallingSpeed 20 gives 20 at j 0 and 10
        // at j 1 (integer division), and with Y at 3 the scale goes 3, 2, 1.
        for (int i = 0; i < boxHorizontalXNum; i++) {
            for (int j = 0; j < boxHorizontalYNum; j++) {
                for (int l = 0; l < boxVerticalNum; l++) {
                    RB = UnityEngine.Object.Instantiate(rainBox) as RainBox;
                    RB.Init(rainMeshes[index++ % rainMeshes.Length], fallingSpeed / (j + 1));

                    RB.transform.localScale = new Vector3(boxHorizontalYNum - j, boxHorizontalYNum - j, 1);
                    RB.transform.position = new Vector3(i * 10 - 10, j * 10 + 30, l * 15);
                    RB.transform.Rotate(Vector3.right, 90);
                    RB.transform.parent = rain.transform;
                    rainsBox.Push(RB);
                }
            }
        }
    }

    public virtual void SetDisable(bool _disabled) {
        if(_disabled == true) {
            rainsBox.Clear();
            // Destroys every RainBox in the scene, not only the ones in the list.
            RainBox[] RBE = UnityEngine.Object.FindObjectsOfType(typeof(RainBox)) as RainBox[];
            foreach(RainBox r in RBE) UnityEngine.Object.Destroy(r.gameObject);
            enableCloudySky(false);
        }
        else {
            // Re-enabling rebuilds only when the list is empty, so repeated calls don't duplicate
            // boxes.
            if(rainsBox.length == 0) {
                createRainBoxArr();
                enableCloudySky(true);
            }
            LightingTime = UnityEngine.Random.Range(internalLighting, 60f);
        }

        disable = _disabled;
    }

    public virtual void enableCloudySky(bool _enable) {
    }

    public virtual void setPosition(int type) {
        if (type == fortress.GameMainCS.CITY_SCENCE_LEVEL) {
            rain.transform.position = new Vector3(-5,0,5);
            if (!disable)
                enableCloudySky(true);
        }
        else if (type == fortress.GameMainCS.FIELD_SCENCE_LEVEL) {
            rain.transform.position = new Vector3(-10, 0, 5);
            if (!disable)
                enableCloudySky(true);
        }
        else if (type == fortress.GameMainCS.WORLD_SCENCE_LEVEL) {
            enableCloudySky(false);
        }
    }

    public virtual void Update() {
        if(disable == true) return;

        RainBox child = null;
        for (int i = 0; i < rainsBox.length; i++) {
            child = rainsBox[i] as RainBox;
            Vector3 pos = child.transform.position;
            pos.z = pos.z - Time.deltaTime * child.Speed;
            child.transform.position = pos;
			// Only one areaHeight is added per frame, so a box more than areaHeight below the
			// bound takes several frames to come back.
			if (child.transform.position.z < cachedMinY) {
				pos = child.transform.position;
				pos.z = pos.z + areaHeight;
				child.transform.position = pos;
			}
        }

        LightingTime -= UnityEngine.Time.deltaTime;

        if (LightingTime <0 ) {
            lighting.gameObject.SetActiveRecursively(true);

            if (lighting.Thunder != null) {
                // Thunder is muted when GAME_SFX is 0; a missing key counts as 1, so the sound
                // plays.
                lighting.Thunder.mute = PlayerPrefs.GetInt("GAME_SFX", 1) == 0;
				if (!lighting.Thunder.mute)
					lighting.Thunder.volume = UnityEngine.Random.Range(0.3f, 0.7f);
            }

            // The upper bound is the float 60f, so the next delay is a float between
            // internalLighting and 60, counted down in deltaTime seconds.
            LightingTime = UnityEngine.Random.Range(internalLighting, 60f);
        }
    }
}
