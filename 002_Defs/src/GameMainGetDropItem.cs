/// <summary>
/// Collects drop items, then waits for units to become runnable before calling Finish.
/// </summary>
public class GameMainGetDropItem : GameMainModule
{
    protected override void DoAction()
    {
        handler.DropItemRoot.GetDropItem(() =>
        {
            handler.UnitWaitToRun(() =>
            {
                Finish();
            });
        });
    }
}
