// Stand-in for the Unity engine (UnityEngine): the serializer's rules, used by Instantiate and by view loading
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_engine = typeof(Object).Assembly;

		static bool Has(MemberInfo m, string attributeName)
		{
			foreach (CustomAttributeData a in m.CustomAttributes)
			{
				if (a.AttributeType.Name == attributeName || a.AttributeType.Name == attributeName + "Attribute") return true;
			}
			return false;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.Assembly != typeof(object).Assembly && (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0 && t != typeof(string);
		}

		// A type the serializer keeps: plain values, engine objects, [Serializable] classes, arrays and lists of them
		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return IsSerializableClass(t) && !t.IsGenericType;
		}

		// The fields the serializer writes: public or [SerializeField], not static/readonly/[NonSerialized]
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !Has(f, "SerializeField")) return false;
			return IsSerializableType(f.FieldType);
		}

		// The fields of the type below the engine's base classes, most derived last
		internal static List<FieldInfo> FieldsOf(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Add(t);
			chain.Reverse();
			var list = new List<FieldInfo>();
			foreach (Type t in chain) list.AddRange(t.GetFields(Fields));
			return list;
		}

		// Engine stand-ins keep all their state on copy (as the engine's own objects do); game types what Unity serializes
		static bool Copies(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (f.DeclaringType.Assembly == s_engine) return true;
			return IsSerialized(f);
		}

		internal static Type FindType(string name)
		{
			name = name.Trim();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
				}
			}
			return null;
		}

		internal static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, KeyValuePair<Vector3, Quaternion>? placement)
		{
			var go = original as GameObject;
			var comp = original as Component;
			if ((object)go == null && (object)comp != null) go = comp.m_gameObject;
			if ((object)go == null)
			{
				Object copy = (Object)New(original.GetType());
				CopyFields(original, copy, new Dictionary<object, object>(), 0);
				copy.name = original.name + "(Clone)";
				copy.hideFlags = original.hideFlags;
				if (copy is ScriptableObject so) so.Created();
				return copy;
			}
			var map = new Dictionary<object, object>();
			bool asset = Resources.s_buildingAsset;
			Resources.s_buildingAsset = false;
			Engine.Suspend();
			GameObject clone;
			try
			{
				clone = CloneObjects(go, map);
				foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
				{
					if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
				}
				clone.name = go.name + "(Clone)";
				clone.transform.localScale = go.transform.localScale;
				clone.transform.position = placement.HasValue ? placement.Value.Key : go.transform.position;
				clone.transform.rotation = placement.HasValue ? placement.Value.Value : go.transform.rotation;
			}
			finally
			{
				Resources.s_buildingAsset = asset;
				Engine.Resume();
			}
			return (object)comp != null ? (Object)map[comp] : clone;
		}

		static GameObject CloneObjects(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name);
			dst.m_activeSelf = src.m_activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var n = (Component)New(c.GetType());
				n.m_gameObject = dst;
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				dst.m_components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CloneObjects(child.m_gameObject, map);
				cc.transform.SetParentRaw(dst.transform);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType()))
			{
				if (!Copies(f)) continue;
				f.SetValue(dst, Copy(f.GetValue(src), f.DeclaringType.Assembly == s_engine, map, depth));
			}
		}

		static object Copy(object v, bool engine, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			// Data nested deeper than seven levels is dropped here (null for game types), while
			// Unity's serializer keeps going to a depth limit of ten.
			if (depth > 7) return engine ? v : null;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), engine, map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(Copy(e, engine, map, depth + 1));
				return r;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return v;
			if (engine && v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) r[Copy(e.Key, engine, map, depth + 1)] = Copy(e.Value, engine, map, depth + 1);
				return r;
			}
			if (IsSerializableClass(t) || (engine && t.Assembly == s_engine && !typeof(Delegate).IsAssignableFrom(t)))
			{
				object r = New(t);
				CopyFields(v, r, map, depth + 1);
				return r;
			}
			return engine ? v : null;
		}

		// ---- filling a loaded view ----

		// Gives every serialized field of the component a value as a saved view would
		internal static void Fill(Component c, int depth, ViewSpec spec = null)
		{
			if (spec != null)
			{
				if (!spec.filled.Add(c)) return;
				spec.Apply(c);
			}
			// A renderer of a view draws with its (blank) material
			if (c is Renderer r && r.sharedMaterial == null) r.sharedMaterial = new Material((Shader)null);
			// and a mesh filter holds a blank mesh: the corners of a unit box, no triangles (nothing
			// drawn), so that what measures it finds a small, finite extent
			if (c is MeshFilter mf && mf.sharedMesh == null)
			{
				var blank = new Mesh { name = c.m_gameObject.name };
				var corners = new Vector3[8];
				for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
				blank.vertices = corners;
				blank.RecalculateBounds();
				mf.sharedMesh = blank;
			}
			FillFields(c, c.m_gameObject, depth, 0, spec);
		}

		static void FillFields(object target, GameObject owner, int depth, int nest, ViewSpec spec)
		{
			foreach (FieldInfo f in FieldsOf(target.GetType()))
			{
				if (!IsSerialized(f)) continue;
				object cur = f.GetValue(target);
				Type t = f.FieldType;
				if (cur == null)
				{
					if (spec != null && target is Component tc && spec.unset.Contains(new KeyValuePair<Component, string>(tc, f.Name))) continue;
					object v = Value(t, f.Name, owner, depth, nest, spec);
					if (v != null) f.SetValue(target, v);
				}
				else if (cur is IList list && (t.IsArray || t.IsGenericType))
				{
					// The elements a view gives the array or list
					Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] == null && spec != null && target is Component lc && spec.unset.Contains(new KeyValuePair<Component, string>(lc, f.Name + "[" + i + "]"))) continue;
						if (list[i] == null) list[i] = Value(e, f.Name + "[" + i + "]", owner, depth, nest + 1, spec);
						else if (IsSerializableClass(e) && !e.IsValueType && nest < 7) FillFields(list[i], owner, depth, nest + 1, spec);
					}
				}
				else if (IsSerializableClass(t) && nest < 7 && !t.IsGenericType)
				{
					FillFields(cur, owner, depth, nest + 1, spec);
					if (t.IsValueType) f.SetValue(target, cur);
				}
			}
		}

		static object Value(Type t, string fieldName, GameObject owner, int depth, int nest, ViewSpec spec)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				// The child named after the field: one the view lists (at any depth), else a new one
				GameObject child = null;
				foreach (Transform ch in owner.transform.m_children) if (ch.m_gameObject.name == fieldName) child = ch.m_gameObject;
				if (child == null && spec != null) child = spec.Listed(owner, fieldName);
				// A field of an abstract kind takes the component the view puts on that child
				if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return child == null ? null : child.GetComponent(t);
				if (child == null)
				{
					if (depth <= 0) return null;
					child = new GameObject(fieldName);
					child.transform.SetParentRaw(owner.transform);
				}
				if (t == typeof(GameObject)) return child;
				if (t == typeof(Transform)) return child.transform;
				Component c = child.GetComponent(t) ?? child.AddComponent(t);
				if (c != null) Fill(c, Math.Max(depth - 1, 0), spec);
				return c;
			}
			// Filling also stops at seven nested levels, fewer than the ten levels Unity's
			// serializer allows.
			if (IsSerializableClass(t) && nest < 7 && !t.IsGenericType)
			{
				object r = New(t);
				FillFields(r, owner, depth, nest + 1, spec);
				return r;
			}
			return null;
		}

		// What a view file sets beyond its root's components (see Resources): objects at paths and values
		internal sealed class ViewSpec
		{
			internal readonly string view;
			internal readonly GameObject root;
			internal readonly HashSet<Component> filled = new HashSet<Component>();
			internal readonly HashSet<KeyValuePair<Component, string>> unset = new HashSet<KeyValuePair<Component, string>>();
			readonly List<GameObject> m_listed = new List<GameObject>();
			// path, member, value (null: member ends in [N], a length); an applied one is taken out
			readonly List<string[]> m_values = new List<string[]>();

			internal ViewSpec(string view, GameObject root)
			{
				this.view = view;
				this.root = root;
			}

			// The object at the path below the root, made where missing
			internal GameObject Object(string path)
			{
				GameObject at = root;
				foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					GameObject next = null;
					foreach (Transform ch in at.transform.m_children) if (ch.m_gameObject.name == name) next = ch.m_gameObject;
					if (next == null)
					{
						next = new GameObject(name);
						next.transform.SetParentRaw(at.transform);
					}
					at = next;
					if (!m_listed.Contains(at)) m_listed.Add(at);
				}
				return at;
			}

			// A listed object of that name further below the owner ("a/b/field")
			internal GameObject Listed(GameObject owner, string name)
			{
				foreach (GameObject go in m_listed)
				{
					if (go.name != name) continue;
					for (Transform t = go.transform.m_parent; t != null; t = t.m_parent) if (t.m_gameObject == owner) return go;
				}
				return null;
			}

			internal void Value(string path, string member, string value)
			{
				m_values.Add(new[] { path, member, value });
			}

			string PathOf(GameObject go)
			{
				string path = null;
				for (Transform t = go.transform; t != null && t.m_gameObject != root; t = t.m_parent) path = path == null ? t.m_gameObject.name : t.m_gameObject.name + "/" + path;
				return path ?? "";
			}

			// Sets the values of the component's object that name a field of the component
			internal void Apply(Component c)
			{
				string path = PathOf(c.m_gameObject);
				foreach (string[] v in m_values.ToArray())
				{
					if (v[0] != path) continue;
					string[] segs = v[1].Split('.');
					if (v[2] == "null" && segs.Length == 1 && FieldOf(c.GetType(), segs[0]) != null)
						unset.Add(new KeyValuePair<Component, string>(c, segs[0]));
					else if (!Set(c, segs, 0, v[2])) continue;
					else if (v[2] == "null" && segs.Length == 1) unset.Add(new KeyValuePair<Component, string>(c, segs[0]));
					m_values.Remove(v);
				}
			}

			internal void Fill(int depth)
			{
				FillTree(root, 0, depth);
				foreach (string[] v in m_values) Debug.LogWarning("View " + view + ": no field for " + (v[0].Length > 0 ? v[0] + "/" : "") + v[1]);
			}

			void FillTree(GameObject go, int level, int depth)
			{
				foreach (Component c in go.m_components.ToArray()) if (!(c is Transform)) Serializer.Fill(c, Math.Max(depth - level, 1), this);
				foreach (Transform ch in go.transform.m_children.ToArray()) FillTree(ch.m_gameObject, level + 1, depth);
			}

			static FieldInfo FieldOf(Type type, string name)
			{
				return FieldsOf(type).Find(f => f.Name == name && IsSerialized(f));
			}

			// Sets the member ("a.b[i]...") of obj to the value; false when obj has no such field
			internal bool Set(object obj, string member, string value)
			{
				return Set(obj, member.Split('.'), 0, value);
			}

			// Sets segs[k..] ("name" or "name[i]") below obj to the value, or the length where value is null
			bool Set(object obj, string[] segs, int k, string value)
			{
				string name = segs[k];
				int index = -1, b = name.IndexOf('[');
				if (b > 0)
				{
					index = int.Parse(name.Substring(b + 1, name.Length - b - 2));
					name = name.Substring(0, b);
				}
				FieldInfo f = FieldOf(obj.GetType(), name);
				bool last = k == segs.Length - 1;
				if (f == null)
				{
					// An engine component keeps what a prefab sets on it in properties (an AudioSource's clip)
					PropertyInfo p = obj.GetType().Assembly == s_engine && index < 0 && last ? obj.GetType().GetProperty(name) : null;
					if (p == null || !p.CanWrite) return false;
					p.SetValue(obj, Convert(value, p.PropertyType));
					return true;
				}
				Type t = f.FieldType;
				if (index < 0)
				{
					object cur = last ? Convert(value, t) : f.GetValue(obj) ?? New(t);
					if (!last && !Set(cur, segs, k + 1, value)) return false;
					f.SetValue(obj, cur);
					return true;
				}
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)f.GetValue(obj);
				int count = last && value == null ? index : Math.Max(index + 1, list == null ? 0 : list.Count);
				if (t.IsArray)
				{
					Array r = Array.CreateInstance(e, count);
					for (int i = 0; list != null && i < list.Count && i < count; i++) r.SetValue(list[i], i);
					list = r;
				}
				else
				{
					if (list == null) list = (IList)Activator.CreateInstance(t);
					while (list.Count > count) list.RemoveAt(list.Count - 1);
					while (list.Count < count) list.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
				}
				f.SetValue(obj, list);
				if (last && value == null) return true;
				object el = last ? Convert(value, e) : list[index] ?? New(e);
				if (!last && !Set(el, segs, k + 1, value)) return false;
				list[index] = el;
				return true;
			}

			object Convert(string value, Type t)
			{
				if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
				if (t == typeof(string)) return value;
				if (t.IsEnum) return Enum.Parse(t, value, true);
				if (t.IsPrimitive) return System.Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
				if (typeof(Object).IsAssignableFrom(t) && value.StartsWith("./"))
				{
					// An object of this view, by its path
					GameObject at = Object(value.Substring(2));
					if (t == typeof(GameObject)) return at;
					Component c = at.GetComponent(t) ?? at.AddComponent(t);
					if (c != null) Serializer.Fill(c, 1, this);
					return c;
				}
				if (typeof(Object).IsAssignableFrom(t))
				{
					Object o = value == "null" ? null : Resources.Load(value, t);
					if (o == null && value != "null") Debug.LogWarning("View " + view + ": no asset " + value + " of type " + t.Name);
					return o;
				}
				throw new ArgumentException("View " + view + ": a " + t.Name + " has no plain value");
			}
		}
	}
}
