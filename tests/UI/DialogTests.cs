/*
 * Drives the game's dialogs on the RootUI of a booted game while the main menu is showing. Dialog
 * prefabs are built in code with short transition animations. Buttons are pressed by calling their
 * pointer-click handlers directly, and each test steps the frame loop so that transitions can run.
 * The tests cover opening and closing through transitions, BasicDialog's buttons and message
 * queue, closing every dialog, the terms dialog's links during boot, and a transition with more
 * than one holder. Each test boots under its own name and so uses its own data folder.
 */
using System.Collections.Generic;
using Pangolin.Tests.Support;
using pelvotro.pangolin.ui;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests.UI
{
    // The game's dialogs on the RootUI App.Start built, with the main menu up: BaseDialog, BasicDialog (shown at once
    // and queued on App's sequence) and the screen transitions.
    public class DialogTests
    {
        // A dialog prefab whose opening and closing animations last a few frames (0.1 s at the stand-in's 30 frames a second).
        static BaseDialog Prefab(string name, SABaseDialog.QueueBehaviours queue = SABaseDialog.QueueBehaviours.QueueCurrent)
        {
            // Set inside the CreatePrefab callback, which adds the component to the new object,
            // and returned afterwards.
            BaseDialog dialog = null;
            Resources.CreatePrefab(name, go =>
            {
                dialog = go.AddComponent<BaseDialog>();
                // QueueCurrent is the default. The close-all test passes QueueHideCurrent for its
                // shop dialog.
                dialog.QueueBehaviour = queue;
                // The same kind of animation is used both ways, so opening and closing each last
                // its delay.
                dialog.TransitionIn = Animation(go);
                dialog.TransitionOut = Animation(go);
            });
            return dialog;
        }

        static UIAnimSequence Animation(GameObject go)
        {
            var anim = go.AddComponent<UIAnimSequence>();
            anim.ActivationStyle = UIAnimSequence.ActivationStyles.None;
            // At 30 frames a second, 0.1 s is about 3 frames, which is why the tests allow up to
            // 10 frames for a transition.
            anim.Delay = 0.1f;
            return anim;
        }

        // The message dialog's buttons, copies of its button prefab, in the order given.
        static void Tap(BasicDialog dialog, int button)
        {
            // GetComponentsInChildren returns the Buttons in hierarchy order. An event built on
            // the current EventSystem is enough for the click handler.
            dialog.GetComponentsInChildren<Button>()[button].OnPointerClick(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void ADialogAddedToTheRootUIOpensClosesThroughItsTransitionAndReportsClosed()
        {
            using (var game = new BootedGame("dialog"))
            {
                var root = game.App.RootUI;
                var menu = root.Dialogs.CurrentDialog;
                var heard = new List<string>();

                var dialog = root.AddDialogPrefab(Prefab("Options"));
                dialog.Closed += d => heard.Add("closed " + d.name);
                // One frame lets the dialog start its opening transition.
                game.Step(() => false, 1);
                Assert.Same(dialog, root.Dialogs.CurrentDialog);
                Assert.Same(root, dialog.RootUI);
                Assert.Same(root.DialogLayer, dialog.transform.parent);
                Assert.True(dialog.IsTransitioning);
                // Ten frames leave room for the roughly three the animation needs.
                Assert.True(game.Step(() => !dialog.IsTransitioning, 10));

                dialog.Close();
                // A second Close on a dialog that is already closing must not report Closed again,
                // as the single entry checked below shows.
                dialog.Close();
                Assert.True(dialog.IsClosed);
                Assert.True(dialog.IsTransitioning);
                game.Step(() => false, 1);
                // Unity's == treats a destroyed object as null. After one frame the dialog still
                // exists because its closing animation is still running.
                Assert.True(dialog != null);
                Assert.True(game.Step(() => dialog == null, 10));

                // The name is the instantiated copy's, to which Unity adds "(Clone)".
                Assert.Equal(new[] { "closed Options(Clone)" }, heard);
                // Closing the only dialog on top brings back the menu that was current before it.
                Assert.Same(menu, root.Dialogs.CurrentDialog);
            }
        }

        [Fact]
        public void ABasicDialogsButtonsCallBackTheirActionsAndTheCloseButtonClosesIt()
        {
            using (var game = new BootedGame("basicdialog"))
            {
                var pressed = new List<string>();
                // Help is a plain button. Only Leave is marked IsClose.
                BasicDialog.Show(game.App.CoroutineRunner, "Leave the race?", false,
                    new BasicDialog.Button { Text = "Help", Action = () => pressed.Add("help") },
                    new BasicDialog.Button { Text = "Leave", IsClose = true, Action = () => pressed.Add("leave") });
                var dialog = game.App.RootUI.Dialogs.CurrentDialog as BasicDialog;
                Assert.NotNull(dialog);

                Tap(dialog, 0);
                // A button that is not a close button calls its action but leaves the dialog open.
                Assert.False(dialog.IsClosed);
                Tap(dialog, 1);

                Assert.Equal(new[] { "help", "leave" }, pressed);
                Assert.True(dialog.IsClosed);
            }
        }

        [Fact]
        public void QueuedMessagesShowOneAfterAnotherAndTheMenuComesBackAfterTheLast()
        {
            using (var game = new BootedGame("dialogqueue"))
            {
                var root = game.App.RootUI;
                var menu = root.Dialogs.CurrentDialog;
                // Both messages are queued on App's sequence. Only the first is shown while it is
                // open, so a single BasicDialog exists.
                BasicDialog.AppendSequence("Purchase failed");
                BasicDialog.AppendSequence("Try again later");
                var first = Shown(game);
                Assert.NotNull(first);
                Assert.Single(Object.FindObjectsOfType<BasicDialog>());

                // Closing through the escape path also moves the queue on to the next message.
                first.CloseFromEscKey();
                var second = Shown(game, first);

                Assert.NotNull(second);
                // By the time the second message shows, the first dialog has been destroyed.
                Assert.True(first == null);
                second.Close();
                Assert.True(game.Step(() => root.Dialogs.CurrentDialog == menu, 10));
                // The menu's object is active again, not only current.
                Assert.True(menu.gameObject.activeSelf);
            }
        }

        static BasicDialog Shown(BootedGame game, BasicDialog after = null)
        {
            BasicDialog shown = null;
            // Reassigns shown on every check and stops once a BasicDialog other than after is on
            // top. If ten frames pass first, shown may still hold after, or null when the top
            // dialog is not a BasicDialog.
            game.Step(() => (shown = game.App.RootUI.Dialogs.CurrentDialog as BasicDialog) != null && shown != after, 10);
            // A wait that ran out on the same dialog returns null, so callers can assert NotNull.
            return shown == after ? null : shown;
        }

        [Fact]
        public void TheTermsDialogsLinksOpenTheTermsAndThePrivacyPolicy()
        {
            // Before answering (the start program answers at the frame's update), the player taps both links of the dialog.
            var opened = new List<string>();
            // Runs at every late update during boot, so it can reach the terms dialog while the
            // start program's answer is still pending.
            System.Action read = () =>
            {
                var terms = Object.FindObjectOfType<StartupTermsAndConditionsDialog>();
                // The opened.Count check limits the taps to one pass, so each link is tapped once
                // even though the dialog stays up for several frames.
                if (terms != null && !terms.IsClosed && opened.Count == 0)
                    foreach (var link in terms.GetComponentsInChildren<Button>())
                    {
                        link.OnPointerClick(new PointerEventData(EventSystem.current));
                        // Read right after each tap, so each entry pairs one link with the address
                        // it opened.
                        opened.Add(Application.lastOpenedURL);
                    }
            };
            try
            {
                // Hooked in beforeBoot, after the scene exists and before its first frame, so no
                // frame of the terms dialog is missed.
                using (var game = new BootedGame("terms-links", beforeBoot: g => EngineLoop.OnLateUpdate += read))
                    Assert.Equal(new[] { "https://example.com/terms", "https://example.com/privacy" }, opened);
            }
            finally
            {
                // Unhooked even when the boot or the assert throws, because the handler sits on
                // the static EngineLoop and would otherwise stay hooked.
                EngineLoop.OnLateUpdate -= read;
            }
        }

        [Fact]
        public void ClosingAllDialogsAlsoClosesTheHiddenOnesInTheQueue()
        {
            using (var game = new BootedGame("closeall"))
            {
                var root = game.App.RootUI;
                var menu = root.Dialogs.CurrentDialog;
                // Shop is added over the menu with QueueHideCurrent, then Confirm over the shop.
                var shop = root.AddDialogPrefab(Prefab("Shop", SABaseDialog.QueueBehaviours.QueueHideCurrent));
                var confirm = root.AddDialogPrefab(Prefab("Confirm"));

                // Closing all must also reach the dialogs under the top one.
                root.Dialogs.CloseAllDialogs();
                game.Step(() => false, 10);

                Assert.True(menu.IsClosed && shop == null && confirm == null);
                // The search includes inactive children, so any hidden dialog left behind would be
                // counted.
                Assert.Empty(root.DialogLayer.GetComponentsInChildren<SABaseDialog>(true));
                Assert.False(root.Dialogs.HasDialog);
            }
        }

        [Fact]
        public void ATransitionShownThroughTheRootUIHoldsTheUIUntilEveryHolderHasReleasedIt()
        {
            using (var game = new BootedGame("transition"))
            {
                var root = game.App.RootUI;

                // Showing a transition locks interaction at once, before it has faded in.
                var loading = root.ShowRandomTransition();
                Assert.True(root.InteractionLocked);
                Assert.True(game.Step(() => loading.FadedIn, 60));
                var saving = root.Transitions.Show();
                // A second Show while one is up returns a holder under the same parent, so both
                // holders share one transition.
                Assert.Same(loading.Parent, saving.Parent);

                loading.Release();
                game.Step(() => false, 10);
                // The transition is still faded in after the first release because saving still
                // holds it.
                Assert.True(saving.FadedIn);
                Assert.True(root.Transitions.Transitioning);

                saving.Release();
                Assert.True(game.Step(() => root.Transitions.FadedOut, 60));
                // One more frame lets the faded-out transition be destroyed before the layer is
                // searched.
                game.Step(() => false, 1);
                Assert.Empty(root.TransitionLayer.GetComponentsInChildren<SAUITransition>(true));
                Assert.False(root.InteractionLocked);
            }
        }
    }
}
