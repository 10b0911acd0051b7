// Stand-in for the Unity engine's Transform: the parent/child tree of GameObjects with local position,
// rotation and scale, and world values composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentValue == newParent && !ReferenceEquals(newParent, null)) return;
			Vector3 world = position;
			Quaternion worldRotation = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = world;
				rotation = worldRotation;
			}
			Engine.activeChanged(gameObject, wasActive);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentValue != null) t = t.parentValue;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 lossyScale
		{
			// This multiplies the local scales component by component and ignores rotation; Unity
			// derives lossyScale from the world matrix, so a rotated child of a non-uniformly
			// scaled parent can get a different value there.
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}
		public Vector3 TransformPoint(Vector3 local)
		{
			return position + rotation * Vector3.Scale(lossyScale, local);
		}
		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (world - position);
			Vector3 scale = lossyScale;
			return new Vector3(div(local.x, scale.x), div(local.y, scale.y), div(local.z, scale.z));
		}
		static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 position
		{
			get
			{
				if (parentValue == null) return localPosition;
				return parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition);
			}
			set
			{
				if (parentValue == null) { localPosition = value; return; }
				Vector3 local = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position);
				Vector3 scale = parentValue.lossyScale;
				localPosition = new Vector3(div(local.x, scale.x), div(local.y, scale.y), div(local.z, scale.z));
			}
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space space)
		{
			if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public enum Space { World, Self }
}
