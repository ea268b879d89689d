/*
 * Shows the daily welcome-bonus dialog. Setup must be called after Awake and before the dialog is
 * shown: it reads the login day from the user model and fills the title, the current reward and
 * each day's cell as got, current or locked. When the dialog is shown, the handler starts the star
 * animation, the reward's pop-in and the sound, then runs Timeline. After a second, Timeline
 * stamps today's cell, reveals the next day's cell unless today is day 7, and finally enables the
 * close button.
 */
using UnityEngine;
using System.Collections;

public class WelcomeBonusDialogController : UIDialogViewController, IAnimationReceiver
{
    private const string TAG = "WelcomeBonusDialogController";
    public GameObject buttonObj;
    private tk2dUIButton button;
    public GameObject currentLabelObj;
    private tk2dTextMesh currentLabel;
    public GameObject nextLabelObj;
    private tk2dTextMesh nextLabel;
    public GameObject currentItemObj;
    private LoginBonusItemController currentItem;
    public GameObject[] nextItemsObj;
    private WelcomeBonusItemController[] nextItems;
    public GameObject mailedLabelObj;
    private UIShadowTextController mailedLabel;
    private GameObject loginStarObj;
    public AudioClip seBonusLogin;

    private int currentDay;

    private void Awake()
    {
        this.button = this.buttonObj.GetComponent<tk2dUIButton>();
        this.currentLabel = this.currentLabelObj.GetComponent<tk2dTextMesh>();
        this.nextLabel = this.nextLabelObj.GetComponent<tk2dTextMesh>();
        this.currentItem = this.currentItemObj.GetComponent<LoginBonusItemController>();
        this.nextItems = new WelcomeBonusItemController[this.nextItemsObj.Length];
        for (int i = 0; i < this.nextItemsObj.Length; i++)
        {
            this.nextItems[i] = this.nextItemsObj[i].GetComponent<WelcomeBonusItemController>();
        }

        this.mailedLabel = this.mailedLabelObj.GetComponent<UIShadowTextController>();
    }

    protected override void Start()
    {
        base.Start();

        this.loginStarObj = new GameObject();
        this.loginStarObj = MenuFactory.Instance.CreateLoginStar();
        this.loginStarObj.transform.parent = this.currentItemObj.transform.parent;
        this.loginStarObj.transform.localPosition = new Vector3(0, 0, -0.3f);
        this.loginStarObj.transform.localScale = Vector3.one;
        // Added so ReceiveMessage can forward the star's animation events to handlers registered
        // by name.
        this.loginStarObj.AddComponent<AnimationEventHandler>();
        this.loginStarObj.SetActive(false);

        AlphaAnimationController ac = this.currentItem.GetComponent<AlphaAnimationController>();
        ac.SetAlpha(0);
        this.nextLabelObj.SetActive(false);
        this.mailedLabelObj.SetActive(false);

        // The button stays disabled until the Timeline animation chain reaches its last callback.
        this.button.Disable = true;

        ShowedEvent += delegate (UIDialogViewController dialog)
        {
            this.loginStarObj.SetActive(true);
            AnimationController anim = this.loginStarObj.GetComponent<AnimationController>();
            anim.AttachReceiver(this);
            AnimationEventHandler aeh = this.loginStarObj.GetComponent<AnimationEventHandler>();

            //roll-out
            {
                ScaleController sc = this.currentItem.GetComponent<ScaleController>();
                // The scale goes 0.5 → 1.1 in 0.25 s, then to 0.95 in 0.1 s, then settles at 1 in
                // 0.02 s, each step starting from the previous step's end.
                sc.StartScaling(new Vector3(0.5f, 0.5f, 1.0f), new Vector3(1.1f, 1.1f, 1.0f), 0.25f, delegate ()
                {
                    sc.StartScaling(new Vector3(1.1f, 1.1f, 1.0f), new Vector3(0.95f, 0.95f, 1.0f), 0.1f, delegate () {
                        sc.StartScaling(new Vector3(0.95f, 0.95f, 1.0f), Vector3.one, 0.02f);
                    });
                });
            }

            anim.Play("loginstar");

            {
                AlphaAnimationController ac2 = this.currentItem.GetComponent<AlphaAnimationController>();
                ac2.StartAppear(0.25f);
            }

            // The star destroys itself when its animation raises the "clearlight_in" event.
            aeh.AddHandle("clearlight_in", delegate () {
                MenuFactory.Instance.DestroyLoginStar(anim.gameObject);
            });

            SoundManager.Instance.PlayOneShot(this.seBonusLogin);

            StartCoroutine(this.Timeline());
        };
    }

    private IEnumerator Timeline()
    {
        yield return new WaitForSeconds(1.0f);

        // currentDay is 1-based, so day 1 reads LgwItems[0].
        if (UserManager.Instance.User.LgwItems[currentDay-1].IsUnit)
        {
            this.mailedLabelObj.SetActive(true);
            this.mailedLabel.Text = StringUtility.WELCOME_BONUS_MOSTER_GET;
        }

        //　最終日
        if (currentDay == 7)
        {
            // On the last day there is no next cell to reveal, so only the stamp runs before the
            // closing text and the button.
            this.nextItems[currentDay - 1].StartGet(delegate ()
            {
                this.nextLabelObj.SetActive(true);
                this.nextLabel.text = StringUtility.WELCOME_BONUS_END;
                this.nextLabel.Commit();

                this.button.Disable = false;
            });
            yield break;
        }

        this.nextItems[currentDay - 1].StartGet(delegate ()
        {
            this.nextLabelObj.SetActive(true);
            this.nextLabel.text = StringUtility.WELCOME_BONUS_NEXT;
            this.nextLabel.Commit();

            // nextItems must have at least currentDay + 1 cells here; with day 3 it stamps cell 2
            // and reveals cell 3.
            this.nextItems[currentDay].StartReveal(delegate ()
            {
                this.button.Disable = false;
            });
        });
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void Setup()
    {
        UserModel user = UserManager.Instance.User;

        this.currentDay = user.LgwCnt;
        this.currentLabel.text = string.Format(StringUtility.WELCOME_BONUS_TITLE, this.currentDay);
        this.currentLabel.Commit();

        WelcomeBonusModel item = user.LgwItems[this.currentDay - 1];
        this.currentItem.Setup(item.bonusType, item.cnt);

        // With currentDay 3, cells 0 and 1 are shown as got, cell 2 as today's and cells 3 onwards
        // as locked.
        for (int i = 0; i < this.nextItems.Length; i++)
        {
            if (i < this.currentDay-1)
            {
                this.nextItems[i].SetupGot(user.LgwItems[i]);
            }
            else if (i == this.currentDay-1)
            {
                this.nextItems[i].Setup(user.LgwItems[i]);

            }
            else
            {
                this.nextItems[i].SetupLocked(user.LgwItems[i]);
            }
        }
    }

    /// <summary>
    /// Forwards every animation event tag to the controller's AnimationEventHandler, if it has one.
    /// </summary>
    public void ReceiveMessage(AnimationController ctrl, string tag)
    {
        AnimationEventHandler aeh = ctrl.gameObject.GetComponent<AnimationEventHandler>();
        if (aeh != null)
        {
            aeh.Dispatch(tag);
        }
    }
}
