/*
 * Each frame redraws the stamina gauge, its current/max label and the time until the next recovery
 * from UserManager. The gauge moves toward the real value at 20 units per second when rising and
 * 10 when falling, so changes animate while the label shows the exact number.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;

public class MenuStaminaController : MonoBehaviour
{
    const float IncAnimationSpeed = 20.0f;
    const float DecAnimationSpeed = 10.0f;

    float GaugeMaxLength;
    public GameObject GaugeObject;
    private tk2dSlicedSprite mGaugeSprite;

    public GameObject LabelObj;
    private tk2dTextMesh label;
    
    public GameObject TimeLabelObj;
    private UIShadowTextController timeLabel;

    /// <summary>
    /// Value the gauge currently shows, chasing real stamina; it starts at 0, so the gauge fills up
    /// when first shown.
    /// </summary>
    private float staminaInView;

    void Awake(){
        mGaugeSprite = GaugeObject.GetComponent<tk2dSlicedSprite>();
        label = LabelObj.GetComponent<tk2dTextMesh>();
        timeLabel = TimeLabelObj.GetComponent<UIShadowTextController>();
    }

	// Use this for initialization
	void Start () {
        GaugeMaxLength = mGaugeSprite.dimensions.x;
	}
	
	// Update is called once per frame
	void Update () {
        UpdateStamina();
        UpdateTime();
	}

    private void UpdateStamina()
    {
        int max   = UserManager.Instance.GetStaminaMax();
        int stamina = UserManager.Instance.GetStamina();

        if (staminaInView < stamina) {
            // Clamped to the target so the animation never overshoots it.
            staminaInView = Mathf.Min(staminaInView + Time.deltaTime * IncAnimationSpeed, stamina);
        } else if (stamina < staminaInView) {
            staminaInView = Mathf.Max(staminaInView - Time.deltaTime * DecAnimationSpeed, stamina);
        }

        float rate = staminaInView / (float)max;
        mGaugeSprite.dimensions = new Vector2(rate * GaugeMaxLength, mGaugeSprite.dimensions.y);
        label.text = string.Format("{0}/{1}", stamina, max);
        label.Commit();
    }

    private void UpdateTime()
    {
        timeLabel.Text = MakeStaminaRecoverText();
    }

    private string MakeStaminaRecoverText()
    {
        TimeSpan timeLeft = UserManager.Instance.GetStaminaRecoverTimeLeft();
        // With no time left the label is empty.
        if (timeLeft.Ticks <= 0){
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append(StringUtility.TIME_REMAIN);
        int sec  = Mathf.FloorToInt((float)timeLeft.TotalSeconds);
        // Wrapped to one recovery period: e.g. a duration of 5 gives a 300 s window, so 400 s left
        // shows 1:40.
        sec %= GameUtility.StaminaRecoverDuration * 60;
        sb.Append(String.Format("{0}:{1:D2}", sec / 60, sec % 60));
        return sb.ToString();
    }


}
