/// <summary>
/// Server response wrapper whose vals carry the reward master model.
/// </summary>
[System.Serializable]
public class MpEventRewardMasterResponse : WWWModel
{
	public MpEventRewardMasterModel vals;
}
