using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lookups behind the generated finder code: every component under an object (active or
/// not, the object itself included) keyed "ObjectName_TypeName", then copied into the finder
/// fields by key.
/// </summary>
public static class InstaFinderUtils
{
	const string CLONE_SUFFIX = "(Clone)";

	/// <summary>
	/// Fills the dictionary with the components of the object and all its children. Each one is
	/// keyed by its own type and, where free, by its base types (a UISprite also answers
	/// "Name_UIWidget"). The first object in hierarchy order wins a name used twice. The root is
	/// keyed by its name without the "(Clone)" of an instance.
	/// </summary>
	public static void Dic(this GameObject root, out Dictionary<string, Component> dic)
	{
		dic = new Dictionary<string, Component>();
		if (root == null)
		{
			return;
		}
		Component[] components = root.GetComponentsInChildren<Component>(true);
		var baseKeys = new List<KeyValuePair<string, Component>>();
		for (int i = 0; i < components.Length; i++)
		{
			Component c = components[i];
			if (c == null)
			{
				continue;
			}
			string objName = c.gameObject == root ? CleanName(root.name) : c.gameObject.name;
			Type type = c.GetType();
			string key = objName + "_" + type.Name;
			if (!dic.ContainsKey(key))
			{
				dic.Add(key, c);
			}
			for (Type b = type.BaseType; b != null && b != typeof(Component) && b != typeof(object); b = b.BaseType)
			{
				baseKeys.Add(new KeyValuePair<string, Component>(objName + "_" + b.Name, c));
			}
		}
		for (int i = 0; i < baseKeys.Count; i++)
		{
			if (!dic.ContainsKey(baseKeys[i].Key))
			{
				dic.Add(baseKeys[i].Key, baseKeys[i].Value);
			}
		}
	}

	/// <summary>
	/// Sets the field to the component stored under the key; a key the object lacks leaves the
	/// field as it was.
	/// </summary>
	public static void Set<T>(ref T field, string key, Dictionary<string, Component> dic) where T : Component
	{
		Component c;
		if (dic != null && dic.TryGetValue(key, out c))
		{
			T typed = c as T;
			if (typed != null)
			{
				field = typed;
			}
		}
	}

	static string CleanName(string name)
	{
		if (name != null && name.EndsWith(CLONE_SUFFIX))
		{
			return name.Substring(0, name.Length - CLONE_SUFFIX.Length).Trim();
		}
		return name;
	}
}
