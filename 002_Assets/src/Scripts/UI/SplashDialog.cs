/// <summary>
/// Dialog with no members of its own; all of its behaviour comes from BaseDialog.
/// </summary>
public class SplashDialog : BaseDialog
{
}
