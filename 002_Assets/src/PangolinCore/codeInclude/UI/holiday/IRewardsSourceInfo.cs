/// <summary>
/// Where shown rewards come from (a chest, a holiday tier), for the dialogs that show them.
/// </summary>
public interface IRewardsSourceInfo
{
}
