/*
 * Keeps one current dialog on the root's dialog layer plus a stack of paused ones. AddDialog
 * parents a new dialog to DialogLayer, lets the new dialog's QueueBehaviour decide whether the
 * previous current dialog is stacked or force-closed, then makes the new one current. Each
 * LateUpdate checks whether the current dialog has closed or been destroyed; if so it raises
 * DialogClosed and resumes the most recently stacked dialog that is still open. An optional shared
 * background is shown when a dialog arrives with none current and hidden once the last one closes,
 * and clicks on it go to the current dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace pelvotro.unityui
{
    [RequireComponent(typeof(SARootUI))]
    public class SAUIDialogs : MonoBehaviour
    {
        public event Action FirstDialogOpened;
        public event Action<SABaseDialog> DialogOpened;
        public event Action DialogClosed;
        public event Action LastDialogClosed;

        public SABaseDialog CurrentDialog
        {
            get { return currentDialog; }
        }

        protected SABaseDialog currentDialog;

        /// <summary>
        /// Used as a stack: entries are appended and taken from the end. Entries may be null or
        /// already closed, and such entries are skipped when taken.
        /// </summary>
        protected List<SABaseDialog> queuedDialogs = new List<SABaseDialog>();

        [SerializeField]
        protected Button backgroundBtn;

        [SerializeField]
        protected CanvasGroup background;

        protected SARootUI rootUi;

        /// <summary>
        /// Stays true from the first AddDialog until a LateUpdate finds no current dialog left
        /// after promotion.
        /// </summary>
        public bool HasDialog { get; protected set; }

        protected virtual void Awake()
        {
            // Needs SARootUI to have created its layers first, since DialogLayer is read below.
            rootUi = GetComponent<SARootUI>();

            if (background)
            {
                // The background starts hidden and is shown only by OnFirstDialogQueue.
                background.gameObject.SetActive(false);

                // If the background already shares the canvas with DialogLayer, it is moved to one
                // index below the layer so it draws beneath dialogs, clamped at 0 (layer at index
                // 3 sends it to 2). Otherwise it goes inside the layer and is marked persisted, so
                // RemoveLayerElements keeps it after a scene load.
                var parent = rootUi.DialogLayer.transform;
                // ReSharper disable once RedundantCheckBeforeAssignment
                if (background.transform.parent == parent.parent)
                    background.transform.SetSiblingIndex(Mathf.Max(0, parent.GetSiblingIndex() - 1));
                else 
                {
                    background.transform.SetParent(parent, false);
                    background.gameObject.AddMissingComponent<SAUISceneLoadPersisted>();
                }
            }

            if (backgroundBtn)
                backgroundBtn.onClick.AddListener(BackgroundClicked);
        }

        /// <summary>
        /// Returns the component of the same type on the new instance, or null for a null prefab.
        /// </summary>
        public virtual T AddDialogPrefab<T>(T prefab)
            where T : Component
        {
            if (prefab != null)
            {
                return AddDialogPrefab(prefab.gameObject).GetComponent<T>();
            }
            return null;
        }

        public virtual GameObject AddDialogPrefab(GameObject prefab)
        {
            if (prefab == null)
                return null;

            // The instance is created unparented; AddDialog parents and shows it.
            var go = Instantiate(prefab);
            return AddDialog(go);
        }

        public virtual GameObject AddDialog(GameObject go)
        {
            if (go == null)
                return null;

            //this popup MAY add itself to the queue at start (proxy for start being called), and show itself, so it's possible to have HasDialog == true AND currentDialog == null
            //so, we must check and flag if this is the first ever event
            if (currentDialog == null)
                OnFirstDialogQueue();

            // Parented before the dialog becomes current, with worldPositionStays false so its
            // prefab layout is kept inside the layer.
            go.transform.SetParent(rootUi.DialogLayer, false);

            HasDialog = true;

            // An SABaseDialog is added if missing, so any object can act as a dialog.
            var dialog = go.GetComponent<SABaseDialog>();
            if (dialog == null)
                dialog = go.AddComponent<SABaseDialog>();

            // Runs while currentDialog still points at the previous dialog, so the new dialog's
            // behaviour is applied to the old one before it is replaced.
            MoveCurrentDialogToQueue(dialog.QueueBehaviour);

            currentDialog = dialog;
            // DialogShown runs before DialogOpened fires, so handlers see the dialog already shown
            // and current.
            currentDialog.DialogShown();

            if (DialogOpened != null)
                DialogOpened(currentDialog);

            return go;
        }

        protected virtual void LateUpdate()
        {
            // A destroyed dialog compares equal to null under Unity's overloaded ==, so destroying
            // a dialog's object counts as closing it. Example: with A stacked and B current,
            // closing B fires DialogClosed and PromoteQueuedDialog makes A current, so
            // LastDialogClosed does not fire.
            if(HasDialog && (currentDialog == null || currentDialog.IsClosed))
            {
                // Cleared before DialogClosed fires, so handlers see no current dialog and may add
                // a new one.
                currentDialog = null;
                if (DialogClosed != null)
                    DialogClosed();

                PromoteQueuedDialog();

                //if there is no queue, no current, and no incoming dialog, notify the dialog queue has closed
                if (currentDialog == null)
                {
                    HasDialog = false;
                    OnLastDialogQueueClosed();
                }
            }
        }

        /// <summary>
        /// Raised from AddDialog whenever no dialog is current at that moment, before the new one
        /// is parented.
        /// </summary>
        protected virtual void OnFirstDialogQueue()
        {
            ShowBackground();
            if (FirstDialogOpened != null)
                FirstDialogOpened();
        }

        protected virtual void OnLastDialogQueueClosed()
        {
            HideBackground();

            if (LastDialogClosed != null)
                LastDialogClosed();
        }

        /// <summary>
        /// For QueueCurrent, QueueShowCurrent and QueueHideCurrent the outgoing dialog is pushed,
        /// or null if there was none. For ForceCloseCurrent it is closed when still open. Any other
        /// behaviour keeps it off the stack, so it is simply replaced.
        /// </summary>
        protected virtual void MoveCurrentDialogToQueue(SABaseDialog.QueueBehaviours queueBehaviour)
        {
            if((queueBehaviour == SABaseDialog.QueueBehaviours.QueueCurrent || queueBehaviour == SABaseDialog.QueueBehaviours.QueueShowCurrent || queueBehaviour == SABaseDialog.QueueBehaviours.QueueHideCurrent))
                queuedDialogs.Add(currentDialog);
            else if (queueBehaviour == SABaseDialog.QueueBehaviours.ForceCloseCurrent && currentDialog && !currentDialog.IsClosed)
                currentDialog.Close();

            //pause any already queued dialog, except ones waiting to be force-closed
            for(var i = queuedDialogs.Count - 1; i >= 0; --i)
            {
                // The loop covers the entry just pushed. Only entries whose own GameObject is
                // active are touched, and the flag passed is true only for QueueHideCurrent.
                var queuedDialog = queuedDialogs[i];
                if(queuedDialog != null && queuedDialog.gameObject.activeSelf)
                {
                    if (queueBehaviour == SABaseDialog.QueueBehaviours.ForceCloseCurrent)
                        queuedDialog.Close();
                    else 
                        queuedDialog.MovedToDialogQueue(queueBehaviour == SABaseDialog.QueueBehaviours.QueueHideCurrent);
                }
            }
        }

        /// <summary>
        /// Pops from the end, so the most recently stacked dialog resumes first. Null or closed
        /// entries are dropped and the method recurses, ending on an empty stack with currentDialog
        /// still null. MovedDialogToTop receives true when the dialog's object is inactive or a
        /// transition is running on it.
        /// </summary>
        protected virtual void PromoteQueuedDialog()
        {
            if (queuedDialogs.Count > 0)
            {
                var index = queuedDialogs.Count - 1;
                var nextDialog = queuedDialogs[index];
                queuedDialogs.RemoveAt(index);
                if(nextDialog && !nextDialog.IsClosed)
                {
                    currentDialog = nextDialog;
                    currentDialog.MovedDialogToTop(!currentDialog.gameObject.activeSelf || currentDialog.IsTransitionActive());
                    UpdateBackground();
                }
                else
                    PromoteQueuedDialog();
            }
        }

        /// <summary>
        /// Closes the current dialog and empties the stack, closing each open entry. HasDialog,
        /// DialogClosed and LastDialogClosed are left to the next LateUpdate, which finds the
        /// current dialog closed and nothing to promote.
        /// </summary>
        public virtual void CloseAllDialogs()
        {
            if (currentDialog && !currentDialog.IsClosed)
                currentDialog.Close();

            while(queuedDialogs.Count > 0)
            {
                var index = queuedDialogs.Count - 1;
                var dialog = queuedDialogs[index];
                queuedDialogs.RemoveAt(index);
                if(dialog && !dialog.IsClosed)
                    dialog.Close();
            }
        }

        public virtual void ShowBackground()
        {
            if (background)
                background.gameObject.SetActive(true);
        }

        /// <summary>
        /// Does nothing in this class; it is the hook run each time a stacked dialog becomes
        /// current.
        /// </summary>
        public virtual void UpdateBackground()
        {
        
        }

        public virtual void HideBackground()
        {
            if (background)
                background.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing when no dialog is current; the dialog decides through CloseFromBackground
        /// what a background click means.
        /// </summary>
        public virtual void BackgroundClicked()
        {
            if(currentDialog)
                currentDialog.CloseFromBackground();
        }
    }
}
