/*
 * Fits an orthographic camera's viewport and projection to the device screen. Awake caches the
 * Camera and runs SetViewPort, which reads the screen size from GameManager and may derive a
 * native pixel size from forceResolution and the chosen auto-scale mode. It then writes a centred,
 * offset viewport rect through setCameraRect and rebuilds the projection in UpdateCameraMatrix.
 * Update watches GameManager's left-hand flag and mirrors the horizontal offset when that flag
 * changes, while LateUpdate rebuilds the matrix every frame. The instance that last ran Awake or
 * UpdateCameraMatrix is kept in the static inst.
 */
using System;
using UnityEngine;

[AddComponentMenu("2D Toolkit/Camera/tk2dCustomCamera")]
[ExecuteInEditMode]
[Serializable]
public class tk2dCustomCamera : MonoBehaviour
{
	private static string TAG = "tk2dCustomCamera";
	
    /// <summary>
    /// ScaledResolution describes the total size of the screen given the target resolution and scale mode.
    /// </summary>
    public Vector2 ScaledResolution {
        get { return _scaledResolution; }
    }

    /// <summary>
    /// Deprecated. Use ScaledResolution instead.
    /// </summary>
    [System.Obsolete]
    public Vector2 resolution {
        get { return ScaledResolution; }
    }

    /// <summary>
    /// The target resolution the camera is setup to target.
    /// </summary>
    public Vector2 TargetResolution {
        get { return _targetResolution; }
    }

    // Resolution overrides
    public tk2dCameraResolutionOverride[] resolutionOverride;
    /// <summary>
    /// Cached match from resolutionOverride, reused by UpdateCameraMatrix until the target width or
    /// height stops equalling its own.
    /// </summary>
    tk2dCameraResolutionOverride currentResolutionOverride = null;

    /// <summary>
    /// The Camera component on this game object.
    /// </summary>
    [HideInInspector]
    public Camera mainCamera;

	public static tk2dCustomCamera inst;
	/// <summary>
	/// Set by Update when the left-hand flag flips, so the offset is mirrored and the viewport
	/// rebuilt once.
	/// </summary>
	bool updateOffset;
	bool isLeftHand;

    public bool autoFitViewPort;
    public tk2dCameraResolutionOverride.AutoScaleMode autoScale;
	
	/// <summary>
	/// Picks which screen axis drives FitVisible sizing in SetViewPort.
	/// </summary>
	public enum VisibleType {
		width,
		height,
		aspect,
	}
	public VisibleType visibleType;
    public tk2dCameraResolutionOverride.AutoScaleMode maxScale;
    public bool isUIScrollListViewCamera;

    [HideInInspector] public int nativeResolutionWidth = 640;
    [HideInInspector] public int nativeResolutionHeight = 960;
    public bool enableResolutionOverrides = true;

    /// <summary>
    /// Differs from mainCamera.orthographicSize.
    /// This value should be used when doing math that involves orthographic camera sizes.
    /// </summary>
    [System.NonSerialized]
    public float orthoSize = 1.0f;

    Vector2 _targetResolution = Vector2.zero;
    Vector2 _scaledResolution = Vector2.zero;
    public Vector2 forceResolution = new Vector2(640, 960);
    public Vector2 offset = Vector2.zero;
    /// <summary>
    /// Base offset from the Inspector or SetOffset; offset itself may hold the x-mirrored copy used
    /// in left-hand mode.
    /// </summary>
    private Vector2 defOffset = Vector2.zero;
	[HideInInspector] public Vector2 autoRatio = new Vector2(0, 0);
    /// <summary>
    /// Caps for FitWidth sizing: with maxScale FitHeight the fitted width is limited to screen.y *
    /// maxSizeRatio.y, and with FitWidth to screen.x * maxSizeRatio.x.
    /// </summary>
    public Vector2 maxSizeRatio = new Vector2(0, 0);
    [HideInInspector] public Vector2 screen = new Vector2(640, 960);

