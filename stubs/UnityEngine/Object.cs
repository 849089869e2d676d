// Stand-in for Unity's UnityEngine.Object (engine not available here): name, Instantiate (clones hierarchies and
// remaps references inside them), Destroy, DontDestroyOnLoad, FindObjectOfType, "destroyed equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        internal string mName;

        public string name
        {
            get { return this is Component lComponent ? lComponent.mGameObject.mName : mName; }
            set
            {
                if (this is Component lComponent)
                {
                    lComponent.mGameObject.mName = value;
                }
                else
                {
                    mName = value;
                }
            }
        }

        public static Object Instantiate(Object pOriginal)
        {
            return Clone(pOriginal, null, false);
        }

        public static Object Instantiate(Object pOriginal, Transform pParent)
        {
            return Clone(pOriginal, pParent, false);
        }

        public static Object Instantiate(Object pOriginal, Transform pParent, bool pWorldPositionStays)
        {
            return Clone(pOriginal, pParent, pWorldPositionStays);
        }

        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            return (T)Clone(pOriginal, null, false);
        }

        public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object
        {
            return (T)Clone(pOriginal, pParent, false);
        }

        public static T Instantiate<T>(T pOriginal, Transform pParent, bool pWorldPositionStays) where T : Object
        {
            return (T)Clone(pOriginal, pParent, pWorldPositionStays);
        }

        public static void Destroy(Object pObject)
        {
            if (!IsNull(pObject))
            {
                Host.sPendingDestroy.Add(pObject);
            }
        }

        public static void DontDestroyOnLoad(Object pObject)
        {
            GameObject lObject = pObject as GameObject ?? (pObject as Component)?.mGameObject;
            if (IsNull(lObject))
            {
                return;
            }
            if (!ReferenceEquals(lObject.mTransform.mParent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            lObject.mDontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type pType)
        {
            List<Object> lFound = Find(pType, true);
            return lFound.Count > 0 ? lFound[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Find(typeof(T), false).ConvertAll(pObject => (T)pObject).ToArray();
        }

        public static Object[] FindObjectsOfType(Type pType)
        {
            return Find(pType, false).ToArray();
        }

        static List<Object> Find(Type pType, bool pFirst)
        {
            List<Object> lFound = new List<Object>();
            foreach (GameObject lObject in Host.sObjects)
            {
                if (!lObject.activeInHierarchy)
                {
                    continue;
                }
                if (pType.IsInstanceOfType(lObject))
                {
                    lFound.Add(lObject);
                }
                foreach (Component lComponent in lObject.mComponents)
                {
                    if (!lComponent.mDestroyed && pType.IsInstanceOfType(lComponent))
                    {
                        lFound.Add(lComponent);
                    }
                }
                if (pFirst && lFound.Count > 0)
                {
                    break;
                }
            }
            return lFound;
        }

        public static implicit operator bool(Object pObject)
        {
            return !IsNull(pObject);
        }

        public static bool operator ==(Object pA, Object pB)
        {
            return IsNull(pA) ? IsNull(pB) : !IsNull(pB) && ReferenceEquals(pA, pB);
        }

        public static bool operator !=(Object pA, Object pB)
        {
            return !(pA == pB);
        }

        public override bool Equals(object pOther)
        {
            return pOther is Object || pOther == null ? this == (Object)pOther : false;
        }

        public override int GetHashCode()
        {
            // Returns the runtime identity hash, whereas Unity's Object.GetHashCode returns the
            // instance ID. This also changes the instanceID number that the JsonUtility stub
            // writes.
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object pObject)
        {
            return ReferenceEquals(pObject, null) || pObject.mDestroyed;
        }

        static Object Clone(Object pOriginal, Transform pParent, bool pWorldPositionStays)
        {
            if (IsNull(pOriginal))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject lSource = pOriginal as GameObject ?? (pOriginal as Component)?.mGameObject;
            if (ReferenceEquals(lSource, null))
            {
                // An object with no GameObject is copied with a shallow MemberwiseClone, so its
                // lists, arrays and nested class instances stay shared with the original. Unity
                // instead copies such objects through serialisation into new containers.
                Object lAsset = (Object)pOriginal.MemberwiseClone();
                lAsset.mName = pOriginal.mName + "(Clone)";
                return lAsset;
            }
            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> lSources = new List<Component>();
            GameObject lClone;
            Host.sSuspend++;
            try
            {
                lClone = CloneTree(lSource, lMap, lSources);
                foreach (Component lComponent in lSources)
                {
                    Serial.CopyFields(lComponent, lMap[lComponent], lComponent.GetType(), lMap, 0);
                }
                lClone.mName = lSource.mName + "(Clone)";
                Transform lTransform = lClone.mTransform;
                if (!ReferenceEquals(pParent, null) && !pWorldPositionStays)
                {
                    lTransform.Attach(pParent);
                }
                else
                {
                    lTransform.mLocalPosition = lSource.mTransform.position;
                    lTransform.mLocalScale = lSource.mTransform.WorldScale;
                    if (!ReferenceEquals(pParent, null))
                    {
                        lTransform.SetParent(pParent, true);
                    }
                }
            }
            finally
            {
                Host.sSuspend--;
            }
            Host.Refresh(lClone);
            return lMap[pOriginal];
        }

        static GameObject CloneTree(GameObject pSource, Dictionary<Object, Object> pMap, List<Component> pSources)
        {
            GameObject lClone = new GameObject(pSource.mName, pSource.mTransform.GetType());
            lClone.mActiveSelf = pSource.mActiveSelf;
            lClone.mTransform.CopyFrom(pSource.mTransform);
            pMap[pSource] = lClone;
            pMap[pSource.mTransform] = lClone.mTransform;
            foreach (Component lComponent in pSource.mComponents)
            {
                if (lComponent is Transform || lComponent.mDestroyed)
                {
                    continue;
                }
                Component lCopy = (Component)Serial.New(lComponent.GetType());
                if (lComponent is Behaviour lBehaviour)
                {
                    ((Behaviour)lCopy).mEnabled = lBehaviour.mEnabled;
                }
                lClone.Attach(lCopy);
                pMap[lComponent] = lCopy;
                pSources.Add(lComponent);
            }
            foreach (Transform lChild in pSource.mTransform.mChildren)
            {
                CloneTree(lChild.mGameObject, pMap, pSources).mTransform.Attach(lClone.mTransform);
            }
            return lClone;
        }
    }

    // Unity's serialisation rules, shared by Instantiate, scene loading and JsonUtility: public or [SerializeField]
    // instance fields of serialisable types; UnityEngine.Object references are kept (or remapped when cloning); lists,
    // arrays and [Serializable] classes/structs are deep-copied, and null ones come out empty. Fields of the engine's
    // own stand-in classes are copied whole (Unity serialises its native state), except [NonSerialized] ones.
    internal static class Serial
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type pType)
        {
            FieldInfo[] lFields;
            if (sFields.TryGetValue(pType, out lFields))
            {
                return lFields;
            }
            List<FieldInfo> lList = new List<FieldInfo>();
            for (Type lType = pType; lType != null && lType != typeof(object) && lType != typeof(ValueType) && lType != typeof(MonoBehaviour)
                && lType != typeof(Behaviour) && lType != typeof(Component) && lType != typeof(Object); lType = lType.BaseType)
            {
                foreach (FieldInfo lField in lType.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (lField.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(lField.FieldType))
                    {
                        continue;
                    }
                    if (IsEngine(lType) || ((lField.IsPublic || lField.IsDefined(typeof(SerializeField), true)) && !lField.IsInitOnly && IsSerializable(lField.FieldType)))
                    {
                        lList.Add(lField);
                    }
                }
            }
            lFields = lList.ToArray();
            sFields[pType] = lFields;
            return lFields;
        }

        internal static bool IsEngine(Type pType)
        {
            return pType.Assembly == typeof(Object).Assembly;
        }

        static bool IsSerializable(Type pType)
        {
            if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType))
            {
                return true;
            }
            Type lElement = Element(pType);
            if (lElement != null)
            {
                return Element(lElement) == null && IsSerializable(lElement);
            }
            return IsData(pType);
        }

        static bool IsData(Type pType)
        {
            return pType.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(pType)
                && pType.Assembly != typeof(object).Assembly && !(pType.Namespace ?? "").StartsWith("System");
        }

        internal static Type Element(Type pType)
        {
            if (pType.IsArray)
            {
                return pType.GetArrayRank() == 1 ? pType.GetElementType() : null;
            }
            return pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>) ? pType.GetGenericArguments()[0] : null;
        }

        internal static object New(Type pType)
        {
            if (pType.IsValueType || pType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(pType, true);
            }
            return RuntimeHelpers.GetUninitializedObject(pType);
        }

        internal static void CopyFields(object pSource, object pTarget, Type pType, Dictionary<Object, Object> pMap, int pDepth)
        {
            foreach (FieldInfo lField in Fields(pType))
            {
                object lValue = Copy(lField.GetValue(pSource), lField.FieldType, IsEngine(lField.DeclaringType), pMap, pDepth);
                if (lValue != Skip)
                {
                    lField.SetValue(pTarget, lValue);
                }
            }
        }

        // Unity's loading of a scene object: its null strings, lists, arrays and [Serializable] class fields become empty values.
        internal static void Fill(Component pComponent)
        {
            if (pComponent is Transform || IsEngine(pComponent.GetType()))
            {
                return;
            }
            foreach (FieldInfo lField in Fields(pComponent.GetType()))
            {
                if (!IsEngine(lField.DeclaringType) && lField.GetValue(pComponent) == null)
                {
                    object lValue = Copy(null, lField.FieldType, false, null, 0);
                    if (lValue != Skip)
                    {
                        lField.SetValue(pComponent, lValue);
                    }
                }
            }
        }

        static object Copy(object pValue, Type pType, bool pEngine, Dictionary<Object, Object> pMap, int pDepth)
        {
            if (pValue is Object || typeof(Object).IsAssignableFrom(pType))
            {
                Object lTarget;
                return pValue != null && pMap != null && pMap.TryGetValue((Object)pValue, out lTarget) ? lTarget : pValue;
            }
            if (pType == typeof(string))
            {
                return pValue ?? (pEngine ? null : "");
            }
            if (pType.IsPrimitive || pType.IsEnum || pValue is Delegate || pDepth > 7)
            {
                return pValue is Delegate ? Skip : pValue;
            }
            Type lElement = Element(pType);
            if (lElement != null)
            {
                IList lSource = (IList)pValue;
                if (lSource == null && pEngine)
                {
                    return null;
                }
                int lCount = lSource == null ? 0 : lSource.Count;
                IList lCopy = pType.IsArray ? Array.CreateInstance(lElement, lCount) : (IList)Activator.CreateInstance(pType);
                for (int i = 0; i < lCount; i++)
                {
                    object lItem = Copy(lSource[i], lElement, pEngine, pMap, pDepth + 1);
                    lItem = lItem == Skip ? null : lItem;
                    if (pType.IsArray)
                    {
                        lCopy[i] = lItem;
                    }
                    else
                    {
                        lCopy.Add(lItem);
                    }
                }
                return lCopy;
            }
            Type lType = pValue == null ? pType : pValue.GetType();
            if (!IsData(lType) && !(pEngine && IsEngine(lType)))
            {
                return pEngine && lType.IsValueType ? pValue : Skip;
            }
            if (pValue == null && (pEngine || lType.IsAbstract))
            {
                return null;
            }
            object lResult = lType.IsValueType && pValue != null ? pValue : New(lType);
            CopyFields(pValue ?? lResult, lResult, lType, pMap, pDepth + 1);
            return lResult;
        }
    }
}
