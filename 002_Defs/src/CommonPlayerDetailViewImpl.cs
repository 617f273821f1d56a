/// <summary>
/// Base class supplying per-screen behaviour to CommonPlayerDetailViewController; only
/// GetPlayerModel must be implemented, and every other hook does nothing by default.
/// </summary>
public abstract class CommonPlayerDetailViewImpl
{
	protected CommonPlayerDetailViewController view;

	public void Initialize(CommonPlayerDetailViewController view_)
	{
		view = view_;
	}

	public virtual void OnInitialize(){}
	public virtual void OnCreateHeader(ContentsHeaderViewController headerView){}
	public abstract CommonPlayerModel GetPlayerModel();
	public virtual void OnChange(){}
}
