public class AIUnit
{
    public UnitController unit;
    /// <summary>
    /// Which cell of a multi-cell unit this entry is; 0 marks the anchor cell that the AI treats as
    /// the unit's position.
    /// </summary>
    public int index;

    public AIUnit(UnitController unit, int index)
    {
        this.unit = unit;
        this.index = index;
    }

    /// <summary>
    /// The attack range depends on which cell of the unit it is read from.
    /// </summary>
    public int[,] GetAtkRange()
    {
        return unit.GetAtkRange(index);
    }
}
