/*
 * Builds an aperture icon name from a light or dark suffix and a star level and loads it from the
 * gear texture path.
 */
using System;

[System.SerializableAttribute()]
public class ItemSwallowStarLevel : System.Object {
    public ItemSwallowStarLevel() {
    }
    
    public static UnityEngine.Texture2D GetTextureByArmSkill(ArmSkill arm) {
        UnityEngine.Texture2D tex = null;
        string fileName = string.Empty;
        int starlv = 0;
        
        fileName = "Aperture";
        if (false) fileName += "_" + "Light";
        else fileName += "_" + "dark";
        // Star level 0 gives "Aperture_dark0".
        fileName += starlv.ToString();
        tex = TextureMgr.instance().LoadTexture(fileName, TexturePath.GEAR);
        return tex;
    }
}
