using UnityEngine;

/// <summary>
/// ドラゴンガチャの挙動コントロールを行います
/// </summary>
public class GachaCellController : MonoBehaviour 
{
    private GachaMasterModel model;

    public GameUtility.GachaId Id
    {
        get
        {
            // Build must have been called first, because model is null until then.
            return (GameUtility.GachaId)model.id;
        }
    }

    public GameUtility.GachaType Type
    {
        get
        {
            // Only an exact NormalGachaMasterModel counts as Normal. Every other model type,
            // including subclasses, is treated as Special.
            return (model.GetType() == typeof(NormalGachaMasterModel)) ? GameUtility.GachaType.Normal : GameUtility.GachaType.Special;
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
	{
		
	}

    /// <summary>
    /// 構築
    /// </summary>
    /// <param name="model">Model.</param>
	public void Build(GachaMasterModel model)
    {
        this.model = model;
    }
}
