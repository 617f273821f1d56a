/*
 * Shows one server ticker in the info bar. Setup formats the ticker master's content template with
 * the request's four parameters and records its uid. OnUpdate then adds frame time until the
 * shared wait time is reached. At that point the entry ends, becomes invalid, and stores the uid
 * as the last-read ticker id.
 */
using System.Text;
using UnityEngine;

public class UICoopMapTickerScrollInfoController : IScrollInfo
{
	private bool m_isEnd;
	private float m_counter;
	private ulong m_uid;
	private StringBuilder m_msg = new StringBuilder(128);
	/// <summary>
	/// OnInitialize never resets this, so once an instance expires it stays invalid.
	/// </summary>
	private bool m_valid = true;

	public UICoopMapTickerScrollInfoController()
	{
	}

	public void Setup(UIInfoBarController.TickerReqMdl _mdl)
	{
		// メッセージを組み立てる
		UITickerController.eType tickerType = UITickerController.GetType(_mdl.m_ticker_id);
		MpTickerMasterModel model = UITickerController.GetMdl(tickerType);
		m_msg.Length = 0;
		m_msg.Append(string.Format(model.content, _mdl.m_prm0, _mdl.m_prm1, _mdl.m_prm2, _mdl.m_prm3));

		m_uid = _mdl.m_uid;
	}

	public void OnInitialize()
	{
		m_isEnd = false;
		m_counter = 0.0f;
	}

	public void OnAppear(bool isScroll) { }

	public void OnUpdate()
	{
		if (GameUtility.INFOMATION_BAR_WAIT_TIME <= m_counter)
		{
			m_isEnd = true;
			m_valid = false;
			// A uid of 0 is skipped, leaving the last-read ticker id unchanged.
			if (MpManager.Instance != null && m_uid != 0) MpManager.Instance.lastread_ticker_id = m_uid;
		}
		else
		{
			m_counter += Time.deltaTime;
		}
	}

	public void OnDisappear() { }

	public bool IsValid()
	{
		return m_valid;
	}

	public bool IsEnd()
	{
		return m_isEnd;
	}

	public string GetMsg()
	{
		return m_msg.ToString();
	}

	public string GetUrl()
	{
		return null;
	}

	public bool IsTicker()
	{
		return true;
	}
}
