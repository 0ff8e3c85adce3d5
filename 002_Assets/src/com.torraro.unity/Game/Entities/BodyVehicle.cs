/*
 * Declares the login connection callback contract and the player's vehicle body unlocks, which are
 * a disposable profile component.
 */
using pelvotro.pangolin.config;
using System;

public interface IConnectionProvider
{
    void Connect(LoginConfig loginConfig, System.Action<LoginResult> loginCallback);
}

public interface IPlayerBodies : IProfileComponent, IDisposable
{
    PlayerBodies.UnlockBodyResult UnlockBody(VehicleBodyConfig body, OpTypes op = OpTypes.Real);

    bool IsBodyUnlocked(VehicleBodyConfig skin);

    void LockVehicle(VehicleBodyConfig body);
}
