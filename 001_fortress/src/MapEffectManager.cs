/*
 * Drifts cloud prefabs inside a rectangle placed from a map tile position, and spawns bird prefabs
 * at recorded positions that then rise. StartEffect sets the rectangle's size and loads the
 * prefabs, so SetCloudRect and cloud spawning depend on it having run first. A per-frame caller
 * drives UpdateCloud(), which moves each cloud and adds a batch of three whenever none lies inside
 * the rectangle. Birds follow a separate path: AddBirdPos records positions, GenerateBirds
 * replaces the flock from them, and UpdateBirds lifts it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEffectManager : MonoBehaviour {

    private const int tileWorldWidth = 5;
    private const int tileWorldHeight = 5;

    private const int MAX_CLOUD_NUM = 9;
    private const int MAX_BIRD_NUM = 3;

    private const int MAX_BIRDPOS_NUM = 10;

    private const float MOVE_SPEED1 = 0.1f;
    private const float MOVE_SPEED2 = 0.12f;
    private const float MOVE_SPEED3 = 0.15f;

    private GameObject model_yun_1;
    private GameObject model_yun_2;
    private GameObject model_yun_3;
    private GameObject model_bird;

    private Rect m_CloudRect;
    private int m_CloudRectWidth;
    private int m_CloudRectHeight;
    private float m_CloudMoveDist;

    private float m_elapsTime;
    private float m_curAlpha;

    public List<GameObject> m_CloudList;
    public List<Vector3> m_birdPos;
    public List<GameObject> m_birdList;

    void Awake ()
    {

    }

	void Start () 
    {
        
	}

    public void StartEffect()
    {
        // SetCloudRect copies these sizes into m_CloudRect, so it only gets a non-zero rectangle
        // when called after this.
        m_CloudRectWidth = 20;
        m_CloudRectHeight = 40;
        m_CloudMoveDist = 200.0f;

        m_elapsTime = 0.0f;

        m_curAlpha = 1.0f;

        InitModel();
    }

    public void EndEffect()
    {
        // Only clouds are destroyed here; birds in m_birdList stay in the scene.
        for (int i = 0; i < m_CloudList.Count; i++)
        {
            GameObject tempObj = m_CloudList[i];
            Destroy(tempObj);

            tempObj = null;
        }

        m_CloudList.Clear();
    }

    private void InitModel()
    {
        model_yun_1 = (GameObject)Resources.Load("Prefabs/Modle/yun1");
        model_yun_2 = (GameObject)Resources.Load("Prefabs/Modle/yun2");
        model_yun_3 = (GameObject)Resources.Load("Prefabs/Modle/yun3");

        model_bird = (GameObject)Resources.Load("Prefabs/Modle/S-niao");
    }

    private void GenerateCloud()
    {
        float distToLeft = 0.5f;

        GameObject cloudObj_1 = (GameObject)Instantiate(model_yun_1);
        GameObject cloudObj_2 = (GameObject)Instantiate(model_yun_2);
        GameObject cloudObj_3 = (GameObject)Instantiate(model_yun_3);


        // x spans the rectangle's full width, but z covers only its far half: with y = 20 and
        // height 40, z falls in 40..60. It is stored negated because the rectangle is tested
        // against (x, -z).
        float x = Random.Range(m_CloudRect.x, (m_CloudRect.x + m_CloudRectWidth));
        float z = Random.Range((m_CloudRect.y + m_CloudRectHeight/2),(m_CloudRect.y + m_CloudRectHeight));
        Vector3 pos = cloudObj_1.transform.position;
        pos.x = x;
        pos.z = -z;
        cloudObj_1.transform.position = pos;

        x = Random.Range(m_CloudRect.x, (m_CloudRect.x + m_CloudRectWidth));
        z = Random.Range((m_CloudRect.y + m_CloudRectHeight/2),(m_CloudRect.y + m_CloudRectHeight));

        pos = cloudObj_2.transform.position;
        pos.x = x;
        pos.z = -z;
        cloudObj_2.transform.position = pos;


        x = Random.Range(m_CloudRect.x, (m_CloudRect.x + m_CloudRectWidth));
        z = Random.Range((m_CloudRect.y + m_CloudRectHeight/2),(m_CloudRect.y + m_CloudRectHeight));
        pos = cloudObj_3.transform.position;
        pos.x = x;
        pos.z = -z;
        cloudObj_3.transform.position = pos;

        // Clouds are added and removed three at a time, so the count steps through 0, 3, 6 and 9.
        // At nine, the oldest batch at the front is destroyed, which keeps the list in age order.
        if (m_CloudList.Count == MAX_CLOUD_NUM)
        {
            GameObject tempObj = m_CloudList[0];
            Destroy(tempObj);
            m_CloudList.RemoveAt(0);

            tempObj = m_CloudList[0];
            Destroy(tempObj);
            m_CloudList.RemoveAt(0);

            tempObj = m_CloudList[0];
            Destroy(tempObj);
            m_CloudList.RemoveAt(0);
        }

        m_CloudList.Add(cloudObj_1);
        m_CloudList.Add(cloudObj_2);
        m_CloudList.Add(cloudObj_3);


    }


    private void UpdateCloud(GameObject cloudObj)
    {
        float deltaTime = Time.deltaTime;

        Vector3 pos = cloudObj.transform.position;
        
        // The speed is picked by the exact height the prefab gives the cloud. A cloud at any other
        // height keeps its x.
        if (pos.y == 10.0f)
        {
            pos.x = pos.x + deltaTime * MOVE_SPEED1;
        }
        else if (pos.y == 15.0f)
        {
            pos.x = pos.x + deltaTime * MOVE_SPEED2;
        }
        else if (pos.y == 20.0f)
        {
            pos.x = pos.x + deltaTime * MOVE_SPEED3;
        }
        cloudObj.transform.position = pos;
    }

    public void SetCloudRect(int startX, int startY)
    {
        // The tile index is offset by two tiles and scaled by five world units, so startX = 3
        // gives x = 25.
        m_CloudRect.x = (startX + 2) * 5;
        m_CloudRect.y = (startY + 2) * 5;
        m_CloudRect.width = m_CloudRectWidth;
        m_CloudRect.height = m_CloudRectHeight;
    }

    public void AddBirdPos(Vector3 woodPos)
    {
        // Only the ten most recent positions are kept, and the oldest is dropped first.
        if (m_birdPos.Count >= MAX_BIRDPOS_NUM)
        {
            m_birdPos.RemoveAt(0);
        }
        m_birdPos.Add(woodPos);
    }

    public void GenerateBirds()
    {
        int len = m_birdList.Count;
        for (int i = 0; i < len; i++)
        {
            GameObject bird = m_birdList[i];
            Destroy(bird);
        }

        m_birdList.Clear();

        int m_curBirdNum = 0;

        Vector3 pos = new Vector3(0, 0, 0);
        for (int i = 0; i < m_birdPos.Count; i++)
        {
            // The int overload excludes 2, so each position gets an even chance. The loop stops at
            // three birds, so later positions may go unused.
            int rand = Random.Range(0, 2);

            if (rand == 1)
            {
                pos = m_birdPos[i];

                GameObject birdObj = (GameObject)Instantiate(model_bird);
                // Each bird keeps the prefab's own height and takes only x and z from the recorded
                // position.
                pos.y = birdObj.transform.position.y;
                birdObj.transform.position = pos;

                m_birdList.Add(birdObj);

                m_curBirdNum++;
                if (m_curBirdNum >= MAX_BIRD_NUM)
                {
                    break;
                }
            }
        } 
    }

    public void UpdateBirds()
    {
        for (int i = 0; i < m_birdList.Count; i++)
        {
            GameObject birdObj = m_birdList[i];
            Vector3 pos = birdObj.transform.position;
            // Birds rise one unit per second with no limit.
            pos.y = pos.y + Time.deltaTime;
            birdObj.transform.position = pos;
        }
    }

    public void UpdateCloud()
    {
        bool genCloud = false;

        m_elapsTime = m_elapsTime + Time.deltaTime;

        for (int i = 0; i < m_CloudList.Count; i++)
        {
            GameObject cloudObj = m_CloudList[i];

            Vector3 pos = cloudObj.transform.position;
            Vector2 pos2D = new Vector2(pos.x, -pos.z);

            // A single cloud inside the rectangle blocks spawning. A new batch appears only when
            // the rectangle is empty, or the list is.
            if (m_CloudRect.Contains(pos2D))
            {
                genCloud = true;
            }

            UpdateCloud(cloudObj);
        }

        if (genCloud == false)
        {
            // The timer keeps running while spawning is blocked. A batch therefore appears on the
            // first frame the rectangle empties, if 0.8 s have passed since the last one.
            if (m_elapsTime >= 0.8f)
            {
                GenerateCloud();

                m_elapsTime = 0.0f;
            }
        }

    }
}
