/// <summary>
/// Wwwoperation delegate.
/// </summary>
public interface WWWOperationDelegate
{
    /// <summary>
    /// Exactly one of these is expected per operation.
    /// </summary>
    void WWWSuccess (WWWOperation op);
    void WWWFailed (WWWOperation op);
    void WWWCancel (WWWOperation op);
}
