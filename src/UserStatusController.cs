/*
 * Shows the user's name, level, capped coin, stone and ticket counts and attribute icon in the
 * menu header. Start draws the values without animation and registers UpdateStatus as
 * UserManager's status-updated callback, so later changes animate the counters; OnDestroy clears
 * that callback. It also wires the unread-mail badge, opens the mail tab on a mail message outside
 * the tutorial, and places tutorial arrows by the ticket and mail icons.
 */
using UnityEngine;

/// <summary>
/// ユーザーステータス
/// </summary>
public class UserStatusController : MonoBehaviour{
    public GameObject attrObj;
    private tk2dSprite attr;

    public GameObject nameLabelObj;
    private UIShadowTextController nameLabel;

    public GameObject rankLabelObj;
    private UIShadowTextController rankLabel;

    public GameObject coinLabelObj;
    private UINumberTextController coinLabel;

    public GameObject stoneLabelObj;
    private UINumberTextController stoneLabel;

    public GameObject ticketLabelObj;
    private UINumberTextController ticketLabel;

    public GameObject mailBoxNotificationObj;
    private NotificationController mailBoxNotification;


    private UserManager userManager;

    void Awake(){
        attr            = attrObj.GetComponent<tk2dSprite>();
        nameLabel       = nameLabelObj.GetComponent<UIShadowTextController>();
        rankLabel       = rankLabelObj.GetComponent<UIShadowTextController>();
        coinLabel       = coinLabelObj.GetComponent<UINumberTextController>();
        stoneLabel      = stoneLabelObj.GetComponent<UINumberTextController>();
        ticketLabel     = ticketLabelObj.GetComponent<UINumberTextController>();
        mailBoxNotification = mailBoxNotificationObj.GetComponent<NotificationController>();
    }

    void Start(){
        userManager = UserManager.Instance;
        {
            // Assigns rather than adds, so any callback set by another object is replaced and only
            // one status view gets updates.
            userManager.OnStatusUpdated = () => {
                UpdateStatus();
            };
        }
		
        SetStatus(false);

        mailBoxNotification.SetUpdater(MenuManager.Instance.GetUnreadMailCount);
    }

    void UpdateStatus(){
        SetStatus(true);
    }
	
	void SetStatus(bool animated){

        UserModel user = userManager.User;

        nameLabel.Text = user.Name;
        rankLabel.Text = user.Lv.ToString();
        
        // Counts above each maximum display as that maximum, e.g. coins past COIN_COUNT_MAX show
        // the cap.
        coinLabel.SetVal(    System.Math.Min(user.Coin,     GameUtility.COIN_COUNT_MAX),     animated);
		stoneLabel.SetVal(   System.Math.Min(user.Mstone,   GameUtility.MSTONE_COUNT_MAX),   animated);
        ticketLabel.SetVal(  System.Math.Min(user.VsTicket, GameUtility.VS_TICKET_COUNT_MAX), animated);

        // The icon sprite is looked up by the file name for the user's attribute.
        attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName(user.Attr));

    }

    void OnDestroy(){
        // Null when Start never ran, so nothing is cleared then.
        if (userManager != null){
            userManager.OnStatusUpdated = null;
        }
    }

    private void MailMessage(int index)
    {
        if (GameManager.Instance.IsPlayTutorial)
        {
            return;
        }
        
        // Finds the menu tab by the MenuTab tag; nothing happens if none exists.
        GameObject obj = GameObject.FindGameObjectWithTag("MenuTab");
        if (obj != null)
        {
            UITabController controller = obj.GetComponent<UITabController>();
            controller.GoToMailView();
        }

    }

    public void CreateVsTicketArrow()
    {
        // The arrow sits left of the ticket label on the dialog sorting layer.
        GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Left, ticketLabelObj.transform, SortingLayers.Dialog.ToString(), new Vector3(-40.0f, 12.0f, -1.0f), false);
    }


    public void CreateMailArrow()
    {
        GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Right, mailBoxNotificationObj.transform, SortingLayers.Dialog.ToString(), new Vector3(+15.0f, -12.0f, -1.0f), false);
    }
}
