namespace fortress.Views.Jewel
{
/// <summary>
/// 宝石形状
/// </summary>
public enum JewelIconShape
{
    /// <summary>
    /// Members take the values 0 to 4 in order.
    /// </summary>
    Shape1,
    Shape2,
    Shape3,
    Shape4,
    Shape5
}
}
