/// <summary>
/// Holds a unit and its own array of reachable cells, filled cell by cell from the caller's array
/// so later edits to that array don't reach it.
/// </summary>
public class GameAISeed
{
    public UnitController unit; // 이 유닛이
    public bool[,] moveRange = new bool[GameUtility.FIELD_COL , GameUtility.FIELD_ROW];    // 여기로 갈 수 있다.

    public GameAISeed(UnitController unit, bool[,] moveRange)
    {
        this.unit = unit;

        for (int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            for(int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
                this.moveRange[i, j] = moveRange[i, j];
            }
        }
    }
}
