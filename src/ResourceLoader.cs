/*
 * Creates scene objects from prefabs under Resources, caching each loaded prefab by its path so
 * that repeated spawns of the same name load it only once. Both Instantiate overloads go through
 * Load: one can reparent the new object and zero its local position, the other places it at a
 * world position and rotation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper class which creates a game object in the scene.
/// Reads the prefab from resources.
/// </summary>

public class ResourceLoader
{
    static readonly Dictionary<string, GameObject> gameObjects = new Dictionary<string, GameObject>();

    public static GameObject Instantiate(string name, GameObject parent = null, bool resetPos = false)
    {
        GameObject ret = Object.Instantiate(Load(name)) as GameObject;

        if (parent != null)
        {
            ret.transform.parent = parent.transform;
        }
        if (resetPos)
        {
            ret.transform.localPosition = Vector3.zero;
        }

        return ret;
    }

    public static GameObject Instantiate(string name, Vector3 position, Quaternion rotation)
    {
        return Object.Instantiate(Load(name), position, rotation) as GameObject;
    }

    static GameObject Load(string name)
    {
        // A failed load stores null as well, so ContainsKey stays true and that name is not looked
        // up again.
        if (!gameObjects.ContainsKey(name))
        {
            gameObjects[name] = Resources.Load<GameObject>(name);
        }

        return gameObjects[name];
    }
}