    void Awake() {
        mainCamera = GetComponent<Camera>();
		if (mainCamera != null) {
			SetViewPort();
		}
		defOffset = offset;
        inst = this; 
    }
	
	void SetViewPort()
	{
		screen = GameManager.Instance.GetScreen();

        if (isUIScrollListViewCamera) {
            // Shifts the camera left by half the forced width and down by the full forced height.
            gameObject.transform.localPosition = new Vector3(-forceResolution.x * 0.5f, -forceResolution.y, 0);
        }

		if (autoFitViewPort) {
			// Share of the target resolution that forceResolution covers, e.g. forced 640x960 over
			// target 1280x1920 gives (0.5, 0.5).
			autoRatio = new Vector2(forceResolution.x / GameManager.Instance.targetResolution.x, forceResolution.y / GameManager.Instance.targetResolution.y);
			if (autoScale == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth) {
				// Example: a 1080-wide screen at ratio 0.5 gives 540, and the height then follows
				// forceResolution's aspect, 540*960/640 = 810.
				var fitWidth = screen.x*autoRatio.x;
				if (maxScale == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight) {
                    if (fitWidth / screen.y > maxSizeRatio.y) {
                        fitWidth = screen.y * maxSizeRatio.y;
                    }
				} else if (maxScale == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth){
                    if(fitWidth/screen.x>maxSizeRatio.x){
                        fitWidth = screen.x*maxSizeRatio.x;
                    }
                }

				// The int casts truncate, so fractional pixels are dropped.
				nativeResolutionWidth = (int)fitWidth;
				nativeResolutionHeight = (int)(fitWidth*(forceResolution.y/forceResolution.x));
			}
			
			if (autoScale == tk2dCameraResolutionOverride.AutoScaleMode.FitVisible) {
				float fitWidth,fitHeight;
				bool isW = true;
				switch(visibleType){
				case VisibleType.width:
					isW = true;
					break;
				case VisibleType.height:
					isW = false;
					break;
				case VisibleType.aspect:
					float target_aspect = (float)GameManager.Instance.targetResolution.x / GameManager.Instance.targetResolution.y;
					float cur_aspect = (float)screen.x / screen.y;
					// A screen narrower than the target aspect fits to width, so the full width
					// stays visible; otherwise it fits to height.
					if(cur_aspect < target_aspect)
						isW = true;
					else
						isW = false;
					break;
				}
				if(isW){
					fitWidth = screen.x*autoRatio.x;
					fitHeight = fitWidth*(forceResolution.y/forceResolution.x);
				}else{
					fitHeight = screen.y * autoRatio.y;
					fitWidth = fitHeight*(forceResolution.x/forceResolution.y);
				}

				nativeResolutionWidth = (int)fitWidth;
				nativeResolutionHeight = (int)fitHeight;

			}
			// Without autoFitViewPort this method leaves the camera rect as it is.
			setCameraRect();
		}
		
		UpdateCameraMatrix();
	}
	
	/// <summary>
	/// Stores a new base offset, reapplies it with mirroring for left-hand mode, then rebuilds the
	/// viewport.
	/// </summary>
	public void SetOffset(float x,float y){
		offset = new Vector2(x,y);
		defOffset = offset;
		UpdateOffset();
	}
	
	void UpdateOffset()
	{
        // The scroll-list camera keeps its offset as given and ignores handedness.
        if (!isUIScrollListViewCamera)
        {
            if (isLeftHand)
            {
                offset = new Vector2(defOffset.x * -1, defOffset.y);
            }
            else
            {
                offset = new Vector2(defOffset.x, defOffset.y);
            }
        }
		SetViewPort();
		
	}
	
	public void SetForceResolution(float x,float y){
		forceResolution = new Vector2(x,y);
		SetViewPort();
	}
	
