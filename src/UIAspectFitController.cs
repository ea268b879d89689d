/*
 * Stretches and shifts UI elements so a layout built for GameManager's target resolution fills a
 * taller screen. SetFit compares the target's height-to-width ratio with the screen's ratio, with
 * the status bar height taken off, and does nothing unless the screen is taller. It then converts
 * the surplus into target-resolution units and applies it to each inspector-assigned array in
 * turn. Sliced sprites, cameras and colliders grow by the full extra height, top and bottom groups
 * move by half of it, and the centre-based groups move by the status bar offset. Every adjustment
 * is added to the current value, so each call to SetFit applies it again on top of the last.
 */
using UnityEngine;

/// <summary>
/// UIオブジェクトをあらゆるデバイスアスペクトに合わせる処理
/// </summary>
public class UIAspectFitController : MonoBehaviour {
  /// <summary>
  /// Tag passed to GameUtility.Assert so a failed check names this component.
  /// </summary>
  private static readonly string TAG = "UIAspectFitController";

  
  
  /// <summary>左右に画面全体を拡げるスプライト</summary>
  public GameObject[] SlicedSprites;
  /// <summary>上に伸ばす</summary>
  public GameObject[] TopObjects;
  /// <summary>下に伸ばす</summary>
  public GameObject[] BottomObjects;
  /// <summary>上下に伸ばす</summary>
  public GameObject[] CameraObjects;
  /// <summary>上に伸ばす Camera用</summary>
  public GameObject[] TopCameraObjects;
  /// <summary>下に伸ばす Camera用</summary>
  public GameObject[] BottomCameraObjects;
  /// <summary>ボタン</summary>
  public GameObject[] BoxColliderObjects;
  /// <summary>上固定</summary>
  public GameObject[] MoveUpAnchorObjects;
	/// <summary>上下に伸ばす（基準：Center）</summary>
	public GameObject[] CenterTopObjects;
	/// <summary>上に伸ばす（基準：Center）</summary>
	public GameObject[] TopAnchorObjects;
	/// <summary>上下に伸ばす Camera用（基準：Center）</summary>
	public GameObject[] CenterCameraObjects;
	/// <summary>上下に伸ばす Camera用（基準：Center）</summary>
	public GameObject[] CenterAnchorObjects;
	/// <summary>右手：戻るボタンの背景</summary>
  public GameObject rightBackButtonBase;
  /// <summary>右手：戻るボタンのコリジョン</summary>
  public GameObject rightBackBUttonImage;
  /// <summary>左手：戻るボタンの背景</summary>
  public GameObject leftBackButtonBase;
  /// <summary>左手：戻るボタンのコリジョン</summary>
  public GameObject leftBackBUttonImage;
  /// <summary>戻るボタンの移動量</summary>
  public float backButtonOffsetH = 20.0f;

  /// <summary>
  /// Runs the same fit as Awake; because the changes are cumulative, calling it after Awake has
  /// already fitted the objects stretches them a second time.
  /// </summary>
  public void Reset() {
    this.SetFit();
  }

  // ReSharper disable once UnusedMember.Local
  private void Awake() {
			// GameManager.Instance must already hold the screen size and target resolution when
			// this runs.
			this.SetFit ();
  }

