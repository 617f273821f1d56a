using UnityEngine;

/// <summary>
/// Shows one mail row: a header and summary from the mail type and title, how long ago the mail was
/// created, and a status icon. The icon is shown for unread mail or for a bonus that has not been
/// received, and unread takes priority. Awake caches the components from the public objects, so it
/// must run before Setup.
/// </summary>
public class MailItemController : MonoBehaviour
{
	public GameObject titleObj;

	private UIShadowTextController title;

	public GameObject labelObj;

	private UIShadowTextController label;

	public GameObject iconObj;

	private tk2dSprite icon;

	public GameObject timeObj;

	private tk2dTextMesh timeLabel;

	private MailModel mailModel;

	private bool isNew;

	private bool isNoReceive;

	public bool IsNew
	{
		get
		{
			return isNew;
		}
		set
		{
			isNew = value;
			// Every set refreshes the icon, so clearing the new flag can switch the icon to the
			// unreceived state.
			SetIcon();
		}
	}

	public bool IsNoReceive
	{
		set
		{
			// The flag is stored only for mail that has a bonus. For other mail a set only
			// refreshes the icon, so isNoReceive keeps its old value.
			if (mailModel != null && mailModel.HasBonus)
			{
				isNoReceive = value;
			}
			SetIcon();
		}
	}

	private void SetIcon()
	{
		// With neither flag set the icon object is hidden.
		if (!isNew && !isNoReceive)
		{
			UnityUtility.Deactive(iconObj);
			return;
		}
		UnityUtility.Active(iconObj);
		if (isNew)
		{
			icon.SetSprite("mhd_f_new");
		}
		else if (isNoReceive)
		{
			icon.SetSprite("meo_rogo02");
		}
	}

	public MailModel GetModel()
	{
		return mailModel;
	}

	private void Awake()
	{
		title = titleObj.GetComponent<UIShadowTextController>();
		label = labelObj.GetComponent<UIShadowTextController>();
		timeLabel = timeObj.GetComponent<tk2dTextMesh>();
		icon = iconObj.GetComponent<tk2dSprite>();
	}

	public void Setup(MailModel model)
	{
		mailModel = model;
		title.Text = StringUtility.Mail.GetHeader(mailModel.mail.type);
		label.Text = StringUtility.Mail.GetSummary(mailModel.mail.type, mailModel.mail.title);
		IsNew = !model.HasRead;
		if (model.HasBonus)
		{
			// Mail without a bonus never touches the unreceived flag here.
			IsNoReceive = !model.HasReceived;
		}
		System.DateTime date = GameUtility.ParseDate(model.mail.createdAt);
		// The age is measured against the server time from WWWManager.
		System.TimeSpan timeSpan = WWWManager.Instance.Now.Subtract(date);
		// Ages fall into the first bucket that fits, with whole units truncated: 30 seconds gives
		// the now text, 90 minutes gives 1 hour, and 2.9 days gives 2 days.
		if (timeSpan.TotalMinutes < 1.0)
		{
			timeLabel.text = StringUtility.TIME_NOW;
		}
		else if (timeSpan.TotalHours < 1.0)
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_MINUTE, UnityUtility.NumString((int)timeSpan.TotalMinutes));
		}
		else if (timeSpan.TotalDays < 1.0)
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_HOUR, UnityUtility.NumString((int)timeSpan.TotalHours));
		}
		else
		{
			timeLabel.text = string.Format(StringUtility.TIME_WITHIN_DAY, UnityUtility.NumString((int)timeSpan.TotalDays));
		}
		// Commit applies the new text to the text mesh.
		timeLabel.Commit();
	}
}
