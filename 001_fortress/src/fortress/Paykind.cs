namespace fortress
{
    /// <summary>
    /// Item kinds as the item list's category numbers (MyItems.Category): 5 chest, 9 mystery
    /// chest, 10 level chest, 14 gear.
    /// </summary>
    public enum Paykind
    {
        BagExpendable = 5,
        RandomChest = 9,
        LevelChest = 10,
        Gear = 14
    }
}
