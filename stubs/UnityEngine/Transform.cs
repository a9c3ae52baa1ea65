// Stand-in for Unity's engine (UnityEngine.dll): Transform, the parent/child tree with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = new Vector3(1, 1, 1);
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTr == null ? lp : parentTr.TransformPoint(lp); }
            set { lp = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? lr : parentTr.rotation * lr; }
            set { lr = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// lossyScale and InverseTransformPoint are internal in this stub, unlike Unity, where both
        /// are public members of Transform.
        /// </summary>
        internal Vector3 lossyScale { get { return parentTr == null ? ls : Vector3.Scale(parentTr.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent
        {
            get { return parentTr; }
            set
            {
                if (value == this) return;
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                bool wasActive = go.activeInHierarchy;
                if (parentTr != null) parentTr.children.Remove(this);
                parentTr = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                var ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
                ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                if (wasActive != go.activeInHierarchy) Frame.ActiveChanged(go);
            }
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = lp + lr * Vector3.Scale(ls, p);
            return parentTr == null ? local : parentTr.TransformPoint(local);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTr != null) p = parentTr.InverseTransformPoint(p);
            p = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
        }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position = position + (relativeTo != null ? relativeTo.rotation * translation : translation);
        }
    }
}
