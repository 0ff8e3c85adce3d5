using System;
using System.Collections;
using UnityEngine;

namespace pelvotro.unityui
{
    /// <summary>
    /// A dialog as SAUIDialogs queues it: shown when it becomes the current dialog, told when another dialog
    /// covers it or it comes back to the top, and closed once (Closed is raised, then the object goes after
    /// its closing transition, which derived dialogs supply).
    /// </summary>
    public class SABaseDialog : MonoBehaviour
    {
        // What a newly added dialog does to the one currently shown.
        public enum QueueBehaviours
        {
            QueueCurrent,
            QueueShowCurrent,
            ForceCloseCurrent,
            QueueHideCurrent
        }

        public QueueBehaviours QueueBehaviour = QueueBehaviours.QueueCurrent;

        public event Action<SABaseDialog> Closed;

        public bool IsClosed { get; protected set; }

        public virtual void DialogShown()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        // Another dialog was put on top; when playTransition is set this one hides until it is on top again.
        public virtual void MovedToDialogQueue(bool playTransition = true)
        {
            if (playTransition)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void MovedDialogToTop(bool playTransition = true)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public virtual bool IsTransitionActive()
        {
            return false;
        }

        public virtual void CloseFromBackground()
        {
            Close();
        }

        public virtual void Close()
        {
            if (IsClosed)
            {
                return;
            }

            IsClosed = true;
            if (Closed != null)
            {
                Closed(this);
            }

            if (isActiveAndEnabled)
            {
                StartCoroutine(CloseTask());
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private IEnumerator CloseTask()
        {
            yield return TransitionOutTask();
            Destroy(gameObject);
        }

        // The closing transition; the object is destroyed when it ends.
        protected virtual IEnumerator TransitionOutTask()
        {
            yield break;
        }
    }
}
