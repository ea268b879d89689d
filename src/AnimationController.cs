/*
 * Wraps a SmoothMoves bone animation on the same object. Play and PlayToDisable start a clip at
 * once and drop any queued clips. PushAnim queues clips that Update starts one by one whenever
 * nothing is playing. A one-shot finished callback fires once playback has stopped and the queue
 * is empty. Playback counts as running only while the bone animation plays and no "stop" user
 * trigger has arrived since the last start; user triggers are also forwarded to an attached
 * receiver. With auto-disable set, the object deactivates itself after the last clip.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class AnimationController : MonoBehaviour
{
    private const string TAG = "AnimationController";

    public bool playAutomatically;

    public delegate void AnimationHandler();
    /// <summary>
    /// One-shot callback; Update clears it before calling it, so a handler that registers a new one
    /// keeps it.
    /// </summary>
    private AnimationHandler finished;
    
    private IAnimationReceiver target;
    
    private bool flip = false;
	public int id = 0;

    // for legacy animation
    private bool isPlaying = false;
    /// <summary>
    /// Clip names to play after the current one, stored untyped and cast back to string on dequeue.
    /// </summary>
    private Queue animQue = new Queue();
    private SmoothMoves.BoneAnimation boneAnim = null;

    bool isAutoDisable = false;

    bool autoPlay = false;

    public void AttachReceiver(IAnimationReceiver target)
    {
        this.target = target;
    }
    
    /// <summary>
    /// Mirrors by turning the object 180 degrees about Y; setting the value it already has does
    /// nothing.
    /// </summary>
    public bool Flip { 
        get {
            return flip;
        }
        set {
            if (flip == value) {
                return;
            }
            flip = value;
            if (flip) {
                gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            } else {
                gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }
    }
    
    public int Id {
        get {
            return id;
        }
        set {
            id = value;
        }
    }
    
    /// <summary>
    /// Needs both the bone animation running and isPlaying, which a "stop" user trigger clears;
    /// false when no BoneAnimation was found in Awake.
    /// </summary>
    public bool Playing {
        get {
            if (boneAnim == null) {
                return false;
            }
            if (boneAnim.isPlaying == false || isPlaying == false) {
                return false;
            }
            return true;
        }
    }

    void OnEnable()
    {
        autoPlay = playAutomatically;
    }    
    /// <summary>
    /// Stopping here also clears the auto-disable flag, but only if something was playing.
    /// </summary>
    void OnDisable()
    {
        Stop();
    }

    void OnDestroy() {
        target = null;
    }

    void Awake() {
        boneAnim = gameObject.GetComponent<SmoothMoves.BoneAnimation>();
    }

    // Use this for initialization
    void Start()
    {
        autoPlay = playAutomatically;
        boneAnim.RegisterUserTriggerDelegate(UserTrigger);
    }
  
    // Update is called once per frame
    void Update()
    {
        // autoPlay is copied from playAutomatically on enable and start, so the default clip plays
        // once on the next frame.
        if (autoPlay){
            PlayExec();
            autoPlay = false;
        }

        // A queued clip starts only once the current one is no longer playing, so PushAnim names
        // play in order.
        if (animQue.Count > 0 && !Playing ) {
            string name = (string)animQue.Dequeue();
			PlayExec(name);
        }

		// Copied and cleared before the call, so a handler that sets a new callback is not wiped
		// afterwards.
		if (finished != null && !Playing && animQue.Count < 1)
		{
			AnimationHandler temp = finished;
			finished = null;
			temp();
		}

        if (isAutoDisable && !Playing && animQue.Count < 1){
            gameObject.SetActive(false);
            isAutoDisable = false;
        }
    }

    //for legacy animation
    private void PlayExec(string name = null) {
        // Reactivates the object first, since auto-disable may have turned it off.
        if (!gameObject.activeSelf){
            gameObject.SetActive(true);
        }
        if (boneAnim.isPlaying){
            boneAnim.Stop();
        }

        // Marks playback as running; a "stop" user trigger from the clip clears it again.
        isPlaying = true;
        if (string.IsNullOrEmpty(name))
        {
            boneAnim.Play();
        }
        else
        {
            boneAnim.Play(name);
        }
    }

    /// <summary>
    /// 開始
    /// 終了時handleを呼び出す
    /// </summary>
    public void Play(string name = null, AnimationHandler m = null)
    {
        // A null handler keeps any callback already registered.
        if (m != null)
        {
            finished = m;
        }
        if(animQue.Count > 0){
            animQue.Clear();
        }
        PlayExec(name);
    }

    /// <summary>
    /// 再生終了時にGameObjectをdisableにして終了
    /// </summary>
    public void PlayToDisable(string name = null, AnimationHandler m = null){
        if (m != null)
        {
            finished = m;
        }
        
        if(animQue.Count > 0){
            animQue.Clear();
        }
        PlayExec(name);
        // Set after PlayExec; Update deactivates the object once nothing plays and the queue is
        // empty.
        isAutoDisable = true;
    }

    /// <summary>
    /// アニメーションをつなげる。
    /// </summary>
	public void PushAnim(string name)
	{
        animQue.Enqueue(name);
	}

    /// <summary>
    /// 再生停止
    /// メッセージは呼び出されない
    /// </summary>
    public void Stop()
    {
        // Does nothing when not playing, leaving the auto-disable flag as it was.
        if (!Playing)
        {
            return;
        }
        boneAnim.Stop();
        isAutoDisable = false;
    }

    public void StopToDisable()
    {
        if (Playing){
            boneAnim.Stop();
        }
        if (gameObject.activeSelf){
            gameObject.SetActive(false);
        }
        isAutoDisable = false;
    }

    public void SetColor(Color color)
    {
        if (boneAnim != null)
        {
            boneAnim.updateColors = true;
            boneAnim.SetMeshColor(color);
        }
    }

    /// <summary>
    /// アルファ値変更
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (boneAnim != null) {
            boneAnim.updateColors = true;
            // Keeps the current mesh RGB and replaces only the alpha.
            Color color = boneAnim.mMeshColor;
            boneAnim.SetMeshColor(new Color(color.r,color.g,color.b,alpha));
        }
    }

    // アニメーション受信
    public void UserTrigger(SmoothMoves.UserTriggerEvent userTriggerEvent) 
    {
        // A "stop" tag ends Playing; every tag, that one included, is passed on to the receiver.
        if (userTriggerEvent.tag == "stop"){
            isPlaying = false;
        }

        if (target != null)
        {
			target.ReceiveMessage(this, userTriggerEvent.tag);
        }
    }
}
