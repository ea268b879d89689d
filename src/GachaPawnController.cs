/*
 * Runs a gacha pawn's reveal sequence: it rises from the local origin, shows its effects, idles,
 * then leaves in one of two ways. Awake creates each assigned effect prefab and the pawn model
 * once and leaves them inactive. SetUp stores the target position, and Play starts the rise, which
 * Update advances each frame. When the rise ends, ShowPawn, StayPawn and Showed follow each other
 * on timed Invoke calls. Showed then fires the callback given to Play. Hide and Dispose end the
 * sequence separately, and Dispose deactivates the instances without destroying them.
 */
using UnityEngine;

public class GachaPawnController : MonoBehaviour {
	/// <summary>
	/// Cast to int and written as a two-digit suffix in the pawn's animation names.
	/// </summary>
	public GameUtility.RarityRank rank = default(GameUtility.RarityRank);

	public GameObject effectAnchor;
	public GameObject moveEffectPfb;
	private EffectController moveEffect;
	public GameObject ShowEffectPfb;
	private EffectController showEffect;
	public GameObject StayEffectPfb;
	private EffectController stayEffect;
	public GameObject EvoEffectPfb;
	private EffectController evoEffect;

	public GameObject PawnPfb;
	private AnimationController pawnAnim;

	public AudioClip seMonsterEvol;

	public enum GachaPawnEffectState
	{
		Move = 0,
		Show,
		Stay,
	}

	public int Uid{ get { return this.uid; } }

	private bool isMoveAnimation = false;

	private float moveAnimationTimer = 0;

	/// <summary>
	/// Acceleration factor: height grows as speed times elapsed time squared.
	/// </summary>
	private readonly float speed = 2000f;

	public AudioClip showSe;

	/// <summary>
	/// Only the y value is checked while rising, but all three components are applied when the rise
	/// ends.
	/// </summary>
	private Vector3 endPos;

	private int uid;
	/// <summary>
	/// Set by Play and run at most once, because Showed clears it after calling it.
	/// </summary>
	private System.Action whenEnd;

	// Use this for initialization
	void Awake () {
		// Each optional effect is created under effectAnchor at zero offset and left inactive
		// until it is played.
		if(this.moveEffectPfb != null)
		{
			GameObject e = (GameObject)GameObject.Instantiate(this.moveEffectPfb);
			e.transform.parent = this.effectAnchor.transform;
			e.transform.localPosition = Vector3.zero;
			e.transform.localScale = Vector3.one;
			this.moveEffect = e.GetComponent<EffectController>();
			e.SetActive(false);
		}
		if(this.ShowEffectPfb != null)
		{
			GameObject e = (GameObject)GameObject.Instantiate(this.ShowEffectPfb);
			e.transform.parent = this.effectAnchor.transform;
			e.transform.localPosition = Vector3.zero;
			e.transform.localScale = Vector3.one;
			this.showEffect = e.GetComponent<EffectController>();
			e.SetActive(false);
		}
		if(this.StayEffectPfb != null)
		{
			GameObject e = (GameObject)GameObject.Instantiate(this.StayEffectPfb);
			e.transform.parent = this.effectAnchor.transform;
			e.transform.localPosition = Vector3.zero;
			e.transform.localScale = Vector3.one;
			this.stayEffect = e.GetComponent<EffectController>();
			e.SetActive(false);
		}
		if(this.EvoEffectPfb != null)
		{
			GameObject e = (GameObject)GameObject.Instantiate(this.EvoEffectPfb);
			e.transform.parent = this.effectAnchor.transform;
			e.transform.localPosition = Vector3.zero;
			e.transform.localScale = Vector3.one;
			this.evoEffect = e.GetComponent<EffectController>();
			e.SetActive(false);
		}
		if(this.PawnPfb != null)
		{
			// The pawn model is parented to this object rather than the effect anchor and drawn at
			// 85% scale.
			GameObject e = (GameObject)GameObject.Instantiate(this.PawnPfb);
			e.transform.parent = this.gameObject.transform;
			e.transform.localPosition = Vector3.zero;
			e.transform.localScale = Vector3.one * 0.85f;
			this.pawnAnim = e.GetComponent<AnimationController>();
			e.SetActive(false);
		}
	}

