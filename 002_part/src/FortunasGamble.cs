/*
 * A serializable MonoBehaviour whose Main method is empty.
 */
using UnityEngine;

[System.Serializable]
public class FortunasGamble : MonoBehaviour
{

    public void Main()
    {
    }
}
