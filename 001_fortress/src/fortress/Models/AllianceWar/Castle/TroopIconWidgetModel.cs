namespace fortress.Models.AllianceWar.Castle
{
    /// <summary>
    /// What a troop icon shows of a troop type: its category (the icon's frame), its level (the
    /// stars) and whether it is a tactics troop. The game's side reads them from its troop table
    /// (TroopIconWidgetModelGame).
    /// </summary>
    public abstract class TroopIconWidgetModel
    {
        public abstract int GetTroopType(int typeId);

        public abstract int GetTroopLevel(int typeId);

        public abstract bool IsTactics(int typeId);
    }
}
