// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (engine not available here).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.mTransform; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type pType)
        {
            return mGameObject.GetComponent(pType);
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            return mGameObject.GetComponentsInChildren<T>(pIncludeInactive);
        }

        /// <summary>
        /// Only the name-only form exists here; Unity also has forms taking a value and
        /// SendMessageOptions.
        /// </summary>
        public void SendMessage(string pMethodName)
        {
            mGameObject.SendMessage(pMethodName);
        }

        public void BroadcastMessage(string pMethodName)
        {
            mGameObject.BroadcastMessage(pMethodName);
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    Host.Refresh(this as MonoBehaviour);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && !ReferenceEquals(mGameObject, null) && mGameObject.activeInHierarchy; }
        }
    }
}
