/*
 * Shows the user's experience toward the next level: a gauge whose width is the share of this
 * level's span already earned, and a label with the experience still needed.
 */
using UnityEngine;

public class MenuExpController : MonoBehaviour
{
    private float GaugeMaxLength;
    public GameObject GaugeObject;
    public GameObject NextObject;
    private tk2dSlicedSprite mGauge;
	private UserModel userModel;
	private tk2dTextMesh mNext;
	
	void Awake(){
        mGauge = GaugeObject.GetComponent<tk2dSlicedSprite>();
        mNext = NextObject.GetComponent<tk2dTextMesh>();
	}

	// Use this for initialization
	void Start () {
        GaugeMaxLength = mGauge.dimensions.x;
        UpdateStatus();
	}
	
	private void UpdateStatus()
	{
		userModel = UserManager.Instance.User;
        SetExp();
        UpdateExpGauge();
	}
	
	/// <summary>
	/// ゲージ更新
	/// </summary>
    void UpdateExpGauge(){
        // E.g. NowLvExp 100, NextLvExp 200 and Exp 150 give rate 0.5, half the width read in
        // Start.
        int full = userModel.NextLvExp - userModel.NowLvExp;
        int num = userModel.Exp - userModel.NowLvExp;
        float rate = (float)num / (float)full;
        mGauge.dimensions = new Vector2(rate * GaugeMaxLength, mGauge.dimensions.y);
    }

    void SetExp()
    {
        int next = userModel.NextLvExp;

        // A next-level value of 0 shows 0 to go.
        if (next == 0){
			mNext.text = "0";
        } else {
            int num = next - userModel.Exp;
            mNext.text = num.ToString();
        }
        mNext.Commit();
    }
}
