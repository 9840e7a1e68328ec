// Stand-in for Unity's Object: names, Unity's "destroyed equals null", Destroy, Instantiate (deep copy with remapped references), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;

		public virtual string name
		{
			// Reading the name of a destroyed object still returns the stored name here, where
			// Unity throws.
			get => _name;
			set => _name = value;
		}

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>At the end of the frame; assets are not destroyed.</summary>
		public static void Destroy(Object obj)
		{
			if ((obj as GameObject ?? (obj as Component)?.go)?.isAsset == true)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			}
			else if (obj && !Engine.toDestroy.Contains(obj))
			{
				Engine.toDestroy.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.go;
			if (g)
			{
				g.transform.root.go.dontDestroy = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		/// <summary>Active scene objects only, as Unity.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in GameObject.SceneObjects(false))
			{
				if (type.IsInstanceOfType(g))
				{
					found.Add(g);
				}
				found.AddRange(g.components.Where(c => type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) => Clone(original, null, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation, null);

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, null, null, parent);

		// ---- the copy ----

		static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				// An object outside any GameObject is only a shallow memberwise copy here, so its
				// arrays, lists and other references stay shared with the original. Unity copies
				// such an object's serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CopyObject(src, map, pairs);
			foreach (var (s, d) in pairs)
			{
				CopyFields(s, d, map);
			}
			root.name = src.name + "(Clone)";
			if (parent != null)
			{
				root.transform.SetParent(parent, false);
			}
			if (position.HasValue)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			else if (parent == null && src.transform.parentT != null)
			{
				root.transform.position = src.transform.position;
				root.transform.rotation = src.transform.rotation;
			}
			if (!root.isAsset)
			{
				foreach (GameObject g in root.transform.Tree())
				{
					Engine.Placeholders(g);
				}
				if (root.activeInHierarchy)
				{
					Engine.Activate(root, true);
				}
			}
			return (Object)map[original];
		}

		static GameObject CopyObject(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			Engine.deferAwake++;
			GameObject d;
			try
			{
				d = new GameObject(s.name);
			}
			finally
			{
				Engine.deferAwake--;
			}
			d.active = s.active;
			d.layer = s.layer;
			d.transform.CopyFrom(s.transform);
			map[s] = d;
			map[s.transform] = d.transform;
			foreach (Component c in s.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component n = GameObject.Create(c.GetType());
				if (c is Behaviour b)
				{
					((Behaviour)n).enabledSelf = b.enabledSelf;
				}
				d.Attach(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform t in s.transform.children)
			{
				CopyObject(t.go, map, pairs).transform.SetParent(d.transform, false);
			}
			return d;
		}

		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type ty = s.GetType(); ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component) && ty != typeof(Object) && ty != typeof(object); ty = ty.BaseType)
			{
				bool own = ty.Assembly == engine;
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (own ? f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) : !Engine.Serialized(f))
					{
						continue;
					}
					if (Copy(f.GetValue(s), own, map, 0, out object v))
					{
						f.SetValue(d, v);
					}
				}
			}
		}

		/// <summary>The copy of a field value: references into the copied tree remapped, containers and serializable values copied.</summary>
		static bool Copy(object v, bool own, Dictionary<object, object> map, int depth, out object r)
		{
			r = v;
			if (v == null || v is string || v is Type)
			{
				return true;
			}
			if (v is Object o)
			{
				r = map.TryGetValue(o, out object m) ? m : o;
				return true;
			}
			Type t = v.GetType();
			if (t.IsValueType)
			{
				return true;
			}
			if (depth > 8)
			{
				return own;
			}
			if (v is Delegate del)
			{
				if (own)
				{
					r = Remap(del, map, depth);
				}
				return own;
			}
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					if (!Copy(a.GetValue(i), own, map, depth + 1, out object e))
					{
						return false;
					}
					n.SetValue(e, i);
				}
				r = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v)
				{
					if (!Copy(x, own, map, depth + 1, out object e))
					{
						return false;
					}
					n.Add(e);
				}
				r = n;
				return true;
			}
			if (v is IDictionary dict)
			{
				if (!own)
				{
					return false;
				}
				var n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict)
				{
					Copy(e.Value, true, map, depth + 1, out object x);
					n[e.Key] = x;
				}
				r = n;
				return true;
			}
			bool engineClass = t.Assembly == typeof(Object).Assembly;
			if (!engineClass && !t.IsDefined(typeof(SerializableAttribute), false))
			{
				return own;
			}
			object copy = !engineClass && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			for (Type ty = t; ty != null && ty != typeof(object); ty = ty.BaseType)
			{
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool all = ty.Assembly == typeof(Object).Assembly;
					if (!all && !Engine.Serialized(f))
					{
						continue;
					}
					if (Copy(f.GetValue(v), all, map, depth + 1, out object x))
					{
						f.SetValue(copy, x);
					}
				}
			}
			r = copy;
			return true;
		}

		/// <summary>A listener on an object of the copied tree (or a lambda capturing one) now points into the copy.</summary>
		static Delegate Remap(Delegate del, Dictionary<object, object> map, int depth)
		{
			Delegate result = null;
			foreach (Delegate d in del.GetInvocationList())
			{
				object target = d.Target, nt = target;
				if (target is Object o)
				{
					nt = map.TryGetValue(o, out object m) ? m : o;
				}
				else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
				{
					nt = Closure(target, map, depth);
				}
				result = Delegate.Combine(result, ReferenceEquals(nt, target) ? d : Delegate.CreateDelegate(d.GetType(), nt, d.Method));
			}
			return result;
		}

		static object Closure(object target, Dictionary<object, object> map, int depth)
		{
			object copy = RuntimeHelpers.GetUninitializedObject(target.GetType());
			bool changed = false;
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(target), nv = v;
				if (v is Object o && map.TryGetValue(o, out object m))
				{
					nv = m;
				}
				else if (v != null && depth < 8 && v.GetType().IsDefined(typeof(CompilerGeneratedAttribute)) && !v.GetType().IsValueType)
				{
					nv = Closure(v, map, depth + 1);
				}
				changed |= !ReferenceEquals(v, nv);
				f.SetValue(copy, nv);
			}
			return changed ? copy : target;
		}
	}
}
