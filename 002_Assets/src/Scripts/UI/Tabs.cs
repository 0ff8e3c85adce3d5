/*
 * Drives a tab bar in which one tab at a time shows its content root while the others are hidden.
 * Each tab's button calls SetActiveTab, which deactivates the current tab before activating the
 * new one. The selection is stored only as an index into the serialized list. A tab with an in or
 * out animation sequence plays it through DOTween, and an outgoing tab hides its root and
 * re-enables its button only when its out sequence completes. Content components on a root are
 * told when it is shown or hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace pelvotro.pangolin
{
    public class Tabs : MonoBehaviour
    {
        /// <summary>
        /// Reading yields null when the index is outside the list, and assigning a tab not in the
        /// list stores -1, which reads back as null.
        /// </summary>
        private Tab activeTab
        {
            get { return tabs.ElementAtOrDefault(activeTabIndex); }
            set { activeTabIndex = tabs.IndexOf(value); }
        }

        [SerializeField] private int activeTabIndex;
        [SerializeField] private List<Tab> tabs = new List<Tab>();

        private void Awake()
        {
            foreach (var tab in tabs)
            {
                tab.Awake();
            }
        }

        private void Start()
        {
            Tab activeTabTemplate = null;
            for (int i = 0; i < tabs.Count; i++)
            {
                Tab tab = tabs[i];
                // The tab variable is declared inside the loop, so each listener captures its own
                // tab; clicking the third button calls SetActiveTab with tabs[2].
                tab.button.onClick.AddListener(delegate { SetActiveTab(tab); });
                if (i == activeTabIndex)
                {
                    tab.Activate();
                    activeTabTemplate = tab;
                }
                else
                {
                    tab.Deactivate();
                }
            }

            if (activeTabTemplate != null)
            {
                // Activate clears interactable only when the root starts hidden, so this line also
                // covers a root that was already active in the scene.
                activeTabTemplate.button.interactable = false;
            }
        }

        private void SetActiveTab(Tab tab)
        {
            // Clicking the already active tab does nothing, and its button is normally
            // non-interactable anyway.
            if (activeTab != tab)
            {
                if(activeTab != null) activeTab.Deactivate();
                activeTab = tab;
                activeTab.Activate();
            }
        }

        [Serializable]
        private class Tab
        {
            [SerializeField] internal Button button;
            [SerializeField] internal GameObject root;

            [SerializeField] private UIAnimSequence transitionOut;
            [SerializeField] private UIAnimSequence transitionIn;

            private DG.Tweening.Sequence currentSequence;

            private ITabContent tabContent;

            internal void Setup()
            {
                if (transitionIn)
                {
                    // prime the positions of the foldables and blur.
                    transitionIn.PreloadSequence(true);
                }
                if (transitionOut)
                {
                    // prime the positions of the foldables and blur.
                    transitionOut.PreloadSequence(true);
                    transitionOut.Sequence.OnComplete(TransitionOutFinished);
                }
            }

            public void Awake()
            {
                tabContent = root.GetComponent<ITabContent>();
            }

            internal void Activate()
            {
                // Completing with callbacks runs any pending out-transition ending, which hides
                // the root, so the check below then sees it inactive and shows it again.
                if (currentSequence != null) 
                {   //Make sure current sequence has finished 
                    currentSequence.Complete(true);
                }

                if (!root.activeSelf)
                {
                    SetContentActive();
                    button.interactable = false;

                    if (transitionIn)
                    {
                        transitionIn.Reset();
                        currentSequence = transitionIn.OnTriggerSequence();
                    }
                }
            }

            internal void Deactivate()
            {
                if (root.activeSelf)
                {
                    if (currentSequence != null) 
                    {	//Make sure current sequence has finished
                        currentSequence.Complete(true);
                    }

                    if (transitionOut)
                    {
                        transitionOut.Reset();
                        currentSequence = transitionOut.OnTriggerSequence();
                        // Until this callback fires, the root stays active and the button stays
                        // disabled, so the outgoing tab cannot be clicked mid-transition.
                        currentSequence.OnComplete(TransitionOutFinished);
                    }
                    else
                    {
                        button.interactable = true;
                        SetContentInactive();
                    }
                }
            }

            private void TransitionOutFinished()
            {
                button.interactable = true;
                SetContentInactive();
            }

            private void SetContentActive()
            {
                root.SetActive(true);
                // The content component is looked up again after the root is enabled, which
                // refreshes the value cached in Awake each time the tab is shown.
                tabContent = root.GetComponent<ITabContent>();
                if (tabContent != null)
                {
                    tabContent.TabContentActivated();
                }
            }

            private void SetContentInactive()
            {
                root.SetActive(false);
                if (tabContent != null)
                {
                    tabContent.TabContentDisabled();
                }
            }
        }
    }
}
