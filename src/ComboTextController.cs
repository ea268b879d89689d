/*
 * Shows the combo count on every child RainbowTextController, scaled by the combo, then fades it
 * out and passes it to GameFactory.DestroyGameText. SetCombo sets text, scale and alpha and arms
 * the hide sequence. Update then waits hideIntervalTime seconds before spending fadeOutTime
 * seconds growing the text toward three times startSize while alpha falls to zero. Each new
 * SetCombo restarts that sequence.
 */
using UnityEngine;

/**
 * コンボ表示ネーム用コントローラー
 */
public class ComboTextController : GameTextController
{
	private RainbowTextController[]	rTexts;
	private int		combo;
	
	//	表示／非表示制御用
	private float	hideInterval;
	private readonly float hideIntervalTime = 1.0f;
	private bool	isHideAnimation;
	private float	fadeOutTimer;
	private	float	fadeOutTime = 0.3f;
	private float	startSize;

    private int sizeMaxCombo = 14;
    private readonly float minSize = 0.5f;
    private readonly float maxSize = 1.5f;
    

	void Awake()
	{
		rTexts = gameObject.GetComponentsInChildren<RainbowTextController>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void Update()
	{
		if(!isHideAnimation)	return;
		
		hideInterval += Time.deltaTime;
		
		if(hideInterval > hideIntervalTime)
		{
			fadeOutTimer += Time.deltaTime;
			if(fadeOutTimer < fadeOutTime)
			{
				//	非表示アニメーション(α)
				float	factor = Mathf.Sin(Mathf.PI * 0.5f * fadeOutTimer / fadeOutTime);

				// factor eases as a quarter sine. At half the fade time it is sin(π/4) ≈ 0.71,
				// giving about 2.41×startSize and alpha 0.29.
				float	size = Mathf.Lerp(startSize, startSize * 3f, factor);
				float	alpha = Mathf.Lerp(1f, 0f, factor);
				gameObject.transform.localScale = Vector3.one * size;
				SetAlpha(alpha);
			}else
			{
				fadeOutTimer = 0f;
				hideInterval = 0f;
				isHideAnimation = false;

				SetAlpha(1f);
				
				GameFactory.Instance.DestroyGameText(gameObject);
			}
		}
	}
	
	public override void Build(int prm)
	{
	}

    public void SetCombo(int combo)
    {
        foreach (var text in rTexts)
        {
            text.SetText(string.Format("{0:D1}", combo.ToString()));
        }

		int	c = Mathf.Min(combo, sizeMaxCombo);

        // Combos from 1 to sizeMaxCombo grow linearly from minSize to maxSize. For example, combo
        // 8 gives t = 7/13 ≈ 0.54 and size ≈ 1.04. Combo 1 or below gives minSize, because Lerp
        // clamps t to 0..1.
        var size = Mathf.Lerp(minSize, maxSize, (float)(c - 1) / (float)(sizeMaxCombo - 1));

        gameObject.transform.localScale = Vector3.one * size;
        startSize = size;

        isHideAnimation = true;
        // A new combo restarts the hold time and any fade already under way.
        hideInterval = 0f;
        fadeOutTimer = 0f;
        SetAlpha(1f);
    }

	private void SetAlpha(float alpha)
	{
		foreach(var text in rTexts)
		{
			text.SetAlpha(alpha);
		}
	}
}
