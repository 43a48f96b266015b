using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tools of the tutorial and the drag-and-drop menus: walking a server table by keys, finding a
/// menu's object or member by name, and turning a screen point into a point of the 640x960 menu
/// canvas.
/// </summary>
public class UtilityTools
{
	private const float GUI_WIDTH = 640f;

	private const float GUI_HEIGHT = 960f;

	/// <summary>
	/// Walks the keys one level each, e.g. (data, "12", "req") gives data["12"]["req"]; a missing
	/// key on the way gives null.
	/// </summary>
	public static HashObject Find(HashObject data, params object[] path)
	{
		HashObject node = data;
		for (int i = 0; i < path.Length && node != null; i++)
		{
			node = node[path[i].ToString()];
		}
		return node;
	}

	/// <summary>
	/// The menu's object. A menu's object carries the menu's name, so this is null until the
	/// menu exists and is shown.
	/// </summary>
	public static GameObject GetMenuObject(string menuName)
	{
		return GameObject.Find(menuName);
	}

	/// <summary>
	/// A control of an NGUI menu by path: "Menu.Panel.Btn" is the child Panel/Btn of the Menu
	/// object; null when any part is missing.
	/// </summary>
	public static GameObject GetNGUIMenuMemberObject(string hierarchyName)
	{
		string[] path = hierarchyName.Split('.');
		GameObject root = GameObject.Find(path[0]);
		if (root == null)
		{
			return null;
		}
		return FindChildGameObject(root, SubArray(path, 1, path.Length - 1));
	}

	/// <summary>
	/// The child reached by the names one level each below root; root itself for an empty path,
	/// null when a name is missing.
	/// </summary>
	public static GameObject FindChildGameObject(GameObject root, string[] path)
	{
		Transform node = root.transform;
		for (int i = 0; i < path.Length && node != null; i++)
		{
			node = node.Find(path[i]);
		}
		return node == null ? null : node.gameObject;
	}

	/// <summary>
	/// The field or property of that name (public or not) of the object; on a GameObject, of the
	/// first of its components that has one. Null when there is none.
	/// </summary>
	public static object GetClassMemberObject(object parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		GameObject go = parent as GameObject;
		if (go != null)
		{
			foreach (Component component in go.GetComponents<Component>())
			{
				if (FindMember(component.GetType(), name) != null)
				{
					return GetClassMemberObject(component, name);
				}
			}
			return null;
		}
		MemberInfo member = FindMember(parent.GetType(), name);
		FieldInfo field = member as FieldInfo;
		if (field != null)
		{
			return field.GetValue(parent);
		}
		PropertyInfo property = member as PropertyInfo;
		return property == null ? null : property.GetValue(parent, null);
	}

	/// <summary>The number in the text, e.g. "arrayItem3" gives 3; -1 when it holds no digit.</summary>
	public static int GetNumberInt(string text)
	{
		string digits = fortress.Global.FilterStringToNumberStr(text);
		return digits.Length == 0 ? -1 : fortress.Global.INT32(digits);
	}

	/// <summary>count elements of the array from start.</summary>
	public static T[] SubArray<T>(T[] array, int start, int count)
	{
		T[] result = new T[count];
		Array.Copy(array, start, result, 0, count);
		return result;
	}

	/// <summary>
	/// A screen point (origin at the bottom left, in pixels) as a point of the 640x960 menu
	/// canvas (origin at the top left).
	/// </summary>
	public static Vector2 TransCoordFromScrren(Vector2 screenPos)
	{
		return new Vector2(screenPos.x * GUI_WIDTH / Screen.width, (Screen.height - screenPos.y) * GUI_HEIGHT / Screen.height);
	}

	private static MemberInfo FindMember(Type type, string name)
	{
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, flags);
			if (field != null)
			{
				return field;
			}
			PropertyInfo property = t.GetProperty(name, flags);
			if (property != null && property.GetIndexParameters().Length == 0)
			{
				return property;
			}
		}
		return null;
	}
}
