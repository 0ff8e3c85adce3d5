/*
 * Declares the notification queue contract (register, clear, enqueue, finish) and the show call
 * for the chest reward dialog.
 */
using pelvotro.pangolin.config;

public interface INotifications
{
    void Register();

    void ClearNotifications();

    void EnqueueNotification(NotificationParameters notification);

    void FinishedAddingNotifications();
}

public interface IChestRewardDialog
{
    void Show(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton);
}
