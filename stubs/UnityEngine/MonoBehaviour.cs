// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and Invoke (engine not available here); the messages
// (Awake, Start, Update ...) are found by name and sent by Host.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mOn;
        internal bool mStarted;
        internal Action[] mCalls;

        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (pRoutine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine lRoutine = new Coroutine();
            lRoutine.mOwner = this;
            lRoutine.mRoutine = pRoutine;
            Host.sRoutines.Add(lRoutine);
            lRoutine.Step();
            return lRoutine;
        }

        public void StopCoroutine(Coroutine pRoutine)
        {
            if (pRoutine != null)
            {
                pRoutine.mDone = true;
            }
        }

        public void StopCoroutine(IEnumerator pRoutine)
        {
            if (pRoutine != null)
            {
                Host.StopRoutines(this, pRoutine);
            }
        }

        public void Invoke(string pMethodName, float pTime)
        {
            Invocation lInvoke = new Invocation();
            lInvoke.mOwner = this;
            lInvoke.mName = pMethodName;
            lInvoke.mTime = Time.sTime + pTime;
            Host.sInvokes.Add(lInvoke);
        }

        public static void print(object pMessage)
        {
            Debug.Log(pMessage);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mDone;
        internal int mFrame;
        internal double mResumeTime;
        internal Coroutine mWaitFor;
        internal AsyncOperation mWaitOperation;

        internal Coroutine()
        {
        }

        internal bool Ready
        {
            get
            {
                return mFrame < Host.frameCount && Time.sTime + 1e-5 >= mResumeTime && (mWaitFor == null || mWaitFor.mDone)
                    && (mWaitOperation == null || mWaitOperation.mDone);
            }
        }

        internal void Step()
        {
            mFrame = Host.frameCount;
            mResumeTime = 0;
            mWaitFor = null;
            mWaitOperation = null;
            try
            {
                if (!mRoutine.MoveNext())
                {
                    mDone = true;
                    return;
                }
            }
            catch (Exception lException)
            {
                mDone = true;
                Debug.LogException(lException);
                return;
            }
            // A yielded value of a type not tested below, such as null or Unity's
            // WaitForEndOfFrame or WaitForFixedUpdate, sets no wait here, so only Ready's frame
            // check holds it to a later frame; Unity resumes WaitForEndOfFrame at the end of the
            // same frame and WaitForFixedUpdate after the next physics step.
            object lYield = mRoutine.Current;
            if (lYield is WaitForSeconds lWait)
            {
                mResumeTime = Time.sTime + lWait.mSeconds;
            }
            else if (lYield is IEnumerator lNested)
            {
                mWaitFor = mOwner.StartCoroutine(lNested);
            }
            else if (lYield is Coroutine lOther)
            {
                mWaitFor = lOther;
            }
            else if (lYield is AsyncOperation lOperation)
            {
                mWaitOperation = lOperation;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float pSeconds)
        {
            mSeconds = pSeconds;
        }
    }
}