	void Start () {
	}
	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		this.MoveAnimation(deltaTime);
	}

	private void MoveAnimation(float deltaTime)
	{
		// Stays idle until Play sets the flag; SetUp must run before Play, because with the
		// default zero endPos the first positive frame ends the rise at once.
		if(!this.isMoveAnimation)
		{
			return;
		}
		this.moveAnimationTimer += deltaTime;
		// Eases in from rest: at 0.1 s the height is 2000 × 0.01 = 20, and at 0.5 s it is 500.
		float pos = speed * Mathf.Pow(this.moveAnimationTimer, 2);
		this.gameObject.transform.localPosition = new Vector3(0, pos, 0);
		if(pos > this.endPos.y)
		{
			// Snaps to endPos so the final position does not overshoot by the last frame's step.
			this.gameObject.transform.localPosition = this.endPos;
			this.isMoveAnimation = false;

			if(this.moveEffect != null)
			{
				this.moveEffect.Stop();
			}
			this.ShowPawn();
		}
	}

	private void ShowPawn()
	{
		if(this.showEffect != null)
		{
			this.showEffect.Play();
		}
		SoundManager.Instance.PlayOneShot(this.showSe);
		// Invoke finds the method by its name string, so renaming StayPawn or Showed silently
		// breaks the chain.
		this.Invoke("StayPawn", 0.05f);
	}

	private void StayPawn()
	{
		if(this.stayEffect != null)
		{
			this.stayEffect.Play();
		}
		// Rank 3, for example, gives "gpawn_float_idle03".
		pawnAnim.Play(string.Format("gpawn_float_idle{0:D2}", (int)this.rank), null);
		this.Invoke("Showed", 0.3f);
	}

	private void Showed()
	{
		if(this.whenEnd != null)
		{
			this.whenEnd();
			this.whenEnd = null;
		}
	}

	public void SetUp(int _uid, Vector3 _endPos)
	{
		uid = _uid;
		this.endPos = _endPos;
	}
	
	public void Play(System.Action _whenEnd)
	{
		this.whenEnd = _whenEnd;
		if(this.moveEffect != null)
		{
			this.moveEffect.Play();
		}
		this.moveAnimationTimer = 0;
		this.isMoveAnimation = true;

	}
	
	/// <summary>
	/// Runs only its own callback, not the one stored by Play; the single path adds a sound and the
	/// evolution effect and also deactivates the stay effect.
	/// </summary>
	public void Hide(bool isSingle, System.Action _whenEnd)
	{
		if(isSingle)
		{
			SoundManager.Instance.PlayOneShot(this.seMonsterEvol);
			if(this.evoEffect != null)
			{
				this.evoEffect.Play();
			}
			this.pawnAnim.PlayToDisable(string.Format("gpawn_tremble{0:D2}", (int)this.rank) , new AnimationController.AnimationHandler(()=>{
				if(this.stayEffect != null)
				{
					this.stayEffect.Stop();
					this.stayEffect.gameObject.SetActive(false);
				}
				if(_whenEnd != null)
				{
					_whenEnd();
				}
			}));		
		}
		else
		{
			this.pawnAnim.PlayToDisable(string.Format("gpawn_float_out{0:D2}", (int)this.rank), new AnimationController.AnimationHandler(()=>{

				if(this.stayEffect != null)
				{
					this.stayEffect.Stop();
				}
				if(_whenEnd != null)
				{
					_whenEnd();
				}
			}));
		}
	}


	/// <summary>
	/// Makes the instances inactive so they can be played again, and drops any pending Play
	/// callback.
	/// </summary>
	public void Dispose()
	{
		if(this.moveEffect != null)
		{
			if(this.moveEffect.gameObject.activeSelf)
			{
				this.moveEffect.gameObject.SetActive(false);
			}
		}
		if(this.showEffect != null)
		{
			if(this.showEffect.gameObject.activeSelf)
			{
				this.showEffect.gameObject.SetActive(false);
			}
		}
		if(this.stayEffect != null)
		{
			if(this.stayEffect.gameObject.activeSelf)
			{
				this.stayEffect.gameObject.SetActive(false);
			}
		}
		if(this.evoEffect != null)
		{
			if(this.evoEffect.gameObject.activeSelf)
			{
				this.evoEffect.gameObject.SetActive(false);
			}
		}
		if(this.pawnAnim != null)
		{
			if(this.pawnAnim.gameObject.activeSelf)
			{
				this.pawnAnim.gameObject.SetActive(false);
			}
		}
		this.whenEnd = null;
	}
}
