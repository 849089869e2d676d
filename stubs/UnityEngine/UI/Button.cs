// Stand-in for Unity's UnityEngine.UI.Selectable and Button (engine not available here): keeps interactable; onClick is
// the event a click invokes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        bool mInteractable = true;

        public bool interactable
        {
            get { return mInteractable; }
            set { mInteractable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return mOnClick; }
            set { mOnClick = value; }
        }
    }
}
