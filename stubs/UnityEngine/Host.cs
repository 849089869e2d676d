// Stand-in for Unity's player loop (engine not available here): the host runs frames, scene loads and application messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;
        const double FixedStep = 0.02;

        public static event Action Frame;
        public static int frameCount;
        public static bool quitRequested;

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> sRoutines = new List<Coroutine>();
        internal static readonly List<Invocation> sInvokes = new List<Invocation>();
        internal static readonly List<Object> sPendingDestroy = new List<Object>();
        internal static int sSuspend;
        internal static bool sInFixed;
        static readonly Dictionary<int, Action> sBuilders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool sInFrame;
        static bool sLoading;
        static int sPendingScene = -1;
        static int sPendingFrame;
        static AsyncOperation sPendingOperation;
        static double sFixedTime;

        public static void RunFrame()
        {
            ProcessDestroys();
            frameCount++;
            Time.Advance();
            sInFrame = true;
            MonoBehaviour[] lAll = sBehaviours.ToArray();
            foreach (MonoBehaviour lBehaviour in lAll)
            {
                if (lBehaviour.mOn && !lBehaviour.mStarted && !lBehaviour.mDestroyed)
                {
                    lBehaviour.mStarted = true;
                    Call(lBehaviour, "Start");
                }
            }
            sFixedTime += Time.deltaTime;
            while (sFixedTime >= FixedStep - 1e-9)
            {
                sFixedTime -= FixedStep;
                sInFixed = true;
                RunPhase(lAll, 2);
                sInFixed = false;
            }
            RunPhase(lAll, 0);
            RunRoutines();
            RunPhase(lAll, 1);
            Action lFrame = Frame;
            if (lFrame != null)
            {
                foreach (Action lHandler in lFrame.GetInvocationList())
                {
                    Safe((Action)lHandler);
                }
            }
            Input.EndFrame();
            sInFrame = false;
            ProcessDestroys();
            if (sPendingScene >= 0 && frameCount >= sPendingFrame)
            {
                int lScene = sPendingScene;
                AsyncOperation lOperation = sPendingOperation;
                sPendingScene = -1;
                sPendingOperation = null;
                LoadScene(lScene);
                if (lOperation != null)
                {
                    lOperation.mDone = true;
                }
            }
        }

        public static void Run(float pSeconds)
        {
            int lFrames = (int)Math.Ceiling(pSeconds / FrameTime - 1e-4);
            for (int i = 0; i < lFrames && !quitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void RegisterScene(int pIndex, Action pBuilder)
        {
            sBuilders[pIndex] = pBuilder;
        }

        public static GameObject Prefab(string pName)
        {
            GameObject lPrefab = new GameObject(pName);
            lPrefab.mTemplate = true;
            return lPrefab;
        }

        public static void SendApplicationPause(bool pPaused)
        {
            SendToAll("OnApplicationPause", pPaused);
            if (pPaused)
            {
                PlayerPrefs.Save();
            }
        }

        public static void SendApplicationFocus(bool pFocus)
        {
            SendToAll("OnApplicationFocus", pFocus);
        }

        public static void Reset()
        {
            sSuspend = 0;
            sLoading = false;
            foreach (GameObject lObject in sObjects.ToArray())
            {
                if (!lObject.mDestroyed && ReferenceEquals(lObject.mTransform.mParent, null))
                {
                    DestroyNow(lObject);
                }
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sRoutines.Clear();
            sInvokes.Clear();
            sPendingDestroy.Clear();
            sBuilders.Clear();
            sPendingScene = -1;
            sPendingOperation = null;
            Frame = null;
            frameCount = 0;
            quitRequested = false;
            sFixedTime = 0;
            sInFrame = false;
            sInFixed = false;
            Time.Reset();
            // A fixed seed makes every reset replay the same random numbers, whereas Unity seeds
            // Random differently each launch.
            Random.InitState(12345);
        }

        /// <summary>
        /// Unlike Unity, which always loads such a scene in the next frame, a load requested
        /// outside a frame and outside any other load happens at once; one requested inside a frame
        /// runs at that frame's end.
        /// </summary>
        internal static void RequestScene(int pIndex, AsyncOperation pOperation)
        {
            if (pOperation == null && !sInFrame && !sLoading && sSuspend == 0)
            {
                LoadScene(pIndex);
                return;
            }
            sPendingScene = pIndex;
            sPendingOperation = pOperation;
            // An asynchronous load is always finished at the end of the following frame, however
            // large the scene, whereas Unity's takes as long as loading needs.
            sPendingFrame = pOperation == null ? frameCount : frameCount + 1;
        }

        static void LoadScene(int pIndex)
        {
            Action lBuilder;
            if (!sBuilders.TryGetValue(pIndex, out lBuilder))
            {
                Debug.LogError("Scene with build index " + pIndex + " couldn't be loaded: no builder registered.");
                return;
            }
            foreach (GameObject lObject in sObjects.ToArray())
            {
                if (!lObject.mDestroyed && ReferenceEquals(lObject.mTransform.mParent, null) && !lObject.mTemplate && !lObject.mDontDestroy)
                {
                    DestroyNow(lObject);
                }
            }
            int lFirst = sObjects.Count;
            sLoading = true;
            sSuspend++;
            try
            {
                lBuilder();
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
            }
            finally
            {
                sSuspend--;
            }
            List<GameObject> lNew = sObjects.GetRange(lFirst, sObjects.Count - lFirst);
            foreach (GameObject lObject in lNew)
            {
                foreach (Component lComponent in lObject.mComponents)
                {
                    Serial.Fill(lComponent);
                }
            }
            foreach (GameObject lObject in lNew)
            {
                foreach (Component lComponent in lObject.mComponents.ToArray())
                {
                    Refresh(lComponent as MonoBehaviour);
                }
            }
            sLoading = false;
        }

        internal static void Refresh(GameObject pObject)
        {
            if (sSuspend > 0)
            {
                return;
            }
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                Refresh(lComponent as MonoBehaviour);
            }
            foreach (Transform lChild in pObject.mTransform.mChildren.ToArray())
            {
                Refresh(lChild.mGameObject);
            }
        }

        internal static void Refresh(MonoBehaviour pBehaviour)
        {
            if (sSuspend > 0 || ReferenceEquals(pBehaviour, null) || pBehaviour.mDestroyed)
            {
                return;
            }
            bool lActive = pBehaviour.mGameObject.activeInHierarchy;
            if (lActive && !pBehaviour.mAwoken)
            {
                pBehaviour.mAwoken = true;
                Call(pBehaviour, "Awake");
                lActive = pBehaviour.mGameObject.activeInHierarchy && !pBehaviour.mDestroyed;
            }
            bool lOn = lActive && pBehaviour.mEnabled;
            if (lOn && !pBehaviour.mOn)
            {
                pBehaviour.mOn = true;
                Call(pBehaviour, "OnEnable");
            }
            else if (!lOn && pBehaviour.mOn)
            {
                pBehaviour.mOn = false;
                Call(pBehaviour, "OnDisable");
            }
            if (!lActive)
            {
                StopRoutines(pBehaviour, null);
            }
        }

        internal static void StopRoutines(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            foreach (Coroutine lRoutine in sRoutines)
            {
                if (ReferenceEquals(lRoutine.mOwner, pOwner) && (pRoutine == null || lRoutine.mRoutine == pRoutine))
                {
                    lRoutine.mDone = true;
                }
            }
        }

        internal static void ProcessDestroys()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object[] lPending = sPendingDestroy.ToArray();
                sPendingDestroy.Clear();
                foreach (Object lObject in lPending)
                {
                    DestroyNow(lObject);
                }
            }
        }

        internal static void DestroyNow(Object pObject)
        {
            if (pObject.mDestroyed)
            {
                return;
            }
            if (pObject is GameObject lObject)
            {
                DestroyTree(lObject);
                Transform lParent = lObject.mTransform.mParent;
                if (!ReferenceEquals(lParent, null))
                {
                    lParent.mChildren.Remove(lObject.mTransform);
                }
            }
            else if (pObject is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            }
            else if (pObject is Component lComponent)
            {
                DestroyComponent(lComponent);
                lComponent.mGameObject.mComponents.Remove(lComponent);
            }
            else
            {
                pObject.mDestroyed = true;
            }
        }

        static void DestroyTree(GameObject pObject)
        {
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                DestroyComponent(lComponent);
            }
            foreach (Transform lChild in pObject.mTransform.mChildren.ToArray())
            {
                DestroyTree(lChild.mGameObject);
            }
            pObject.mDestroyed = true;
            sObjects.Remove(pObject);
        }

        static void DestroyComponent(Component pComponent)
        {
            if (pComponent is MonoBehaviour lBehaviour && !lBehaviour.mDestroyed)
            {
                if (lBehaviour.mOn)
                {
                    lBehaviour.mOn = false;
                    Call(lBehaviour, "OnDisable");
                }
                if (lBehaviour.mAwoken)
                {
                    Call(lBehaviour, "OnDestroy");
                }
                StopRoutines(lBehaviour, null);
                sBehaviours.Remove(lBehaviour);
            }
            pComponent.mDestroyed = true;
        }

        static void RunPhase(MonoBehaviour[] pAll, int pPhase)
        {
            foreach (MonoBehaviour lBehaviour in pAll)
            {
                if (lBehaviour.mOn && lBehaviour.mStarted && !lBehaviour.mDestroyed)
                {
                    if (lBehaviour.mCalls == null)
                    {
                        lBehaviour.mCalls = new Action[] { Fast(lBehaviour, "Update"), Fast(lBehaviour, "LateUpdate"), Fast(lBehaviour, "FixedUpdate") };
                    }
                    if (lBehaviour.mCalls[pPhase] != null)
                    {
                        Safe(lBehaviour.mCalls[pPhase]);
                    }
                }
            }
        }

        static void RunRoutines()
        {
            foreach (Coroutine lRoutine in sRoutines.ToArray())
            {
                if (lRoutine.mDone)
                {
                    continue;
                }
                if (lRoutine.mOwner.mDestroyed || !lRoutine.mOwner.mGameObject.activeInHierarchy)
                {
                    lRoutine.mDone = true;
                }
                else if (lRoutine.Ready)
                {
                    lRoutine.Step();
                }
            }
            sRoutines.RemoveAll(pRoutine => pRoutine.mDone);
            foreach (Invocation lInvoke in sInvokes.ToArray())
            {
                if (lInvoke.mOwner.mDestroyed)
                {
                    sInvokes.Remove(lInvoke);
                }
                else if (Time.sTime + 1e-5 >= lInvoke.mTime)
                {
                    sInvokes.Remove(lInvoke);
                    if (!Call(lInvoke.mOwner, lInvoke.mName))
                    {
                        Debug.LogError("Trying to Invoke method: " + lInvoke.mOwner.GetType().Name + "." + lInvoke.mName + " couldn't be called.");
                    }
                }
            }
        }

        static void SendToAll(string pMessage, bool pValue)
        {
            foreach (MonoBehaviour lBehaviour in sBehaviours.ToArray())
            {
                if (!lBehaviour.mDestroyed && lBehaviour.mAwoken && lBehaviour.mGameObject.activeInHierarchy)
                {
                    Call(lBehaviour, pMessage, pValue);
                }
            }
        }

        internal static void SendQuit()
        {
            foreach (MonoBehaviour lBehaviour in sBehaviours.ToArray())
            {
                if (!lBehaviour.mDestroyed && lBehaviour.mAwoken && lBehaviour.mGameObject.activeInHierarchy)
                {
                    Call(lBehaviour, "OnApplicationQuit");
                }
            }
        }

        internal static bool Call(MonoBehaviour pBehaviour, string pMessage, params object[] pArgs)
        {
            MethodInfo lMethod = FindMethod(pBehaviour.GetType(), pMessage, pArgs.Length);
            if (lMethod == null)
            {
                return false;
            }
            try
            {
                object lResult = lMethod.Invoke(pBehaviour, pArgs);
                if (lResult is IEnumerator lRoutine && pMessage == "Start")
                {
                    pBehaviour.StartCoroutine(lRoutine);
                }
            }
            catch (TargetInvocationException lException)
            {
                Debug.LogException(lException.InnerException);
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type pType, string pName, int pArgs)
        {
            MethodInfo lFound;
            if (sMethods.TryGetValue((pType, pName, pArgs), out lFound))
            {
                return lFound;
            }
            for (Type lType = pType; lFound == null && lType != null && lType != typeof(MonoBehaviour); lType = lType.BaseType)
            {
                foreach (MethodInfo lMethod in lType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (lMethod.Name == pName && lMethod.GetParameters().Length == pArgs && !lMethod.ContainsGenericParameters)
                    {
                        lFound = lMethod;
                        break;
                    }
                }
            }
            sMethods[(pType, pName, pArgs)] = lFound;
            return lFound;
        }

        static Action Fast(MonoBehaviour pBehaviour, string pMessage)
        {
            MethodInfo lMethod = FindMethod(pBehaviour.GetType(), pMessage, 0);
            if (lMethod == null)
            {
                return null;
            }
            if (lMethod.ReturnType == typeof(void))
            {
                return (Action)lMethod.CreateDelegate(typeof(Action), pBehaviour);
            }
            return () => Call(pBehaviour, pMessage);
        }

        static void Safe(Action pAction)
        {
            try
            {
                pAction();
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
            }
        }
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour mOwner;
        internal string mName;
        internal double mTime;
    }
}