	void setCameraRect()
	{
		// Centres a nativeResolutionWidth x nativeResolutionHeight area in normalised viewport
		// units, e.g. 540x810 on 1080x1620 gives rect (0.25, 0.25, 0.5, 0.5).
		float width = nativeResolutionWidth/(float)screen.x;
		float height = nativeResolutionHeight/(float)screen.y;
		
		float x = (1-width)/2.0f;
		float y = (1-height)/2.0f;
		Rect r = new Rect(x,y,width,height);
		
		if( !Mathf.Approximately(offset.x,0) || !Mathf.Approximately(offset.y,0)){
			// Offset is in forced-resolution units, and dividing by screen size times scale turns
			// it into viewport units, e.g. 64 at scale 640/540 on a 1080 screen gives 64/1280 =
			// 0.05.
			float scale = forceResolution.x/(float)nativeResolutionWidth;
			
			float unitx = offset.x/(screen.x*scale);
			float unity = offset.y/(screen.y*scale);
			
			float rx = r.x + unitx;
			float ry = r.y + unity;
			
			r = new Rect(rx,ry,r.width,r.height);
		}
		
		mainCamera.rect = r;
	}
	
	void Update()
	{
		// Polls GameManager each frame, and a change of hand triggers a single mirrored-offset
		// rebuild.
		if (isLeftHand != GameManager.Instance.isLeftHand) {
			isLeftHand = GameManager.Instance.isLeftHand;
			updateOffset = true;
		}
		if (updateOffset) {
            if (!isUIScrollListViewCamera)
            {
                if (isLeftHand)
                {
                    offset = new Vector2(defOffset.x * -1, defOffset.y);
                }
                else
                {
                    offset = new Vector2(defOffset.x, defOffset.y);
                }
                SetViewPort();
            }
			// Cleared for the scroll-list camera too, whose offset and viewport stay unchanged.
			updateOffset = false;
		} 
	}
	
	/// <summary>
	/// Rebuilds the projection every frame after updates, so changes to screen, forceResolution or
	/// overrides take effect.
	/// </summary>
	void LateUpdate() {
        UpdateCameraMatrix();
    }

