/*
 * Null-tolerant wrappers around Unity's activate, add-component and destroy calls, plus a path
 * builder for log lines. Each existence check uses Unity's overloaded truth test, so a destroyed
 * object counts as missing just as null does. The Component and array overloads funnel into the
 * single GameObject version of SetActiveIfExists.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers for GameObjects that may be missing (unset or destroyed references).
/// </summary>
public static class GameObjectUtils
{
	public static void SetActiveIfExists(this GameObject gameObject, bool active)
	{
		// SetActive is called only when the state differs, so an object already in the requested
		// state is left alone.
		if (gameObject && gameObject.activeSelf != active)
		{
			gameObject.SetActive(active);
		}
	}

	public static void SetActiveIfExists(this Component component, bool active)
	{
		if (component)
		{
			SetActiveIfExists(component.gameObject, active);
		}
	}

	public static void SetAllActive(bool active, params GameObject[] gameObjects)
	{
		if (gameObjects == null)
		{
			return;
		}

		foreach (var gameObject in gameObjects)
		{
			SetActiveIfExists(gameObject, active);
		}
	}

	public static T AddMissingComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		return component ? component : gameObject.AddComponent<T>();
	}

	public static void Destroy(Object obj)
	{
		if (obj)
		{
			Object.Destroy(obj);
		}
	}

	// Destroys every child of parent, now when immediate, else at the end of the frame.
	public static void DestroyChildren(this GameObject parent, bool immediate = false)
	{
		if (parent)
		{
			DestroyChildren(parent.transform, immediate);
		}
	}

	public static void DestroyChildren(this Transform parent, bool immediate = false)
	{
		if (!parent)
		{
			return;
		}

		// Walks from the last child down, because DestroyImmediate detaches a child at once and
		// would shift the indices of a forward loop.
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if (immediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				Object.Destroy(child);
			}
		}
	}

	// "Root/Parent/Child" for a log line.
	public static string GetHierarchicalPath(GameObject gameObject)
	{
		if (!gameObject)
		{
			return "null";
		}

		var path = new StringBuilder(gameObject.name);
		for (Transform t = gameObject.transform.parent; t != null; t = t.parent)
		{
			// Each ancestor's name is prepended with a slash: for Wheel under Car under Root, the
			// path goes Wheel, then Car/Wheel, then Root/Car/Wheel.
			path.Insert(0, '/').Insert(0, t.name);
		}
		return path.ToString();
	}
}
