/*
 * Shows a mail in one of two layouts. A reward mail hides the plain body, fills a header from the
 * mail type and fills five reward slots from JSON in the message. A plain mail hides the reward
 * part and then stretches the frame to fit the body text. The submit label and the received notice
 * depend on the bonus and received flags.
 */
using UnityEngine;

public class MailDialogController : UIDialogViewController {
	public GameObject titleTextObj;
	private UIShadowTextController titleText;
	public GameObject explainTextObj;
	private tk2dTextMesh explainText;
	public GameObject receivedObj;
	private tk2dTextMesh receivedLabel;
	public GameObject submitLabelObj;
	private tk2dTextMesh submitLabel;

	public GameObject normalRoot;
	public GameObject normalExplainLabelObj;
	private tk2dTextMesh normalExplainLabel;

	public GameObject rewardRoot;
	public GameObject gradeSpriteObj;
	public GameObject rewardTitleLabelObj;
	private tk2dTextMesh rewardTitleLabel;
	public GameObject rewardExplainLabelObj;
	private tk2dTextMesh rewardExplainLabel;
	public GameObject rewardItemRoot;
	public GameObject[] rewardSlotsObj;
	private RewardSlotItemController[] rewardSlots;

	public GameObject baseObj;
	private tk2dSlicedSprite baseSprite;
	public GameObject base2Obj;
	private tk2dSlicedSprite base2Sprite;

	public GameObject[] upperObjs;
	public GameObject[] lowerObjs;

	void Awake()
	{
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		submitLabel = submitLabelObj.GetComponent<tk2dTextMesh>();
		receivedLabel = receivedObj.GetComponent<tk2dTextMesh>();
		baseSprite = baseObj.GetComponent<tk2dSlicedSprite>();
		base2Sprite = base2Obj.GetComponent<tk2dSlicedSprite>();
	}

	protected override void Start() {
		base.Start();
	}

	/// <summary>
	/// Picks the layout from IsReward, sets the button and notice texts, and resizes plain mails
	/// last.
	/// </summary>
	public void Setup(MailModel mail)
	{
		titleText.Text = StringUtility.GetMailTitle(mail.mail.type, mail.mail.title);
		if (mail.IsReward)
		{
			normalRoot.SetActive(false);
			// Type 2 shows a grade sprite chosen by bonusId. Types 3 and 4 instead show a title
			// formatted with bonusId.
			if (mail.mail.type == 2)
			{
				rewardTitleLabelObj.SetActive(false);
				tk2dSprite grade = gradeSpriteObj.GetComponent<tk2dSprite>();
				grade.spriteId = grade.GetSpriteIdByName(GameUtility.GetClassSpriteName(mail.mail.bonusId));
			}
			else if (mail.mail.type == 3)
			{
				rewardTitleLabel = rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
				rewardTitleLabel.text = string.Format(StringUtility.MAIL_REWARD_GUILD, mail.mail.bonusId);
				rewardTitleLabel.Commit();
				gradeSpriteObj.SetActive(false);
			}
			else if (mail.mail.type == 4)
			{
				rewardTitleLabel = rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
				rewardTitleLabel.text = string.Format(StringUtility.MAIL_REWARD_RANKING, mail.mail.bonusId);
				rewardTitleLabel.Commit();
				gradeSpriteObj.SetActive(false);
			}
			// The reward list is parsed from the message body. Exactly five slots are filled, so
			// rewardSlotsObj needs at least five entries.
			MailClassRewardData data = JSONSerializer.Deserialize<MailClassRewardData>(mail.mail.msg);
			rewardSlots = new RewardSlotItemController[rewardSlotsObj.Length];
			int count = data.Count;
			for (int i = 0; i < rewardSlotsObj.Length; i++)
			{
				rewardSlots[i] = rewardSlotsObj[i].GetComponent<RewardSlotItemController>();
			}
			rewardSlots[0].Setup((GameUtility.RewardType)data.re1Type, data.re1Id, data.re1Cnt);
			rewardSlots[1].Setup((GameUtility.RewardType)data.re2Type, data.re2Id, data.re2Cnt);
			rewardSlots[2].Setup((GameUtility.RewardType)data.re3Type, data.re3Id, data.re3Cnt);
			rewardSlots[3].Setup((GameUtility.RewardType)data.re4Type, data.re4Id, data.re4Cnt);
			rewardSlots[4].Setup((GameUtility.RewardType)data.re5Type, data.re5Id, data.re5Cnt);
			// Shifts the slot row right 40 units per unused slot, e.g. a count of 3 moves it 80,
			// to keep the used slots centered.
			rewardItemRoot.transform.localPosition = new Vector3(40f * (5 - count), 0f, 0f);

			rewardExplainLabel = rewardExplainLabelObj.GetComponent<tk2dTextMesh>();
			// The body is built with an empty message because msg holds the reward JSON here.
			rewardExplainLabel.text = StringUtility.GetMailBody(mail.mail.type, string.Empty);
			rewardExplainLabel.Commit();
		}
		else
		{
			rewardRoot.SetActive(false);
			normalExplainLabel = normalExplainLabelObj.GetComponent<tk2dTextMesh>();
			normalExplainLabel.text = StringUtility.GetMailBody(mail.mail.type, mail.mail.msg);
			normalExplainLabel.Commit();
		}

		if (mail.HasBonus && !mail.HasReceived) {
			submitLabel.text = StringUtility.MAIL_REWARD_GET;
		} else {
			submitLabel.text = StringUtility.CONFIRM;
		}
		submitLabel.Commit();

		// The notice is shown only for a bonus mail already received, and its wording depends on
		// expiry.
		if (mail.HasBonus)
		{
			if (mail.HasReceived)
			{
				receivedObj.SetActive(true);
				if (mail.Expired)
				{
					receivedLabel.text = StringUtility.MAIL_REWARD_NOTICE_EXPIRED;
				}
				else
				{
					receivedLabel.text = StringUtility.MAIL_REWARD_NOTICE_RECEIVED;
				}
				receivedLabel.Commit();
			}
			else
			{
				receivedObj.SetActive(false);
			}
		}
		else
		{
			receivedObj.SetActive(false);
		}

		if (!mail.IsReward)
		{
			// height is one line measured with "W". mul converts the body's height into lines and
			// subtracts 4, so a 6-line body gives 2 and a 3-line body gives -1.
			float height = -normalExplainLabel.GetMeshDimensionsForString("W").y;
			Vector2 diff = normalExplainLabel.GetMeshDimensionsForString(normalExplainLabel.FormatText(normalExplainLabel.text));
			float mul = -diff.y / height;
			mul -= 4;

			// The frames grow or shrink by mul lines relative to their current size.
			baseSprite.dimensions = baseSprite.dimensions + new Vector2(0f, height * mul);
			base2Sprite.dimensions = base2Sprite.dimensions + new Vector2(0f, height * mul);

			// Upper objects move up, and lower objects move down, by half the change, keeping the
			// layout centered.
			foreach (GameObject obj in upperObjs)
			{
				obj.transform.localPosition += new Vector3(0f, height * mul / 2, 0f);
			}
			foreach (GameObject obj in lowerObjs)
			{
				obj.transform.localPosition -= new Vector3(0f, height * mul / 2, 0f);
			}
		}
	}
}
