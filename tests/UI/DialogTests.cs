using System.Collections;
using System.Collections.Generic;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Pangolin.Tests.UI
{
    // The dialog framework the game's RootUI extends: SARootUI's layers and dialog queue, SABaseDialog, the
    // screen transitions. (RootUI, BaseDialog and BasicDialog build once the App and the anim sequences do.)
    public class DialogTests
    {
        // A dialog whose closing transition takes three frames.
        class FadingDialog : SABaseDialog
        {
            public int FramesOut;

            protected override IEnumerator TransitionOutTask()
            {
                for (FramesOut = 0; FramesOut < 3; FramesOut++)
                {
                    yield return null;
                }
            }
        }

        static SARootUI MakeRoot()
        {
            EngineLoop.Reset();
            var go = new GameObject("RootUI", typeof(RectTransform));
            new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(go.transform);
            return go.AddComponent<SARootUI>();
        }

        static T Prefab<T>(string name, SABaseDialog.QueueBehaviours queue = SABaseDialog.QueueBehaviours.QueueCurrent) where T : SABaseDialog
        {
            T dialog = null;
            Resources.CreatePrefab(name, go => { dialog = go.AddComponent<T>(); dialog.QueueBehaviour = queue; });
            return dialog;
        }

        [Fact]
        public void ADialogAddedToTheRootOpensClosesThroughItsTransitionAndReportsClosed()
        {
            var root = MakeRoot();
            var heard = new List<string>();
            root.Dialogs.LastDialogClosed += () => heard.Add("last closed");

            var dialog = root.AddDialogPrefab(Prefab<FadingDialog>("Options"));
            dialog.Closed += d => heard.Add("closed " + d.name);
            EngineLoop.Step();
            Assert.Same(dialog, root.Dialogs.CurrentDialog);
            Assert.Same(root.DialogLayer, dialog.transform.parent);
            Assert.True(dialog.gameObject.activeInHierarchy);

            dialog.Close();
            dialog.Close();
            Assert.True(dialog.IsClosed);
            EngineLoop.RunFrames(2);
            Assert.True(dialog != null);
            EngineLoop.RunFrames(2);

            Assert.True(dialog == null);
            Assert.Equal(3, dialog.FramesOut);
            Assert.Equal(new[] { "closed Options(Clone)", "last closed" }, heard);
            Assert.False(root.Dialogs.HasDialog);
        }

        [Fact]
        public void TheQueueShowsTheDialogUnderneathAgainWhenTheOneOnTopCloses()
        {
            var root = MakeRoot();
            var menu = root.AddDialogPrefab(Prefab<SABaseDialog>("MainMenu"));
            var shop = root.AddDialogPrefab(Prefab<SABaseDialog>("Shop", SABaseDialog.QueueBehaviours.QueueHideCurrent));
            EngineLoop.Step();
            Assert.Same(shop, root.Dialogs.CurrentDialog);
            Assert.False(menu.gameObject.activeSelf);

            shop.Close();
            EngineLoop.Step();

            Assert.Same(menu, root.Dialogs.CurrentDialog);
            Assert.True(menu.gameObject.activeSelf);
            Assert.True(root.Dialogs.HasDialog);
        }

        [Fact]
        public void ClosingAllDialogsAlsoClosesTheHiddenOnesInTheQueue()
        {
            var root = MakeRoot();
            var menu = root.AddDialogPrefab(Prefab<SABaseDialog>("MainMenu"));
            root.AddDialogPrefab(Prefab<FadingDialog>("Shop", SABaseDialog.QueueBehaviours.QueueHideCurrent));
            var confirm = root.AddDialogPrefab(Prefab<FadingDialog>("Confirm"));

            root.Dialogs.CloseAllDialogs();
            EngineLoop.RunFrames(5);

            Assert.True(menu.IsClosed && confirm.IsClosed);
            Assert.Empty(root.DialogLayer.GetComponentsInChildren<SABaseDialog>(true));
            Assert.Null(root.Dialogs.CurrentDialog);
            Assert.False(root.Dialogs.HasDialog);
        }

        [Fact]
        public void ATransitionShownThroughTheRootHoldsTheUIUntilEveryHolderHasReleasedIt()
        {
            var root = MakeRoot();

            var loading = root.Transitions.Show();
            Assert.True(root.InteractionLocked);
            Assert.True(EngineLoop.RunUntil(() => loading.FadedIn, 60));
            var saving = root.Transitions.Show();
            Assert.Same(loading.Parent, saving.Parent);

            loading.Release();
            EngineLoop.RunFrames(10);
            Assert.True(saving.FadedIn);
            Assert.True(root.Transitions.Transitioning);

            saving.Release();
            Assert.True(EngineLoop.RunUntil(() => root.Transitions.FadedOut, 60));
            EngineLoop.Step();
            Assert.Empty(root.TransitionLayer.GetComponentsInChildren<SAUITransition>(true));
            Assert.False(root.InteractionLocked);
        }
    }
}
