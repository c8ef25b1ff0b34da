// Stand-in for the Unity engine: Unity's field serialization, used to copy objects (Instantiate) and to fill assets from JSON.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using LitJson;

namespace UnityEngine
{
	/// <summary>
	/// Copies serializable fields, found by reflection and cached per type, for Instantiate, and
	/// builds ScriptableObjects from JSON, recursing into arrays, lists and nested objects.
	/// </summary>
	internal static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		/// <summary>
		/// Copies stop nesting at 7 levels, where Unity's own serialization depth limit is 10.
		/// </summary>
		const int MaxDepth = 7;

		// Fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type.
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
						list.Add(f);
			return _fields[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}
		static bool IsElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
				&& !t.IsArray && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- copying (Instantiate) ----

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			CopyFields(source, target, map, 0);
		}
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth));
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null stays null in the copy, unlike Unity, where Instantiate gives a null
			// serializable class, array or list field a new empty value.
			if (value == null) return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine")) return value;
			if (depth >= MaxDepth) return null;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) dst.Add(Copy(item, t.GetGenericArguments()[0], map, depth + 1));
				return dst;
			}
			// The copy takes the value's runtime type, so a derived object in a field typed as its
			// base stays derived, unlike Unity, which serializes such a field as its declared type
			// only.
			object copy = New(t);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}

		// Instantiate of an asset that is not a GameObject or Component (Material, Mesh, ScriptableObject...).
		internal static Object CloneAsset(Object original)
		{
			Material m = original as Material;
			Object copy = m != null ? new Material(m) : (Object)New(original.GetType());
			if (m == null) CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// ---- JSON (Resources.Load) ----

		internal static ScriptableObject ReadScriptableObject(string json)
		{
			JsonData data = JsonMapper.ToObject(json);
			return (ScriptableObject)FromJson(data, typeof(ScriptableObject), 0);
		}

		// A type by full or simple name; the game's own assembly ("Valbezo") wins a tie.
		static Type FindType(string name)
		{
			Type found;
			if (_types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t == null && !a.IsDynamic)
				{
					Type[] all;
					try { all = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { all = e.Types; }
					foreach (Type candidate in all) if (candidate != null && candidate.Name == name) { t = candidate; break; }
				}
				if (t != null && (found == null || a.GetName().Name == "Valbezo")) found = t;
			}
			if (found == null) throw new TypeLoadException("No type named " + name + " for a JSON asset");
			return _types[name] = found;
		}

		static object FromJson(JsonData d, Type type, int depth)
		{
			if (d == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return d.IsString ? (string)d : d.ToJson();
			if (type == typeof(bool)) return d.IsBoolean ? (bool)d : Number(d) != 0.0;
			if (type.IsEnum) return d.IsString ? Enum.Parse(type, (string)d) : Enum.ToObject(type, (long)Number(d));
			if (type.IsPrimitive) return Convert.ChangeType(Number(d), type);
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (d.IsString) return Resources.Load((string)d, type);
				if (d.IsObject && d.Keys.Contains("$type")) type = FindType((string)d["$type"]);
				if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			}
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), d.Count);
				for (int i = 0; i < d.Count; i++) a.SetValue(FromJson(d[i], type.GetElementType(), depth + 1), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < d.Count; i++) list.Add(FromJson(d[i], type.GetGenericArguments()[0], depth + 1));
				return list;
			}
			if (depth >= MaxDepth * 2) return null;
			object target = New(type);
			ICollection<string> keys = d.Keys;
			foreach (FieldInfo f in Fields(type))
				if (keys.Contains(f.Name)) f.SetValue(target, FromJson(d[f.Name], f.FieldType, depth + 1));
			return target;
		}

		static double Number(JsonData d)
		{
			if (d.IsInt) return (int)d;
			if (d.IsLong) return (long)d;
			if (d.IsDouble) return (double)d;
			if (d.IsBoolean) return (bool)d ? 1.0 : 0.0;
			return double.Parse((string)d, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
