/*
 * Base for the text effects: it stores a GameText Index and offers an empty Build(int) hook that
 * subclasses override.
 */
using UnityEngine;

public abstract class GameTextController : MonoBehaviour
{
    #region parameter
    private GameText index;
    public GameText Index { get { return index; } set { index = value; } }
    #endregion

    public virtual void Build(int prm)
    {

    }
}
