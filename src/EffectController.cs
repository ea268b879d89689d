/*
 * Plays a group of child particle systems and sprite animations as one effect and disposes of it
 * when it has finished. Awake collects the components, and Play starts any that are idle and
 * schedules the optional sound. With autoRemove on, Update calls Stop once nothing is playing.
 * Stop then sets isRemove, and LateUpdate waits for the particles to die out before Remove returns
 * the object to the current scene's factory or destroys it. playAutomatically makes the first
 * Update after each enable call Play.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
    public bool autoRemove = true;
    public bool playAutomatically = false;
    public bool useFactory = true;
    /// <summary>
    /// Id and Type are only stored for callers; nothing in this class reads them.
    /// </summary>
    private int id;
    public int Id { set { this.id = value; } get { return this.id; } }
    private int type;
    public int Type { set { this.type = value; } get { return this.type; }  }

    public AudioClip SE;
    /// <summary>
    /// Seconds between Play and the sound effect, passed straight to Invoke.
    /// </summary>
    public float SePlayDelayTime = 0.0f;

    private ParticleSystem[] particles;
    private tk2dAnimatedSprite[] animSprites;
    private AnimationController[] animControllers;

    private bool autoPlay;
    /// <summary>
    /// Starts true so auto-stop in Update cannot fire before Play has run at least once.
    /// </summary>
    private bool isStoped = true;
    private bool isRemove = false;

    /// <summary>
    /// Particles count as alive while they emit or any particle, including those of child systems,
    /// still exists. Sprites and controllers count only while Playing. The first live component
    /// found returns true.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            if (this.particles != null)
            {
                foreach (ParticleSystem particle in this.particles)
                {
                    if (particle.IsAlive(true))
                    {
                        return true;
                    }
                }
            }
            
            if (this.animSprites != null)
            {
                foreach (tk2dAnimatedSprite sprite in this.animSprites)
                {
                    if (sprite.Playing)
                    {
                        return true;
                    }
                }
            }

            if (this.animControllers != null)
            {
                foreach (AnimationController ac in this.animControllers)
                {
                    if (ac.Playing)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public virtual void Dispose()
    {
    }

    protected virtual void Awake()
    {
        // Particles are always collected. Only one of the two animation kinds is used, as decided
        // below.
        this.particles = GetComponentsInChildren<ParticleSystem>();

        // アニメーションコントローラーの取得
        this.animControllers = GetComponentsInChildren<AnimationController>();

        // GetComponentsInChildren returns an empty array rather than null, so animSprites is
        // filled when no AnimationController is found.
        if (this.animControllers == null || this.animControllers.Length == 0)
        {
            this.animSprites = GetComponentsInChildren<tk2dAnimatedSprite>();
        }

    }

    private void OnEnable()
    {
        // Re-arms auto-play each time the object is enabled, for example when a pooled effect is
        // reused. Start repeats it for the very first enable.
        this.autoPlay = this.playAutomatically;
    }

    protected virtual void Start()
    {
        this.autoPlay = this.playAutomatically;
    }

    protected virtual void Update()
    {
        // The flag is cleared right after Play, so auto-play fires once per enable and not every
        // frame.
        if (this.autoPlay)
        {
            this.Play();
            this.autoPlay = false;
        }

        if (this.autoRemove)
        {
            if (this.isStoped)
            {
                return;
            }

            bool isPlay = false;

            // isPlaying turns false once emitters stop, even while emitted particles are still
            // visible. Stop is therefore reached early, and LateUpdate then waits on IsAlive for
            // the actual removal.
            if (this.particles != null)
            {
                foreach (ParticleSystem particle in this.particles)
                {
                    if (particle.isPlaying)
                    {
                        isPlay = true;
                    }
                }
            }

            if (this.animControllers != null)
            {
                foreach (AnimationController controller in this.animControllers)
                {
                    if (controller.Playing)
                    {
                        isPlay = true;
                    }
                }
            }

            if (this.animSprites != null)
            {
                foreach (tk2dAnimatedSprite sprite in this.animSprites)
                {
                    if (sprite.Playing)
                    {
                        isPlay = true;
                    }
                }
            }

            if (!isPlay)
            {
                this.Stop();
            }
        }
    }

    /// <summary>
    /// Removal waits for particles alone, so a sprite still animating does not delay it.
    /// </summary>
    private void LateUpdate()
    {
        if (this.isRemove)
        {
            bool isPlay = false;

            if (this.particles != null)
            {
                foreach (ParticleSystem particle in this.particles)
                {
                    if (particle.IsAlive(true))
                    {
                        isPlay = true;
                        break;
                    }
                }
            }

            if (!isPlay)
            {
                this.Remove();
            }
        }
    }

    /// <summary>
    /// Activates the object first so Update and LateUpdate run. Components already playing are left
    /// alone rather than restarted.
    /// </summary>
    public virtual void Play()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        if (this.particles != null)
        {
            foreach (ParticleSystem particle in this.particles)
            {
                if (!particle.isPlaying)
                {
                    particle.Play(true);
                }
            }
        }

        if (this.animControllers != null)
        {
            foreach (AnimationController controller in this.animControllers)
            {
                if (!controller.Playing)
                {
                    controller.Play();
                }
            }
        }

        if (this.animSprites != null)
        {
            foreach (tk2dAnimatedSprite sprite in this.animSprites)
            {
                if (!sprite.Playing)
                {
                    sprite.Play();
                }
            }
        }
        
        if (this.SE != null) {
            // The method is invoked by its string name, so renaming PlaySE would silently stop the
            // sound. Subclasses may override it.
            Invoke("PlaySE", this.SePlayDelayTime);
        }
        
        this.isStoped = false;
    }
    
    protected virtual void PlaySE() {
        SoundManager.Instance.PlayOneShot(this.SE);
    }

    public virtual void Stop()
    {
        // Sets the flag before stopping so Update's auto-stop check does not run again until the
        // next Play.
        this.isStoped = true;

        if (this.particles != null)
        {
            foreach (ParticleSystem particle in this.particles)
            {
                if (particle.isPlaying)
                {
                    particle.Stop(true);
                }
            }
        }

        if (this.animSprites != null)
        {
            foreach (tk2dAnimatedSprite sprite in this.animSprites)
            {
                if (sprite.Playing)
                {
                    sprite.Stop();
                }
            }
        }

        // Without autoRemove, Stop only halts playback and the object stays in the scene.
        if (this.autoRemove)
        {
            this.isRemove = true;
        }
    }

    protected virtual void Remove()
    {
        // Cleared first so LateUpdate cannot call Remove a second time while the destroy is
        // pending.
        this.isRemove = false;

        if (this.useFactory)
        {
            // Only the Game and Menu scenes are handled. In any other scene with useFactory set,
            // the object is neither destroyed nor returned.
            switch (SceneManager.Instance.Scene)
            {
                case SceneName.Game:
                    GameFactory.Instance.DestroyEffect(this.gameObject);
                    break;
                case SceneName.Menu:
                    MenuFactory.Instance.DestroyEffect(this.gameObject);
                    break;
            }
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
