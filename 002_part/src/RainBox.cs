/*
 * Holds one rain piece's mesh and its integer falling speed; Init sets both and Speed reads the
 * speed back.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RainBox : MonoBehaviour {
    private MeshFilter mf;
    private int speed;

    public virtual void Init(Mesh _mf, int _speed) {
        mf = GetComponent<MeshFilter>();
        mf.sharedMesh = _mf;
        speed = _speed;
    }

    public virtual int Speed {
        get { return speed; }
    }
}
