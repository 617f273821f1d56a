/// <summary>
/// Dialog type that adds no members to UIDialogViewController.
/// </summary>
public class InvisibleDialogController : UIDialogViewController
{
}
