/*
 * Drives the player's alliance features through the booted game, using the asynchronous Start…
 * calls. Each call takes a success callback and an error handle, and the test then steps frames
 * until the callback has filled a local value. The helpers wrap that call-and-wait pattern for
 * creating an alliance and listing its members, and for waiting until a dialog is on screen. Fail
 * is the error handle wherever a test expects success, so any server error ends the test with the
 * code and message. Dialog tests click buttons by calling OnPointerClick directly and set input
 * text through the field's setter.
 */
using System.Collections.Generic;
using System.Linq;
using Pangolin.Server;
using Pangolin.Tests.Support;
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.alliances.rpc;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui.alliance;
using pelvotro.pangolin.ui.alliances;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests.Alliances
{
    // The player's alliance (PlayerAlliance, as the alliance screens call it) in the booted game, against the
    // game-server stand-in; a second player is a second device booted on the same server, and a restart of a device
    // boots it again on its own data.
    public class AllianceTests
    {
        /// <summary>
        /// Shortcut to the profile's alliance object, which every test drives.
        /// </summary>
        static PlayerAlliance Alliance(BootedGame game) { return game.App.Profile.Alliance; }

        /// <summary>
        /// Sends the name, the given type and a custom logo, then steps until the success callback
        /// hands back the created alliance; the assertion fails if that takes more than 200 frames.
        /// </summary>
        static Alliance Create(BootedGame game, string name, AllianceType type)
        {
            Alliance created = null;
            var data = new AllianceDataTO { name = name, customData = new PangolinAllianceDataTO { logo = "logo-wolf" } };
            Alliance(game).StartCreateAlliance(data, type, alliance => created = alliance, Fail);
            Assert.True(game.Step(() => created != null, 200));
            return created;
        }

        static List<AllianceMember> Members(BootedGame game, Alliance alliance)
        {
            // Left null until the callback runs, so a non-null value is the signal that the
            // command finished.
            IList<AllianceMember> members = null;
            Alliance(game).StartGetAllianceMembers(alliance, got => members = got, Fail);
            Assert.True(game.Step(() => members != null, 200));
            // ToList copies the member list, so the caller can compare it without holding the list
            // the callback returned.
            return members.ToList();
        }

        /// <summary>
        /// Matches the error-handle shape (code, message) → bool; Assert.Fail throws, so the return
        /// is there only to satisfy that shape.
        /// </summary>
        static bool Fail(int code, string message)
        {
            Assert.Fail("alliance command failed: " + code + " " + message);
            return true;
        }

        [Fact]
        public void ACreatedAllianceIsThePlayersWithThePlayerAsItsLeader()
        {
            using (var game = new BootedGame("alliance-create"))
            {
                Alliance created = Create(game, "Night Riders", AllianceType.Closed);

                AllianceMember me = null;
                Alliance(game).StartGetMyAllianceMember(member => me = member, Fail);
                Assert.True(game.Step(() => me != null, 200));

                Assert.Same(created, Alliance(game).MyAlliance);
                Assert.Equal(("Night Riders", AllianceType.Closed, "logo-wolf"), (created.Data.name, created.Type, created.CustomData.logo));
                // The creator is checked as the leader, with the profile's server id and the
                // booted player's name.
                Assert.Equal((created.Id, game.App.Profile.ServerClide, "Racer", AllianceRole.Leader), (me.AllianceId, me.Clide, me.Name, me.Role));
            }
        }

        [Fact]
        public void AJoinRequestTheLeaderAcceptsShowsInTheMemberListAndCannotBeAcceptedTwice()
        {
            // Both devices are booted against this one server, so an alliance created on one can
            // be found and joined from the other.
            using (var server = GameServer.Start(0))
            {
                // The leader's device is disposed right after creating; its data is booted again
                // later with newDevice: false.
                using (var leader = new BootedGame("alliance-leader", server))
                    Create(leader, "Night Riders", AllianceType.Closed);

                // The name in answers is the one the leader later reads on the membership request.
                using (var applicant = new BootedGame("alliance-applicant", server, answers: "y\nBodhi\n"))
                {
                    // Opening the not-in-alliance dialog first keeps it on screen, so its
                    // pending-request list can be checked at the end.
                    var notIn = Shown<NotInAllianceDialog>(applicant, ((MainMenu)applicant.App.RootUI.Dialogs.CurrentDialog).OnAllianceButtonPressed);
                    Alliance[] found = null;
                    // A lowercase part of the name still finds the alliance; Single() also
                    // requires that exactly one alliance matches.
                    Alliance(applicant).StartFindAlliances("night", alliances => found = alliances, Fail);
                    Assert.True(applicant.Step(() => found != null, 200));
                    var results = new List<JoinAllianceResult>();
                    Alliance(applicant).StartJoinAlliance(found.Single(), results.Add, Fail);
                    Assert.True(applicant.Step(() => results.Count > 0, 200));

                    // A closed alliance turns a join into a request, so the applicant is not a
                    // member yet.
                    Assert.Equal(JoinAllianceResult.REQUESTED_TO_JOIN, results[0]);
                    Assert.Equal(found[0].Id, Alliance(applicant).RequestedAlliance.Id);

                    // Cancelled and asked again: the alliance screen shows the one pending request.
                    bool cancelled = false;
                    Alliance(applicant).StartCancelAllianceRequest(found.Single(), () => cancelled = true, Fail);
                    Assert.True(applicant.Step(() => cancelled, 200));
                    Alliance(applicant).StartJoinAlliance(found.Single(), results.Add, Fail);
                    Assert.True(applicant.Step(() => results.Count > 1, 200));
                    // Ten extra frames let the dialog refresh. A single entry shows that the
                    // cancelled request left nothing behind next to the new one.
                    applicant.Step(() => false, 10);
                    Assert.Equal(1, notIn.transform.Find("pendingRequestContent").childCount);
                }

                // The leader's device, restarted: the sync gives back the alliance she leads.
                using (var leader = new BootedGame("alliance-leader", server, newDevice: false))
                {
                    // Read without any call: the boot's sync has already filled MyAlliance.
                    Alliance mine = Alliance(leader).MyAlliance;
                    Assert.Equal("Night Riders", mine.Data.name);
                    IAlliance withRequests = null;
                    Alliance(leader).StartGetAllianceRequests(mine, null, alliance => withRequests = alliance, Fail);
                    Assert.True(leader.Step(() => withRequests != null, 200));
                    // Cast to the concrete request type to read the requester's name and state.
                    var request = (AllianceMembershipRequest)withRequests.GetMembershipRequests().Single();
                    Assert.Equal(("Bodhi", AllianceMembershipRequestState.Pending), (request.Name, request.State));

                    bool accepted = false;
                    Alliance(leader).StartAcceptAllianceRequest(request, () => accepted = true, Fail);
                    Assert.True(leader.Step(() => accepted, 200));
                    // Members come back with the leader first and the accepted applicant after.
                    Assert.Equal(new[] { "Racer", "Bodhi" }, Members(leader, mine).Select(member => member.Name));

                    // Accepting it again is refused by the server: the caller's error handle hears of it.
                    var errors = new List<string>();
                    // This handle returns true after recording the message. The success callback
                    // fails the test, because a second accept must not succeed.
                    Alliance(leader).StartAcceptAllianceRequest(request, () => Assert.Fail("accepted twice"), (code, message) => { errors.Add(message); return true; });
                    Assert.True(leader.Step(() => errors.Count > 0, 200));
                    Assert.Equal(new[] { "no such member or request" }, errors);
                }
            }
        }

        // Runs what the player did, then frames until the screen is up and started.
        static T Shown<T>(BootedGame game, System.Action tap) where T : Component
        {
            tap();
            T shown = null;
            // Polls for up to 300 frames until FindObjectOfType sees the dialog. The 30 frames
            // after that give it time to run its startup.
            Assert.True(game.Step(() => (shown = Object.FindObjectOfType<T>()) != null, 300));
            game.Step(() => false, 30);
            return shown;
        }

        [Fact]
        public void ARequestOnlyAllianceMadeOnTheCreateDialogTakesARequestTheLeaderAcceptsOnTheRequestsScreen()
        {
            using (var game = new BootedGame("alliance-by-request"))
            {
                var menu = (MainMenu)game.App.RootUI.Dialogs.CurrentDialog;
                // The create dialog can be reached only through the not-in-alliance dialog, so the
                // two Shown calls are nested.
                var create = Shown<CreateAllianceDialog>(game, Shown<NotInAllianceDialog>(game, menu.OnAllianceButtonPressed).ClickCreateAlliance);
                // Clicking the by-request option directly; Button raises onClick only while it is
                // active and interactable. The type asserted below comes from this choice.
                create.transform.Find("allianceTypeRadioGroup/byrequest").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
                // The text setter cuts the value to the character limit and raises onValueChanged,
                // as typing would.
                create.transform.Find("nameInput").GetComponent<InputField>().text = "Night Riders";
                var inAlliance = Shown<InAllianceDialog>(game, create.ClickCreateAlliance);
                Alliance mine = Alliance(game).MyAlliance;
                Assert.Equal(AllianceType.OnRequest, mine.Type);

                // A second device asks to join.
                var applicant = new OtherPlayer(game);
                // The request comes from another device, so this player's open dialog does not
                // know about it yet.
                applicant.Run(new pelvotro.pangolin.alliances.JoinAllianceRequestCommand(mine, new AllianceMember { Name = "Bodhi" }, null, Fail));
                inAlliance.Close();
                // Unity's overloaded == makes a destroyed component equal null, so this waits for
                // the dialog to be gone. Reopening it then shows the new request.
                Assert.True(game.Step(() => inAlliance == null, 60));
                inAlliance = Shown<InAllianceDialog>(game, menu.OnAllianceButtonPressed);
                // The join-requests button is expected to be visible now that a request is
                // pending.
                Assert.True(inAlliance.transform.Find("allianceJoinRequestsButton").gameObject.activeSelf);
                var requests = Shown<AllianceJoinRequestsDialog>(game, inAlliance.ClickShowAllianceJoinRequests);
                var request = requests.GetComponentsInChildren<AllianceMemberInfo>().Single();
                Assert.Equal("Bodhi", request.MembershipRequest.Name);

                request.ClickJoinRequestAccepted();

                // The dialog's acceptedSomeone flag marks the accept as finished; only then is the
                // member list read.
                Assert.True(game.Step(() => requests.acceptedSomeone, 200));
                Assert.Equal(new[] { "Racer", "Bodhi" }, Members(game, mine).Select(member => member.Name));
                // A failure raised inside a UI callback could show only as a log line, so the log
                // is also checked for exceptions.
                Assert.DoesNotContain(game.Log, line => line.Contains("Exception: "));
            }
        }

        [Fact]
        public void LeavingLeavesThePlayerWithoutAnAlliance()
        {
            using (var game = new BootedGame("alliance-leave"))
            {
                Alliance created = Create(game, "Open Road", AllianceType.Public);
                var left = new List<AllianceLeft>();
                // Records every AllianceLeft event raised on the profile's bus.
                game.App.Profile.EventBus.AddListener<AllianceLeft>(left.Add);

                bool done = false;
                Alliance(game).StartLeaveAlliance(() => done = true, Fail);
                Assert.True(game.Step(() => done, 200));

                Assert.Null(Alliance(game).MyAlliance);
                // The event carries the very alliance object that was created.
                Assert.Same(created, left.Single().alliance);
                Alliance[] found = null;
                Alliance(game).StartFindAlliances("open road", alliances => found = alliances, Fail);
                Assert.True(game.Step(() => found != null, 200));
                // After its only member left, a search for the alliance's name returns nothing.
                Assert.Empty(found);
            }
        }

        [Fact]
        public void AFailingCommandReachesTheCallersErrorHandle()
        {
            using (var game = new BootedGame("alliance-error"))
            {
                var errors = new List<string>();
                Alliance(game).StartGetAlliance("no-such-alliance", alliance => Assert.Fail("got an alliance"), (code, message) =>
                {
                    errors.Add(code + " " + message);
                    return true;
                });

                Assert.True(game.Step(() => errors.Count > 0, 200));
                // The expected entry is the numeric ERROR status followed by the server's message.
                Assert.Equal(new[] { (int)pelvotro.rpc.userservice.ReqRepStatus.ERROR + " no such alliance" }, errors);
            }
        }
    }
}
