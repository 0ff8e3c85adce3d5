/// <summary>
/// Marks a dialog that shows rewards in place of the usual chest reward dialog.
/// </summary>
public interface IRewardInterceptDialog
{
}
