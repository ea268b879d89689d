/*
 * Shows a confirmation dialog for a ranked battle against one opponent. The bet multiplier is
 * shared through MenuManager.Instance.VsTicketBet. Setup fills in the opponent entry, the labels
 * and the callbacks, and it clamps the bet against the user's tickets. Update repaints the reward
 * explanation every frame. Button index 1 runs the yes callback and index 2 runs the
 * ticket-selection callback, both when the dialog hides.
 */
using System;
using System.Text;
using UnityEngine;

public class BattleUserDialogController : UIDialogViewController
{
		private const string TAG = "BattleUserDialogController";
		public GameObject battleMatchingItemObj;
		private BattleMatchingListItemController battleMatchingItem;
		public GameObject titleTextObj;
		private UIShadowTextController titleText;
		public GameObject explainTextObj;
		private tk2dTextMesh explainText;
		public GameObject bpTextObj;
		private tk2dTextMesh bpText;
		public GameObject yesLabelObj;
		private tk2dTextMesh yesLabel;
		public GameObject noLabelObj;
		private tk2dTextMesh noLabel;
		public GameObject betLabelObj;
		private tk2dTextMesh betLabel;
		public GameObject betCountLabelObj;
		private tk2dTextMesh betCountLabel;
		private long mailId;
		private Action whenYes;
		private Action whenTicketSelect;

		public BattleUserDialogController()
		{
		}

		private void Awake()
		{
				// These components are cached once here, and Setup and SetExplain use them, so
				// Setup must run after Awake.
				this.battleMatchingItem = this.battleMatchingItemObj.GetComponent<BattleMatchingListItemController>();
				this.titleText = this.titleTextObj.GetComponent<UIShadowTextController>();
				this.explainText = this.explainTextObj.GetComponent<tk2dTextMesh>();
				this.bpText = this.bpTextObj.GetComponent<tk2dTextMesh>();
				this.betCountLabel = this.betCountLabelObj.GetComponent<tk2dTextMesh>();
				this.yesLabel = this.yesLabelObj.GetComponent<tk2dTextMesh>();
				this.noLabel = this.noLabelObj.GetComponent<tk2dTextMesh>();
		}

		protected override void Start()
		{
				base.Start();
		}

		protected override void Update()
		{
				base.Update();
				// Repainting every frame keeps the fever countdown ticking and picks up any change
				// to the shared bet.
				this.SetExplain();
		}

		public override void Show()
		{
				base.Show();
		}

		public override void Hide()
		{
				base.Hide();
		}

		public void Setup(BattleUserModel model, string title, string yesLabel, string noLabel, Action _whenYes, Action _whenTicketSelect)
		{
				this.whenYes = _whenYes;
				this.whenTicketSelect = _whenTicketSelect;
				this.battleMatchingItem.Setup(model);
				this.SetTitle(title);
				this.SetExplain();
				this.SetYesLabel(yesLabel);
				this.SetNoLabel(noLabel);
				// The bet is clamped to the tickets the user owns and written back, so the label
				// below and each later SetExplain use the clamped value.
				MenuManager.Instance.VsTicketBet = GameUtility.ClampBetCount(MenuManager.Instance.VsTicketBet, UserManager.Instance.User.VsTicket);
				this.betCountLabel.text = StringUtility.POW + MenuManager.Instance.VsTicketBet;
				this.betCountLabel.Commit();
		}

		public void SetTitle(string title)
		{
				this.titleText.Text = title;
		}

		public void SetExplain()
		{
				// Rewards scale linearly with the bet: with Bp 30, Point 50 and a bet of 3, the
				// text receives 90 and 150.
				int bet_t = MenuManager.Instance.VsTicketBet;
				int bp_t = this.battleMatchingItem.Bp * bet_t;
				int point_t = this.battleMatchingItem.Point * bet_t;
				this.explainText.text = string.Format(StringUtility.RANKING_BATTLE_START_EXPLAIN, bp_t, point_t);
				this.explainText.Commit();
				if (GameManager.Instance.IsBpFever) {
						TimeSpan timeLeft_t = GameManager.Instance.GetBpFeverTimeLeft();
						StringBuilder sb_t = new StringBuilder();
						sb_t.Append(StringUtility.RANKING_BATTLE_START_EXPLAIN_FEVER_TMPL);
						// Minutes and Seconds are components of the TimeSpan, not totals: 2 min 5
						// s shows "2" minutes then "5" seconds, while 45 s shows only seconds.
						if (0 < timeLeft_t.Minutes) {
								sb_t.Append(timeLeft_t.Minutes);
								sb_t.Append(StringUtility.TIME_MINUTE);
						}
						sb_t.Append(timeLeft_t.Seconds);
						sb_t.Append(StringUtility.TIME_SEC);
						this.bpText.text = sb_t.ToString();
				}
				else {
						// Outside fever the line is blanked so an earlier countdown does not
						// linger.
						this.bpText.text = string.Empty;
				}
				this.bpText.Commit();
		}

		public void SetYesLabel(string label)
		{
				this.yesLabel.text = label;
				this.yesLabel.Commit();
		}

		public void SetNoLabel(string label)
		{
				this.noLabel.text = label;
				this.noLabel.Commit();
		}

		public override void ReceivedMessage(int index)
		{
				if (index == 1) {
						// The callback is attached to HidEvent rather than called directly, so it
						// runs when the dialog raises its hidden event; every index still reaches
						// base.ReceivedMessage.
						base.HidEvent += delegate(UIDialogViewController source) {
								this.whenYes();
						};
						base.ReceivedMessage(index);
				}
				else if (index == 2) {
						base.HidEvent += delegate(UIDialogViewController source) {
								this.whenTicketSelect();
						};
						base.ReceivedMessage(index);
				}
				else {
						base.ReceivedMessage(index);
				}
		}
}