    /// <summary>
    /// Updates the camera projection matrix from the current screen or forced resolution
    /// and the matching resolution override, if any.
    /// </summary>
    public void UpdateCameraMatrix() {
        
        inst = this;
        // Update current target resolution
		float screenW = screen.x,screenH = screen.y;
		// With auto-fit, the projection works in forceResolution units rather than screen pixels.
		if (autoFitViewPort) {
			screenW = forceResolution.x;
			screenH = forceResolution.y;
		}
        _targetResolution = new Vector2(screenW, screenH);

        if (!enableResolutionOverrides) {
            currentResolutionOverride = null;
        }

        // Find out what scale we should be using
        if (enableResolutionOverrides) {
            // Searches again only when nothing is cached or the cached override's size differs
            // from the current target size.
            if (currentResolutionOverride == null || 
                (currentResolutionOverride != null && 
                    (currentResolutionOverride.width != screenW || currentResolutionOverride.height != screenH)) ) {
                currentResolutionOverride = null;

                if (resolutionOverride != null) {
                    foreach (var v in resolutionOverride) {
						// The first matching entry wins, so array order sets priority; if none
						// match, scale stays 1 and the offset stays zero.
						if (v.Match((int)screenW, (int)screenH)) {
                            currentResolutionOverride = v;
                            break;
                        }
                    }
                }
            }
        }

        // Calculate scale and pixel offset
        float scale;
        Vector2 pixelOffset;
        if (currentResolutionOverride == null) {
            scale = 1.0f;
            pixelOffset = new Vector2(0, 0);
        } else {
            switch (currentResolutionOverride.autoScaleMode) {
                case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight:
				scale = screenH / nativeResolutionHeight; break;
                case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth:
				scale = screenW / nativeResolutionWidth; break;
                case tk2dCameraResolutionOverride.AutoScaleMode.FitVisible:
                    // Width of the native layout when scaled to the screen height; if that exceeds
                    // the screen, fit width instead. Example: native 640x960 on 1080x1920 gives
                    // 1280 > 1080, so scale = 1080/640 = 1.6875.
                    float fitWidth = ((float)nativeResolutionWidth / (float)nativeResolutionHeight) * screenH;
                    if (fitWidth > screenW) {
                        // Too wide
						scale = screenW / nativeResolutionWidth;
                    } else {
						scale = screenH / nativeResolutionHeight;
						}
                break;
                    default:
                case tk2dCameraResolutionOverride.AutoScaleMode.None:
                    scale = currentResolutionOverride.scale;
                    break;
            }
            switch (currentResolutionOverride.fitMode) {
                case tk2dCameraResolutionOverride.FitMode.Center:
					// Splits the overflow evenly, e.g. with the numbers above x = (1080 - 1080)/2
					// = 0 and y = (1620 - 1920)/2 = -150.
					pixelOffset = new Vector2(Mathf.Round((nativeResolutionWidth * scale - screenW) / 2.0f), Mathf.Round((nativeResolutionHeight * scale - screenH) / 2.0f));
                    break;
                default:
                case tk2dCameraResolutionOverride.FitMode.Constant:
                    pixelOffset = -currentResolutionOverride.offsetPixels;
                    break;
            }
        }

        float pixelLeft = pixelOffset.x;
        float pixelBottom = pixelOffset.y;
        float pixelRight = screenW + pixelOffset.x;
		float pixelTop = screenH + pixelOffset.y;
        float cameraNear = mainCamera.farClipPlane;
        float cameraFar = mainCamera.near;

        // Half the visible height of the pixel rectangle, before scale is applied.
        orthoSize = (pixelTop - pixelBottom) * 0.5f;

		// Visible area in scaled units, found by dividing the right and top edges by scale.
		_scaledResolution = new Vector2(pixelRight / scale, pixelTop / scale);

		bool invertY = false;
        invertY = Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.WindowsWebPlayer;

        // On Windows platforms the x and y translation terms below are shifted by one unit.
        float invY = invertY ? 1.0f : 0.0f;

		// Orthographic matrix in glOrtho form over the pixel rectangle, multiplied by scale so
		// content grows with it, e.g. a 1080-wide rectangle at scale 1 maps 2/1080 clip units per
		// pixel.
		float sx = 2.0f/(pixelRight-pixelLeft)*scale;
		float sy = 2.0f/(pixelTop-pixelBottom) * scale;
		float sz = -2.0f/(cameraNear-cameraFar);
		float tx = -(pixelRight+pixelLeft+invY)/(pixelRight-pixelLeft);
		float ty = -(pixelTop+pixelBottom-invY)/(pixelTop-pixelBottom);
		float tz = -(2.0f*cameraNear*cameraFar)/(cameraNear-cameraFar);
		Matrix4x4 matrix = new Matrix4x4();

		matrix[0, 0] = sx;    matrix[0, 1] = 0.0f;  matrix[0, 2] = 0.0f;  matrix[0, 3] = tx;
		matrix[1, 0] = 0.0f;  matrix[1, 1] = sy;    matrix[1, 2] = 0.0f;  matrix[1, 3] = ty;
		matrix[2, 0] = 0.0f;  matrix[2, 1] = 0.0f;  matrix[2, 2] = sz;    matrix[2, 3] = tz;
		matrix[3, 0] = 0.0f;  matrix[3, 1] = 0.0f;  matrix[3, 2] = 0.0f;  matrix[3, 3] = 1.0f;
		
		// Once projectionMatrix is assigned, Unity stops deriving the projection from
		// orthographicSize, which is why orthoSize is tracked separately.
		mainCamera.projectionMatrix = matrix;
	}
}
