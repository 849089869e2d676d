// Stand-in for Unity's UnityEngine.Transform and UnityEngine.RectTransform (engine not available here): parent and
// children, local and world position (parent's position + parent's scale * local position; rotation is kept, not applied).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Vector3 mLocalScale = Vector3.one;
        internal Vector3 mLocalEulerAngles;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return ReferenceEquals(mParent, null) ? this : mParent.root; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(mParent, null) ? mLocalPosition : mParent.position + Vector3.Scale(mParent.WorldScale, mLocalPosition); }
            set { mLocalPosition = ReferenceEquals(mParent, null) ? value : Divide(value - mParent.position, mParent.WorldScale); }
        }

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return mLocalEulerAngles; }
            set { mLocalEulerAngles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        internal Vector3 WorldScale
        {
            get { return ReferenceEquals(mParent, null) ? mLocalScale : Vector3.Scale(mParent.WorldScale, mLocalScale); }
        }

        public void SetParent(Transform pParent, bool pWorldPositionStays = true)
        {
            for (Transform lUp = pParent; !ReferenceEquals(lUp, null); lUp = lUp.mParent)
            {
                if (ReferenceEquals(lUp, this))
                {
                    Debug.LogError("Can't parent a Transform to itself or one of its children.");
                    return;
                }
            }
            Vector3 lPosition = position;
            Vector3 lScale = WorldScale;
            Attach(pParent);
            if (pWorldPositionStays)
            {
                position = lPosition;
                mLocalScale = ReferenceEquals(pParent, null) ? lScale : Divide(lScale, pParent.WorldScale);
            }
            Host.Refresh(mGameObject);
        }

        /// <summary>
        /// Unity turns the transform about the axis by pAngle radians; here the axis scaled by the
        /// angle in degrees is just added to the Euler angles, so axis (0,0,1) with π/2 adds 90 to
        /// z.
        /// </summary>
        public void RotateAround(Vector3 pAxis, float pAngle)
        {
            localEulerAngles = mLocalEulerAngles + pAxis * (pAngle * 57.29578f);
        }

        internal void Attach(Transform pParent)
        {
            if (!ReferenceEquals(mParent, null))
            {
                mParent.mChildren.Remove(this);
            }
            mParent = pParent;
            if (!ReferenceEquals(pParent, null))
            {
                pParent.mChildren.Add(this);
            }
        }

        internal virtual void CopyFrom(Transform pSource)
        {
            mLocalPosition = pSource.mLocalPosition;
            mLocalScale = pSource.mLocalScale;
            mLocalEulerAngles = pSource.mLocalEulerAngles;
        }

        static Vector3 Divide(Vector3 pA, Vector3 pB)
        {
            return new Vector3(pB.x == 0f ? 0f : pA.x / pB.x, pB.y == 0f ? 0f : pA.y / pB.y, pB.z == 0f ? 0f : pA.z / pB.z);
        }

        static float Wrap(float pAngle)
        {
            pAngle %= 360f;
            return pAngle < 0f ? pAngle + 360f : pAngle;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 mSizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Rect rect
        {
            // The rect is centred as if the pivot were (0.5, 0.5), unlike Unity, which offsets it
            // by the pivot, so pivot (0, 0) there gives x = 0.
            get { return new Rect(-mSizeDelta.x / 2f, -mSizeDelta.y / 2f, mSizeDelta.x, mSizeDelta.y); }
        }

        internal override void CopyFrom(Transform pSource)
        {
            base.CopyFrom(pSource);
            if (pSource is RectTransform lRect)
            {
                mSizeDelta = lRect.mSizeDelta;
            }
        }
    }
}
