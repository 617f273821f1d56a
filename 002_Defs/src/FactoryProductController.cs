/// <summary>
/// Abstract Unity component holding a stack flag that subclasses reset to false through the
/// protected Initialize.
/// </summary>
public abstract class FactoryProductController : UnityEngine.MonoBehaviour
{
    private bool stackObject;

    protected FactoryProductController() { }

    public bool StackObject { get => stackObject; set => stackObject = value; }

    protected void Initialize()
    {
        stackObject = false;
    }
}
