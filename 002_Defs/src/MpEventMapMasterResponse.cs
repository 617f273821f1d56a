/// <summary>
/// Server response wrapper whose vals carry the event map master model.
/// </summary>
[System.Serializable]
public class MpEventMapMasterResponse : WWWModel
{
	public MpEventMapMasterModel vals;
}
