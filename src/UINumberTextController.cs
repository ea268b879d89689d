/*
 * Displays a numeric value on a shadowed text or a plain tk2d text mesh, and can count from the
 * old value to a new one over animationTime seconds. SetVal stores the target, and Update moves
 * the shown value toward it each frame.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class UINumberTextController : MonoBehaviour
{
  public GameObject Number; 
  private UIShadowTextController mText;
  private tk2dTextMesh textMesh;
  /// <summary>
  /// The default pads to four digits, so 42 shows as 0042; an empty Format falls back to plain
  /// ToString.
  /// </summary>
  public string Format = "{0:0000}";
  private float animationTimer;
  private long val;
  private double showVal;
  private long startVal;

  private Vector2 currentDimensions;

  public float animationTime = 1.0f;


  private bool isAnimation;
  private float maxD;

  private long amount;

  void Awake(){
    // A UIShadowTextController is preferred; the plain text mesh is looked up only when it is
    // missing.
    this.mText = Number.GetComponent<UIShadowTextController>();
    if(this.mText == null){
      this.textMesh = Number.GetComponent<tk2dTextMesh>();
    }


    // maxD cancels the factor 2 in Update's formula, which makes the count linear.
    maxD = 2;
  }

  public long Val{
    get{
      return val;
    }
  }

  public void SetVal(long _val , bool animated)
  {
    if (val == _val)
      return;

    if (animated)
    {
      this.startVal = this.val;
      this.showVal = this.val;
      // amount is the old value minus the new one, so subtracting a growing share of it moves
      // toward the new value.
      this.amount = this.val - _val;
      this.val = _val;

      this.animationTimer = 0f;
      isAnimation = true;
    }else
    {
      this.val = _val;
      this.showVal = _val;
      SetText(_val);
    }
  }

	// Use this for initialization
	void Start ()
  {
    
  }

  void Update(){

    if (!this.isAnimation)
      return;

    this.animationTimer += Time.deltaTime;
    if (this.animationTimer < this.animationTime)
    {
      var a =  Mathf.PI * this.animationTimer / this.animationTime;
      // This works out to d = amount x t / animationTime. Example: counting from 100 to 200 gives
      // amount = -100, so halfway d = -50 and 150 is shown.
      var d  =  this.amount * (2 * a /Mathf.PI ) / this.maxD;
      this.showVal = (double)this.startVal - (double)d;

      SetText((long)showVal);
    }else
    {

      this.showVal = this.val;
      SetText(this.val);
      this.isAnimation = false;
    }

  }
  private void SetText(long val)
  {
    if (this.mText == null && this.textMesh == null)
      return;

    if (string.IsNullOrEmpty(Format))
    {
      if (this.mText != null)
      {
        this.mText.Text = val.ToString();
      }
      else
      {
        this.textMesh.text = val.ToString();
        this.textMesh.Commit();
      }
    }
    else if (this.mText != null)
    {
      this.mText.Text = string.Format(this.Format, val);
    }
    else
    {
      this.textMesh.text = string.Format(this.Format, val);
      this.textMesh.Commit();
    }
  }
}
