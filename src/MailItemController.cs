/*
 * Fills one row of a mail list from a MailModel. It shows header and summary text derived from the
 * mail type, a new badge while the mail is unread, and a relative age label. The model is kept so
 * the list can get it back through GetModel.
 */
using UnityEngine;
using System;

public class MailItemController : MonoBehaviour
{
	#region INSPECTOR
	public GameObject titleObj;
	private UIShadowTextController title;
	public GameObject labelObj;
	private UIShadowTextController label;
	public GameObject newObj;
	public GameObject timeObj;
	private tk2dTextMesh timeLabel;
	#endregion

	#region PUBLIC_PROPERTIES
	public bool IsNew
	{
		set
		{
			newObj.SetActive(value);
		}
	}
	public MailModel GetModel()
	{
		return mailModel;
	}
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		title = titleObj.GetComponent<UIShadowTextController>();
		label = labelObj.GetComponent<UIShadowTextController>();
		timeLabel = timeObj.GetComponent<tk2dTextMesh>();
	}
	#endregion

	#region PUBLIC_METHOD
	public void Setup(MailModel model)
	{
		mailModel = model;

		title.Text = StringUtility.GetMailHeader(mailModel.mail.type);
		label.Text = StringUtility.GetMailSummary(mailModel.mail.type, mailModel.mail.title);
		IsNew = !model.hasRead;

		DateTime metTime = GameUtility.ParseDate(model.mail.createdAt);
		// Age is WWWManager.Instance.Now minus the parsed creation time.
		var elapsedTime = WWWManager.Instance.Now.Subtract (metTime);

		// Picks the largest unit the age has reached, truncated by the int cast. Example: 90
		// minutes gives TotalHours 1.5, which fails the hour test, so the hour text is used with
		// 1. A creation time later than Now gives a negative span and the now text.
		if (elapsedTime.TotalMinutes < 1)
		{
			timeLabel.text = StringUtility.TIME_NOW;
		}
		else if(elapsedTime.TotalHours < 1)
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_MINUTE, (int)elapsedTime.TotalMinutes);
		}
		else if(elapsedTime.TotalDays < 1)
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_HOUR, (int)elapsedTime.TotalHours);
		}
		else
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_DAY, (int)elapsedTime.TotalDays);
		}
		timeLabel.Commit();
	}
	#endregion

	#region PRIVATE_METHOD
	MailModel mailModel;
	#endregion
}
