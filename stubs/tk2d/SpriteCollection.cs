// Stand-in for the 2D sprite plug-in: sprite collections (sprite definitions and their materials) and tile flags.
using System;
using UnityEngine;

public class tk2dSpriteDefinition {
    public Vector3[] positions = new Vector3[0];
    public Vector2[] uvs = new Vector2[0];
    public int[] indices = new int[0];
    // Centre and size of the sprite before trimming.
    public Vector3[] untrimmedBoundsData = { Vector3.zero, Vector3.zero };
    public Material material;
    public int materialId;
}

public class tk2dSpriteCollectionData : MonoBehaviour {
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];
    // The materials the sprites draw with: copies of materials when needMaterialInstance, else the same ones.
    public Material[] materialInsts;
    public bool needMaterialInstance;
    // Changes whenever the collection is rebuilt.
    public int buildKey;

    public int Count => spriteDefinitions.Length;

    // The collection in use at run time (no platform variants here: this one), its material instances made.
    public tk2dSpriteCollectionData inst {
        get {
            if (materialInsts == null || materialInsts.Length != materials.Length)
                materialInsts = Array.ConvertAll(materials, m => needMaterialInstance && m != null ? new Material(m) : m);
            return this;
        }
    }

    // Each definition's materialId becomes the index of its material in materials.
    public void InitMaterialIds() {
        foreach (var def in spriteDefinitions)
            if (def.material != null) def.materialId = Math.Max(0, Array.IndexOf(materials, def.material));
    }
}

[Flags]
public enum tk2dTileFlags {
    None = 0,
    FlipX = 0x01000000,
    FlipY = 0x02000000,
    Rot90 = 0x04000000,
}
