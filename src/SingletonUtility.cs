/*
 * Returns a component from a scene object found by name. Failing that, it instantiates a
 * same-named prefab from Resources and keeps it alive across scene loads.
 */
using UnityEngine;

public static class SingletonUtility
{
    public const string PrefabFolder = "Prefabs/";

    public static ComponentType LoadSingleton<ComponentType>(string prefabName)
        where ComponentType : Component
    {
        GameObject instanceGO = GameObject.Find(prefabName);
        if (instanceGO == null)
        {
            return (LoadSingletonFromPrefab<ComponentType>(prefabName));
        }

        return instanceGO.GetComponent<ComponentType>();
    }

    static ComponentType LoadSingletonFromPrefab<ComponentType>(string prefabName)
        where ComponentType : Component
    {
        // A prefab name of Player resolves to the Resources path Prefabs/Player.
        string path = PrefabFolder + prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;

        if (prefab == null) return null;
        GameObject instanceGO = Object.Instantiate(prefab) as GameObject;

        if (instanceGO == null) return null;
        // Renaming to prefabName drops Unity's (Clone) suffix, so later GameObject.Find calls
        // locate this instance instead of creating another.
        instanceGO.name = prefabName;
        Object.DontDestroyOnLoad(instanceGO); 

        return instanceGO.GetComponent<ComponentType>();
    }
}
