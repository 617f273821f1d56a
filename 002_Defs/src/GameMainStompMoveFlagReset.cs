/// <summary>
/// Clears the IsHitMove flag on every unit, then finishes at once.
/// </summary>
public class GameMainStompMoveFlagReset : GameMainModule
{
    protected override void DoAction()
    {
        handler.UnitRoot.ClearIsHitMoveFlagAll();
        Finish();
    }
}
