/// <summary>
/// How the tiles of a layer's chunk are sorted before their meshes are built (LTMeshBuilder):
/// descending or ascending by y, by x, or by y then x.
/// </summary>
public enum LTTilePileOrder {
    DscWithY,
    AscWithY,
    DscWithX,
    AscWithX,
    DscWithYAndX,
    AscWithYAndX,
    DscWithYAndAscWithX,
    AscWithYAndDscWithX,
}
