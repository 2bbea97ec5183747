/*
 * A player with a chest ending an hour from now sends the game to the background and back. The log
 * must show three notifications scheduled on pause and all of them cancelled on resume.
 */
extern alias server;
using Xunit;
using ChestInst = server::StandInServer.ChestInst;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class NotificationsJobTests {
        readonly StandInServerFixture _server;
        public NotificationsJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheChestReadyAndComeBackNotificationsAndComingBackCancelsThem() {
            var run = new GameRun(_server);
            run.ExistingPlayer(p => {
                p.data.chests.Clear();
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 2, tier = p.data.tier, openedAfterUnixTime = _server.Players.Now + 3600 });
            });
            string output = run.Play("wait 5", "pause", "wait 1", "resume", "wait 1");
            Assert.DoesNotContain("Exception", output);
            // The chest ends 3600 s after setup, and at least the five waited seconds pass before
            // the pause, so the delay lands between 3500 and 3699 s.
            Assert.Matches(@"\[NotificationTray\] scheduled 7 in 3[56]\d\d s: ""Chest ready"" ""Your chest is unlocked\. Come and open it!""", output);
            // 259200 and 604800 seconds are three and seven days.
            Assert.Contains("[NotificationTray] scheduled 2 in 259200 s: \"We miss you\" \"Come back for another battle!\"", output);
            Assert.Contains("[NotificationTray] scheduled 3 in 604800 s: \"We miss you\"", output);
            Assert.Contains("[NotificationTray] cancelled all 3", output);
        }
    }
}
