// Stand-in for Unity's UnityEngine.GameObject (engine not available here): components, activation, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mTemplate;
        internal bool mDontDestroy;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string pName) : this(pName, Type.EmptyTypes)
        {
        }

        public GameObject(string pName, params Type[] pComponents)
        {
            mName = pName;
            Host.sObjects.Add(this);
            Attach(Array.IndexOf(pComponents, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type lType in pComponents)
            {
                AddComponent(lType);
            }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform lParent = mTransform.mParent;
                return !mDestroyed && mActiveSelf && (ReferenceEquals(lParent, null) ? !mTemplate : lParent.mGameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool pValue)
        {
            if (mActiveSelf != pValue)
            {
                mActiveSelf = pValue;
                Host.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type pType)
        {
            if (typeof(Transform).IsAssignableFrom(pType))
            {
                if (pType == typeof(RectTransform) && !(mTransform is RectTransform))
                {
                    UseRectTransform();
                }
                return mTransform;
            }
            Component lComponent = (Component)Activator.CreateInstance(pType, true);
            Attach(lComponent);
            Host.Refresh(lComponent as MonoBehaviour);
            return lComponent;
        }

        public T GetComponent<T>()
        {
            foreach (Component lComponent in mComponents)
            {
                if (lComponent is T lResult && !lComponent.mDestroyed)
                {
                    return lResult;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type pType)
        {
            foreach (Component lComponent in mComponents)
            {
                if (pType.IsInstanceOfType(lComponent) && !lComponent.mDestroyed)
                {
                    return lComponent;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            List<T> lFound = new List<T>();
            Collect(lFound, pIncludeInactive);
            return lFound.ToArray();
        }

        /// <summary>
        /// Only the name-only form exists here; Unity also has forms taking a value and
        /// SendMessageOptions.
        /// </summary>
        public void SendMessage(string pMethodName)
        {
            foreach (Component lComponent in mComponents.ToArray())
            {
                if (lComponent is MonoBehaviour lBehaviour && !lBehaviour.mDestroyed)
                {
                    Host.Call(lBehaviour, pMethodName);
                }
            }
        }

        public void BroadcastMessage(string pMethodName)
        {
            SendMessage(pMethodName);
            foreach (Transform lChild in mTransform.mChildren.ToArray())
            {
                lChild.mGameObject.BroadcastMessage(pMethodName);
            }
        }

        void Collect<T>(List<T> pFound, bool pIncludeInactive)
        {
            if (!pIncludeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component lComponent in mComponents)
            {
                if (lComponent is T lResult && !lComponent.mDestroyed)
                {
                    pFound.Add(lResult);
                }
            }
            foreach (Transform lChild in mTransform.mChildren)
            {
                lChild.mGameObject.Collect(pFound, pIncludeInactive);
            }
        }

        internal void Attach(Component pComponent)
        {
            pComponent.mGameObject = this;
            mComponents.Add(pComponent);
            if (pComponent is Transform lTransform)
            {
                mTransform = lTransform;
            }
            if (pComponent is MonoBehaviour lBehaviour)
            {
                Host.sBehaviours.Add(lBehaviour);
            }
        }

        void UseRectTransform()
        {
            Transform lOld = mTransform;
            RectTransform lNew = new RectTransform();
            lNew.mGameObject = this;
            lNew.CopyFrom(lOld);
            lNew.mParent = lOld.mParent;
            if (!ReferenceEquals(lOld.mParent, null))
            {
                List<Transform> lSiblings = lOld.mParent.mChildren;
                lSiblings[lSiblings.IndexOf(lOld)] = lNew;
            }
            foreach (Transform lChild in lOld.mChildren)
            {
                lChild.mParent = lNew;
                lNew.mChildren.Add(lChild);
            }
            mComponents[mComponents.IndexOf(lOld)] = lNew;
            mTransform = lNew;
            lOld.mDestroyed = true;
        }
    }
}
