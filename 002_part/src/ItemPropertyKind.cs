/// <summary>
/// The older half's name for fortress.Views.Jewel.ItemPropertyKind: its kinds and textures.
/// </summary>
public class ItemPropertyKind : fortress.Views.Jewel.ItemPropertyKind
{
}