  private void SetFit() {
    var screen = GameManager.Instance.GetScreen();
			var statusBarHeight = UIDeviceStatusBarHelper.Offset;
    // Ratios are height over width, so a larger value means a taller screen for its width.
    var defDispProportion = GameManager.Instance.targetResolution.y / GameManager.Instance.targetResolution.x;
			// The status bar height is removed first, so only the space below it counts. Example:
			// target 640x960 gives 1.5, and a 640x1136 screen with no status bar gives 1.775.
			var dispProportion = (screen.y - statusBarHeight) / screen.x;

    // Screens no taller than the target keep the authored layout unchanged.
    if (dispProportion <= defDispProportion) {
      // 広がらない
      return;
    }

    // 横縦比を計算する
    var defIphoneHeight = GameManager.Instance.targetResolution.x * defDispProportion;
    // Both heights are expressed at the target width, so their difference is in target-resolution
    // units. Continuing the example: 640 x 1.5 = 960 and 640 x 1.775 = 1136, which gives
    // extraHeight 176 and halfExtraHeight 88.
    var dispIphoneHeight = GameManager.Instance.targetResolution.x * dispProportion;
			var extraHeight = dispIphoneHeight - defIphoneHeight;
			// Half of the surplus goes to each edge: top-anchored things move up by it and
			// bottom-anchored things move down by it.
			var halfExtraHeight = extraHeight * 0.5f;

    // 全体のスプライトを拡げる
    foreach (var sliceSprite  in  SlicedSprites) {
      // Each array slot is expected to be filled; the Assert reports an empty slot under the
      // array's name before GetComponent is used on it.
      GameUtility.Assert(sliceSprite != null, TAG, "SlicedSprites");

      var sprite = sliceSprite.GetComponent<tk2dSlicedSprite>();
      var tmp = sprite.dimensions;
      // Only the height grows; the width stays as authored.
      sprite.dimensions = new Vector2(tmp.x, tmp.y + extraHeight);
    }

    // 上寄せのオブジェクトをずらす
    foreach (var topObject  in  TopObjects) {
      GameUtility.Assert(topObject != null, TAG, "TopObjects");

      var trans = topObject.transform.localPosition;
      topObject.transform.localPosition = new Vector3(trans.x, trans.y + halfExtraHeight, trans.z);
    }

    // 上寄せのオブジェクト（Camera）をずらす
    foreach (var topCameraObject in MoveUpAnchorObjects) {
      GameUtility.Assert(topCameraObject != null, TAG, "MoveUpAnchorObjects");

      var cameraObject = topCameraObject.GetComponent<tk2dCustomCameraAnchor>();
      // For these objects the tk2dCustomCameraAnchor offset is moved instead of the transform.
      cameraObject.offset = new Vector2(cameraObject.offset.x, cameraObject.offset.y + halfExtraHeight);
    }

    // 下寄せのオブジェクトをずらす
    foreach (var bottomObject  in  BottomObjects) {
      GameUtility.Assert(bottomObject != null, TAG, "BottomObjects");

      var trans = bottomObject.transform.localPosition;
      bottomObject.transform.localPosition = new Vector3(trans.x, trans.y - halfExtraHeight, trans.z);
    }

    // カメラのサイズを拡げる
    foreach (var cameraObject  in  CameraObjects) {
      GameUtility.Assert(cameraObject != null, TAG, "CameraObjects");

      var camera = cameraObject.GetComponent<tk2dCustomCamera>();
      var resolution = camera.forceResolution;
      // Raises the camera's forced resolution height by the full surplus, keeping its width.
      camera.SetForceResolution(resolution.x, resolution.y + extraHeight);
    }

    // 上寄せのカメラをずらす
    foreach (var topCameraObject  in  TopCameraObjects) {
      GameUtility.Assert(topCameraObject != null, TAG, "TopCameraObjects");

      var camera = topCameraObject.GetComponent<tk2dCustomCamera>();
      var offset = camera.offset;
      camera.SetOffset(offset.x, offset.y + halfExtraHeight);
    }

    // 下寄せのカメラをずらす
    foreach (var bottomCameraObject  in  BottomCameraObjects) {
      GameUtility.Assert(bottomCameraObject != null, TAG, "BottomCameraObjects");

      var camera = bottomCameraObject.GetComponent<tk2dCustomCamera>();
      var offset = camera.offset;
      camera.SetOffset(offset.x, offset.y - halfExtraHeight);
    }

    // ボタンのコリジョンを広げる
    foreach (var boxColliderObject  in  BoxColliderObjects) {
      GameUtility.Assert(boxColliderObject != null, TAG, "BoxColliderObjects");

      var collider = boxColliderObject.GetComponent<BoxCollider>();
      var size = collider.size;
      // Button hit areas grow by the full surplus, in step with the stretched sprites.
      collider.size = new Vector3(size.x, size.y + extraHeight, size.z);
    }

		// 上下寄せのオブジェクトをずらす
		foreach (var centerTopObject in CenterTopObjects) {
			GameUtility.Assert (centerTopObject != null, TAG, "CenterTopObjects");

			var trans = centerTopObject.transform.localPosition;
			// These objects move up by half the surplus and back down by half the status bar
			// height, which centres them in the area below the bar.
			centerTopObject.transform.localPosition = new Vector3 (trans.x, trans.y + halfExtraHeight - statusBarHeight * 0.5f, trans.z);
		}

		// 上寄せのオブジェクト（Camera）をずらす
		foreach (var topCameraObject in TopAnchorObjects) {
			GameUtility.Assert (topCameraObject != null, TAG, "TopAnchorObjects");

			var cameraObject = topCameraObject.GetComponent<tk2dCustomCameraAnchor> ();
			// Anchors in this group move down by the whole status bar height.
			cameraObject.offset = new Vector2 (cameraObject.offset.x, cameraObject.offset.y - statusBarHeight);
		}

		// 上下寄せのカメラをずらす
		foreach (var centerCameraObject in CenterCameraObjects) {
			GameUtility.Assert (centerCameraObject != null, TAG, "CenterCameraObjects");

			var camera = centerCameraObject.GetComponent<tk2dCustomCamera> ();
			var offset = camera.offset;
			// Centre-based cameras drop by half the status bar height, which matches the centre
			// shift given to CenterTopObjects.
			camera.SetOffset (offset.x, offset.y - statusBarHeight * 0.5f);
		}

    // 上寄せのオブジェクト（Camera）をずらす
    foreach (var centerCameraObject in CenterAnchorObjects) {
      GameUtility.Assert(centerCameraObject != null, TAG, "CenterAnchorObjects");

      var cameraObject = centerCameraObject.GetComponent<tk2dCustomCameraAnchor>();
      // This is the same half-status-bar shift, applied through the anchor offset.
      cameraObject.offset = new Vector2(cameraObject.offset.x, cameraObject.offset.y - statusBarHeight * 0.5f );
    }

		// adjustY uses the raw screen ratio without the status bar. It is zero at a ratio of 1.5
		// and grows by backButtonOffsetH for every 0.275 above that. Example: a ratio of 1.775
		// with the default 20 gives (0.275 x 20) / 0.275 = 20.
		var adjustY = 0.0f;
    // 端末ごとに戻るボタン下部の呼び出しポイントをずらす（4以下は初期値）
    adjustY = (((screen.y / screen.x) - 1.5f) * backButtonOffsetH) / 0.275f;

    // 戻るボタンの背景スプライトを拡げ、元の位置に中央寄せする(右手)
    if(rightBackButtonBase != null && rightBackBUttonImage != null)
    {
      // Each back-button pair is adjusted only when both its background and its collision object
      // are assigned.
      var rightBackSprite = rightBackButtonBase.GetComponent<tk2dSlicedSprite>();
      var rightBackTmp = rightBackSprite.dimensions;
      // The background grows by the surplus minus adjustY, so on taller screens it gains less
      // height than the full-screen sprites.
      rightBackSprite.dimensions = new Vector2(rightBackTmp.x, rightBackTmp.y + extraHeight - adjustY);

      var rightBackTrans = rightBackButtonBase.transform.localPosition;
			// If the sprite is centred on its position, moving it up by half the surplus plus half
			// of adjustY keeps its top edge where a full-surplus stretch would put it. Example:
			// extra 176 and adjustY 20 give height +156 and a shift of 88 + 10 = 98.
			rightBackButtonBase.transform.localPosition = new Vector3(rightBackTrans.x, rightBackTrans.y + halfExtraHeight + (adjustY * 0.5f), rightBackTrans.z);

      //戻るボタンのコリジョンを広げ、中へよせる(右手)
      var rightBackImageTrans = rightBackBUttonImage.transform.localPosition;
      // The collision object's local y is set to 0, and its box then takes the background's new
      // width and height with a depth of 1.
      rightBackBUttonImage.transform.localPosition = new Vector3(rightBackImageTrans.x, 0.0f, rightBackImageTrans.z);

      var rightBackImageCollider = rightBackBUttonImage.GetComponent<BoxCollider>();
      rightBackImageCollider.size = new Vector3(rightBackSprite.dimensions.x , rightBackSprite.dimensions.y ,1.0f);
    }

    // 戻るボタンの背景スプライトを拡げ、元の位置に中央寄せする(左手)
    if(leftBackButtonBase != null && leftBackBUttonImage != null)
    {
      var leftBackSprite = leftBackButtonBase.GetComponent<tk2dSlicedSprite>();
      var leftBackTmp = leftBackSprite.dimensions;
      // The left-hand pair gets the same sizing and placement as the right-hand pair.
      leftBackSprite.dimensions = new Vector2(leftBackTmp.x, leftBackTmp.y + extraHeight - adjustY);

      var leftBackTrans = leftBackButtonBase.transform.localPosition;
			leftBackButtonBase.transform.localPosition = new Vector3(leftBackTrans.x, leftBackTrans.y + halfExtraHeight + (adjustY * 0.5f), leftBackTrans.z);

      //戻るボタンのコリジョンを広げ、中へよせる(左手)
      var leftBackImageTrans = leftBackBUttonImage.transform.localPosition;
      leftBackBUttonImage.transform.localPosition = new Vector3(leftBackImageTrans.x, 0.0f, leftBackImageTrans.z);

      var leftBackImageCollider = leftBackBUttonImage.GetComponent<BoxCollider>();
      leftBackImageCollider.size = new Vector3(leftBackSprite.dimensions.x , leftBackSprite.dimensions.y ,1.0f);
    }
  }
}
