/*
 * Boots the start program through BootedGame and checks that it reaches the main menu with the
 * profile named from the default answers, an account for that profile on the game's server, and
 * the startup task's finish in the log.
 */
using Pangolin.Start;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void TheStartProgramBootsAppToTheMainMenuWithAProfileLoggedInOnTheServerStandIn()
        {
            using (var game = new BootedGame("start"))
            {
                Assert.True(Program.ReachedMainMenu());
                var profile = game.App.Profile;
                Assert.Equal("Racer", profile.Name);
                Assert.Contains(game.Started.Server.Accounts, account => account.clide == profile.ServerClide);
                Assert.Contains(game.Log, line => line.StartsWith("[startup] StartupTask finished"));
            }
        }
    }
}
