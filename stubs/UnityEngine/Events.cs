// Stand-in for Unity's UnityEngine.Events (engine not available here): UnityAction delegates and UnityEvent with runtime
// listeners, called in order on a copy taken when Invoke starts; listeners of destroyed objects are skipped as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 pArg0, T1 pArg1);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        List<UnityAction> mListeners;
        [NonSerialized]
        UnityAction[] mCalls;

        public void AddListener(UnityAction pCall)
        {
            Listeners().Add(pCall);
            mCalls = null;
        }

        public void RemoveListener(UnityAction pCall)
        {
            Listeners().Remove(pCall);
            mCalls = null;
        }

        public void Invoke()
        {
            if (mCalls == null)
            {
                mCalls = Listeners().ToArray();
            }
            UnityAction[] calls = mCalls;
            for (int i = 0; i < calls.Length; i++)
            {
                if (AllowInvoke(calls[i]))
                {
                    calls[i]();
                }
            }
        }

        static bool AllowInvoke(UnityAction pCall)
        {
            if (pCall == null)
            {
                return false;
            }
            Object target = pCall.Target as Object;
            return ReferenceEquals(target, null) || target != null;
        }

        List<UnityAction> Listeners()
        {
            if (mListeners == null)
            {
                mListeners = new List<UnityAction>();
            }
            return mListeners;
        }
    }
}
