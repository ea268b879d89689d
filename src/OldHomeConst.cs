/// <summary>
/// Oldホームの定数.
/// </summary>
public class OldHomeConst
{
    //---------------------------------------------------
    // ProtocolEX用
    //---------------------------------------------------

    public enum MenuEffect
    {
        /// <summary>
        /// Menu effect identifiers, which take implicit values 0 to 3 in declaration order.
        /// </summary>
        GachaTouch,
        GachaMS01,
        GachaMS02,
        GachaLight,
    }
}
