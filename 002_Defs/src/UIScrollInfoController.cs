/*
 * Shows a generic message model in the info bar. Setup must run before IsValid, GetMsg or GetUrl,
 * since they read the model. The entry is valid while the server time lies within the model's
 * begin and end, supplies the model's url, and ends after the shared wait time or when it
 * disappears.
 */
using UnityEngine;

public class UIScrollInfoController : IScrollInfo
{
	private ScrollInfoModel model;
	private bool isEnd;
	private float counter;

	public UIScrollInfoController()
	{
	}

	public void Setup(ScrollInfoModel _model)
	{
		model = _model;
		isEnd = false;
		counter = 0.0f;
	}

	public void OnInitialize()
	{
		isEnd = false;
		counter = 0.0f;
	}

	public void OnAppear( bool _isScroll ){}

	public void OnUpdate()
	{
		if (GameUtility.INFOMATION_BAR_WAIT_TIME <= counter)
		{
			isEnd = true;
		}
		else
		{
			counter += Time.deltaTime;
		}
	}

	public void OnDisappear()
	{
		isEnd = true;
	}

	public bool IsValid()
	{
		return GameUtility.IsInPeriod(model.beginAt , model.endAt , WWWManager.Instance.Now);
	}

	public bool IsEnd()
	{
		return isEnd;
	}

	public string GetMsg()
	{
		return model.msg;
	}

	public string GetUrl()
	{
		return model.url;
	}

	public bool IsTicker()
	{
		return false;
	}
}
