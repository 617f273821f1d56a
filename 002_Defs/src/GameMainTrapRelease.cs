/// <summary>
/// トラップ解除
/// </summary>
public class GameMainTrapRelease : GameMainModule
{
	/// <summary>
	/// 処理
	/// </summary>
	protected override void DoAction()
	{
		// Finish runs only from the callback, after trap release completes.
		handler.TrapRelCtl.StartTrapRelease(handler.AbilityRange, ()=>
		{
			Finish();
		});
	}
}
