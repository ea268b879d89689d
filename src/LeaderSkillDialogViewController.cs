/*
 * Shows or hides a dialog that describes the player's leader skill. Awake caches the title,
 * comment and turn-count text components. Show fills them from the leader skill model and the
 * player's current interval, but only when the dialog goes from hidden to shown.
 */
using UnityEngine;

public class LeaderSkillDialogViewController : MonoBehaviour {

    public GameObject titleObject;
    private UIShadowTextController title;
    public GameObject commentObject;
    private tk2dTextMesh comment;
    public GameObject turnObject;
    private tk2dTextMesh turnText;
    
    private readonly string TAG = "SkillDialogViewController";
    
    void Awake() {
        this.title = this.titleObject.GetComponent<UIShadowTextController>();
        this.comment = this.commentObject.GetComponent<tk2dTextMesh>();
        turnText = turnObject.GetComponentInChildren<tk2dTextMesh>();
    }
    
    void Start () {
    }

    void Update () {
    }
    
    /// <summary>
    /// 表示
    /// </summary>
    public void Show() {
        // Returns at once when the dialog is already shown, so the texts are refreshed only on the
        // hidden-to-shown change.
        if (this.gameObject.activeSelf)
            return;
        // For an object that has never been active, Unity runs Awake during this call, so the text
        // components are cached before they are used below.
        this.gameObject.SetActive(true);
        
        LeaderSkillMasterModel model = LeaderSkillHelper.GetPlayerLeaderSkill();
        // The turn counter is hidden when there is no leader skill or its intervals value is below
        // 1.
        if (model == null || model.intervals < 1) {
            turnObject.SetActive(false);
        } else {
            turnObject.SetActive(true);
            PlayerModel player= GamePlayManager.Instance.Player;
            turnText.text = player.LeaderSkillInterval.ToString();
            // A tk2dTextMesh needs Commit after its text changes for the new text to be drawn.
            turnText.Commit();
        }
        
        if (model != null) {
            this.title.Text = model.name;
            this.comment.text = model.comment;
            this.comment.Commit();
        } else {
            // With no leader skill, the texts are cleared so that nothing from an earlier display
            // is left.
            this.title.Text = string.Empty;
            this.comment.text = string.Empty;
            this.comment.Commit();
        }
    }
    
    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide() {
        if (!this.gameObject.activeSelf)
            return;
        this.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// コメント設定
    /// </summary>
    /// <param name="msg">コメントメッセージ</param>
    private void SetComment(string msg) {
        this.comment.text = msg;
        this.comment.Commit();
    }
}
