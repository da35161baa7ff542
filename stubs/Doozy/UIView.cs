// Stand-in for Doozy UI (Doozy.Engine.UI.UIView): a view that shows and hides, instantly or over one
// frame, and tells of each start and finish. Views start hidden; hiding leaves the GameObject active.
using System;
using System.Collections;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIView : MonoBehaviour
    {
        enum State { Hidden, Showing, Visible, Hiding }

        State state = State.Hidden;
        Coroutine transition;
        public string ViewCategory;
        public string ViewName;

        public event Action ShowStarted, ShowFinished, HideStarted, HideFinished;

        public bool IsVisible => state == State.Visible;

        public void Show(bool instantAction = false)
        {
            if (state == State.Visible || state == State.Showing) return;
            Change(State.Showing, State.Visible, ShowStarted, ShowFinished, instantAction);
        }

        public void Hide(bool instantAction = false)
        {
            if (state == State.Hidden || state == State.Hiding) return;
            Change(State.Hiding, State.Hidden, HideStarted, HideFinished, instantAction);
        }

        void Change(State during, State after, Action started, Action finished, bool instantAction)
        {
            if (transition != null) StopCoroutine(transition);
            state = during;
            started?.Invoke();
            if (instantAction) Finish(after, finished);
            else transition = StartCoroutine(FinishNextFrame(after, finished));
        }

        /// <summary>
        /// Finishes one frame after starting, whereas Doozy's UIView plays its configured show or
        /// hide animation over that animation's duration before finishing.
        /// </summary>
        IEnumerator FinishNextFrame(State after, Action finished)
        {
            yield return null;
            Finish(after, finished);
        }

        void Finish(State after, Action finished)
        {
            transition = null;
            state = after;
            finished?.Invoke();
        }
    }
}
