/*
 * Unity component exposing two public textures, which Unity serializes for inspector assignment.
 */
using System;
using UnityEngine; 
[Serializable]
public class SignupTotalBonus : MonoBehaviour
{
    public Texture img_canClaim;
    public Texture img_claimed;
    public SignupTotalBonus() {
    }

}
