/*
 * Tells the player that new cognomens or emblems were earned: Setup writes the message from two
 * flags and Start labels the back and user-info buttons.
 */
using UnityEngine;
using System;
using System.Text;

public class UpdateUserInfoDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh buttonNo;
		[SerializeField]
		public tk2dTextMesh buttonGoTouserInfo;

		public void Setup()
		{
			UnityUtility.SetText(this.buttonNo, StringUtility.BACK);
			UnityUtility.SetText(this.buttonGoTouserInfo, StringUtility.UserInfo.GoToUserInfo);
		}
	}
	[SerializeField]
	private TextLabel textLabel;

	[SerializeField]
	private tk2dTextMesh explain;

	#region MonoBehaviour functions

	protected override void Start()
	{
		base.Start();

		this.textLabel.Setup();
	}

	#endregion

	public void Setup(bool updateCogs, bool updateEmbs)
	{
		StringBuilder st = new StringBuilder ();

		if (updateCogs)
		{
			st.Append (StringUtility.UserInfo.Cognomen.GET_NEW);
		}
		// With both flags the emblem line goes on a new line after the cognomen line; with neither
		// the explanation is left empty.
		if (updateEmbs)
		{
			if (0 < st.Length)
			{
				st.AppendFormat("\n{0}", StringUtility.UserInfo.Emblem.GET_NEW);
			}
			else
			{
				st.Append (StringUtility.UserInfo.Emblem.GET_NEW);
			}
		}

		this.explain.text = st.ToString ();
		this.explain.Commit ();
	}
}
