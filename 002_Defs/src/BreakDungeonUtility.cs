/// <summary>
/// Reports auto play as available only while no tutorial is running.
/// </summary>
public static class BreakDungeonUtility
{
    public static bool AutoPlayAvailable()
    {
        return !GameManager.Instance.IsPlayTutorial;
    }
}
