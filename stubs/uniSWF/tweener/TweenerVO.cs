// Stand-in for pumpkin.tweener.TweenerVO (UI library not available): one tweened member, its start and end values.
using System;
using System.Reflection;
using UnityEngine;

namespace pumpkin.tweener
{
	public class TweenerVO
	{
		const BindingFlags MEMBER_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		internal readonly string name;
		internal readonly object to;
		object owner;
		PropertyInfo property;
		FieldInfo field;
		Type valueType;
		object from;

		internal TweenerVO(string name, object to)
		{
			this.name = name;
			this.to = to;
		}

		/// <summary>Finds the member on the target (a GameObject's position/localPosition/scale are its transform's) and reads its start value.</summary>
		internal void begin(object target)
		{
			if (target == null) return;
			owner = target;
			if (!find(owner.GetType(), name)) {
				if (target is GameObject) {
					owner = ((GameObject)target).transform;
					if (!find(owner.GetType(), name) && name == "scale") find(owner.GetType(), "localScale");
				}
			}
			if (valueType == null) {
				Debug.LogWarning("Tweener: " + target.GetType().Name + " has no numeric member '" + name + "' to tween");
				owner = null;
				return;
			}
			if (valueType != typeof(Vector3) && !(to is IConvertible)) {
				Debug.LogWarning("Tweener: '" + name + "' can not be tweened to " + to);
				owner = null;
				return;
			}
			if (valueType == typeof(Vector3) && !(to is Vector3)) {
				Debug.LogWarning("Tweener: '" + name + "' can not be tweened to " + to);
				owner = null;
				return;
			}
			from = property != null ? property.GetValue(owner, null) : field.GetValue(owner);
		}

		internal void apply(float f)
		{
			if (owner == null) return;
			object value;
			if (valueType == typeof(Vector3)) {
				Vector3 a = (Vector3)from;
				Vector3 b = (Vector3)to;
				value = new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
			} else {
				double a = Convert.ToDouble(from);
				double b = Convert.ToDouble(to);
				value = number(a + (b - a) * f);
			}
			set(value);
		}

		internal void finish()
		{
			if (owner == null) return;
			set(valueType == typeof(Vector3) ? to : number(Convert.ToDouble(to)));
		}

		object number(double v)
		{
			if (valueType == typeof(float)) return (float)v;
			if (valueType == typeof(int)) return (int)Math.Round(v);
			return v;
		}

		void set(object value)
		{
			if (property != null) {
				property.SetValue(owner, value, null);
			} else {
				field.SetValue(owner, value);
			}
		}

		// The most derived readable and writable float, double, int or Vector3 property or field of that name.
		bool find(Type type, string memberName)
		{
			for (Type t = type; t != null; t = t.BaseType) {
				PropertyInfo p = t.GetProperty(memberName, MEMBER_FLAGS);
				if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && tweenable(p.PropertyType)) {
					property = p;
					valueType = p.PropertyType;
					return true;
				}
				FieldInfo fi = t.GetField(memberName, MEMBER_FLAGS);
				if (fi != null && !fi.IsInitOnly && tweenable(fi.FieldType)) {
					field = fi;
					valueType = fi.FieldType;
					return true;
				}
			}
			return false;
		}

		static bool tweenable(Type type)
		{
			return type == typeof(float) || type == typeof(double) || type == typeof(int) || type == typeof(Vector3);
		}
	}
}
