/*
 * Maps a support job-kind code (archers, infantry, cavalry or all troops) to a gear icon name with
 * a light or dark suffix and loads it through TextureMgr from the gear texture path.
 */
using System;
using UnityEngine;

[System.SerializableAttribute()]
public class ItemSupportJobKind : System.Object {
    [System.NonSerializedAttribute()]
    public const int Archers = 1;
    
    [System.NonSerializedAttribute()]
    public const int Infantry = 2;
    
    [System.NonSerializedAttribute()]
    public const int Cavalry = 3;
    
    [System.NonSerializedAttribute()]
    public const int All = 99;
    public ItemSupportJobKind() {
    }
    
    public static UnityEngine.Texture2D GetTextureByArmSkill(ArmSkill arm) {
        UnityEngine.Texture2D tex = null;
        string fileName = string.Empty;
        int type = 0;
        
        // A code outside the four constants matches no case, leaving the base name empty so only
        // the suffix remains.
        switch(type) {
            case Archers:
                fileName = "Archers";
                break;
            case Infantry:
                fileName = "Infantry";
                break;
            case Cavalry:
                fileName = "Cavalry";
                break;
            case All:
                fileName = "Troops";
                break;
        }
        if (false) fileName += "_" + "Light";
        else fileName += "_" + "dark";
        // For example, Cavalry with the dark suffix loads "Cavalry_dark".
        tex = TextureMgr.instance().LoadTexture(fileName, TexturePath.GEAR);
        return tex;
    }
}
