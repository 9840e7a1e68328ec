// Stand-in for Unity's Transform and RectTransform: parent/children, sibling order, local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Transform parent
		{
			get => parentT;
			set => SetParent(value, true);
		}

		public Transform root => parentT == null ? this : parentT.root;
		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		/// <summary>
		/// Enumerates a copy of the child list, so children moved or destroyed inside a foreach are
		/// all still visited; Unity walks the live list by index, where such changes can skip
		/// children.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>A child by name, or a descendant by path "a/b"; inactive ones too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.go.name == part && !c.destroyed);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string name) => Find(name);

		public void SetAsFirstSibling() => Move(true);

		public void SetAsLastSibling() => Move(false);

		void Move(bool first)
		{
			if (parentT != null)
			{
				parentT.children.Remove(this);
				parentT.children.Insert(first ? 0 : parentT.children.Count, this);
			}
			else if (Engine.roots.Remove(go))
			{
				Engine.roots.Insert(first ? 0 : Engine.roots.Count, go);
			}
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT))
			{
				return;
			}
			for (Transform t = p; t != null; t = t.parentT)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make " + name + " a child of itself.");
					return;
				}
			}
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			Detach();
			parentT = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			else if (!go.isAsset)
			{
				Engine.roots.Add(go);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
			}
			if (wasActive != go.activeInHierarchy)
			{
				Engine.Activate(go, !wasActive);
			}
		}

		internal void Detach()
		{
			if (parentT != null)
			{
				parentT.children.Remove(this);
			}
			else
			{
				Engine.roots.Remove(go);
			}
			parentT = null;
		}

		/// <summary>This object and its descendants, depth first (only active ones unless asked).</summary>
		internal IEnumerable<GameObject> Tree(bool includeInactive = true)
		{
			var list = new List<GameObject>();
			Collect(list, includeInactive);
			return list;
		}

		void Collect(List<GameObject> list, bool includeInactive)
		{
			if (go.destroyed || !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			list.Add(go);
			foreach (Transform t in children)
			{
				t.Collect(list, includeInactive);
			}
		}

		internal virtual void CopyFrom(Transform t)
		{
			lp = t.lp;
			lr = t.lr;
			ls = t.ls;
		}

		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;

		public Vector3 up
		{
			get => rotation * Vector3.up;
			set => rotation = FromTo(Vector3.up, value);
		}

		public Vector3 forward
		{
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		/// <summary>The shortest rotation that turns direction a into direction b.</summary>
		static Quaternion FromTo(Vector3 a, Vector3 b)
		{
			a = a.normalized;
			b = b.normalized;
			Vector3 axis = Vector3.Cross(a, b);
			float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			if (axis.sqrMagnitude < 1e-10f)
			{
				return dot > 0 ? Quaternion.identity : Quaternion.AngleAxis(180f, Mathf.Abs(a.x) < 0.9f ? Vector3.Cross(a, Vector3.right) : Vector3.Cross(a, Vector3.up));
			}
			return Quaternion.AngleAxis((float)System.Math.Acos(dot) * Mathf.Rad2Deg, axis);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lr * Vector3.Scale(ls, p) + lp;
			return parentT == null ? q : parentT.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

		public void Translate(Vector3 translation, Space relativeTo) =>
			position += relativeTo == Space.World ? translation : rotation * translation;

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo) => Turn(Quaternion.Euler(eulers), relativeTo);

		public void Rotate(Vector3 axis, float angle) => Turn(Quaternion.AngleAxis(angle, axis), Space.Self);

		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				lr = lr * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(d, Vector3.up);
			}
		}
	}

	/// <summary>Every GameObject's transform is one of these, so UI code can read it as a RectTransform.</summary>
	public sealed class RectTransform : Transform
	{
		Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

		public Vector2 anchorMin { get => aMin; set => aMin = value; }
		public Vector2 anchorMax { get => aMax; set => aMax = value; }
		public Vector2 pivot { get => piv; set => piv = value; }
		public Vector2 sizeDelta { get => size; set => size = value; }

		/// <summary>
		/// Reads and writes only the x and y of localPosition, ignoring anchors and pivot; in Unity
		/// anchoredPosition and localPosition differ unless the anchors sit at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get => new Vector2(lp.x, lp.y);
			set => lp = new Vector3(value.x, value.y, lp.z);
		}

		/// <summary>
		/// The same as localPosition here, for the reason given above anchoredPosition.
		/// </summary>
		public Vector3 anchoredPosition3D { get => lp; set => lp = value; }

		/// <summary>Lower-left corner relative to the anchors.</summary>
		public Vector2 offsetMin
		{
			get => anchoredPosition - new Vector2(size.x * piv.x, size.y * piv.y);
			set
			{
				Vector2 d = value - offsetMin;
				size -= d;
				anchoredPosition += new Vector2(d.x * (1 - piv.x), d.y * (1 - piv.y));
			}
		}

		/// <summary>Upper-right corner relative to the anchors.</summary>
		public Vector2 offsetMax
		{
			get => anchoredPosition + new Vector2(size.x * (1 - piv.x), size.y * (1 - piv.y));
			set
			{
				Vector2 d = value - offsetMax;
				size += d;
				anchoredPosition += new Vector2(d.x * piv.x, d.y * piv.y);
			}
		}

		/// <summary>The size from sizeDelta plus the parent's share between stretched anchors.</summary>
		public Rect rect
		{
			get
			{
				Vector2 s = size;
				if (parentT is RectTransform p && (aMin != aMax))
				{
					Rect pr = p.rect;
					s += new Vector2(pr.width * (aMax.x - aMin.x), pr.height * (aMax.y - aMin.y));
				}
				return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
			}
		}

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r)
			{
				aMin = r.aMin;
				aMax = r.aMax;
				piv = r.piv;
				size = r.size;
			}
		}
	}
}
