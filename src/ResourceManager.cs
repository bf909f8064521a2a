using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Resource caching and management are at here.
/// </summary>
public class ResourceManager : Manager<ResourceManager>
{
    /// <summary>
    /// "LoadCompletedHandler" defined to specify resource loaded.
    /// </summary>
    public delegate void LoadCompletedHandler<ResourceType>(ResourceType component);

    /// <summary>
    /// "PreloadCompletedHandler" defined to specify resource preload finished.
    /// </summary>
    public delegate void PreloadCompletedHandler();

    /// <summary>
    /// Per-type path taken from ResourceAttribute, looked up once by reflection.
    /// </summary>
    protected Dictionary<Type, string> pathCacheStore;

    /// <summary>
    /// Cache key is "type#path", so the same path loaded as two component types gets two entries.
    /// </summary>
    protected Dictionary<string, Component> resourceCacheStore;

    /// <summary>
    /// Holds only in-flight async loads. Removing a key here cancels delivery, but the Unity
    /// request itself keeps running.
    /// </summary>
    protected Dictionary<string, ResourceRequest> resourceLoadingRequests;

    /// <summary>
    /// Load specified resource as immediatly.
    /// </summary>
    public ResourceType Load<ResourceType>(string path) where ResourceType : Component
    {
        var key = GetCacheKey<ResourceType>(path);
        Component resource;

        // Stop all request if would like to immediatly load, AKA: force.
        if (resourceLoadingRequests.ContainsKey(key))
        {
            resourceLoadingRequests.Remove(key);
        }

        // Cache resource in asset if not exist.
        if (!resourceCacheStore.TryGetValue(key, out resource))
        {
            var asset = Resources.Load<ResourceType>(path);

            resource = asset;
            resourceCacheStore.Add(key, asset);
        }

        return resource as ResourceType;
    }

    /// <summary>
    /// Load specified resource as immediatly.
    /// </summary>
    public ResourceType Load<ResourceType>() where ResourceType : Component
    {
        return Load<ResourceType>(GetResourcePath<ResourceType>());
    }

    /// <summary>
    /// Perload specified resource as an asynchronous.
    /// </summary>
    public void Preload<ResourceType>(MonoBehaviour instance, string path, LoadCompletedHandler<ResourceType> handler = null) where ResourceType : Component
    {
        var key = GetCacheKey<ResourceType>(path);
        Component resource;

        if (handler == null)
        {
            handler = delegate { };
        }

        // Skip if resource already cached or currently on loading state.
        if (!resourceCacheStore.TryGetValue(key, out resource) && !resourceLoadingRequests.ContainsKey(key))
        {
            var request = Resources.LoadAsync<ResourceType>(path);

            // Until waits for both conditions. If Load or Unload removed the key, the wait never
            // ends and the coroutine stays alive with no result.
            instance.StartCoroutine(Coroutine.Chain(instance,
                Coroutine.Do(() => resourceLoadingRequests.Add(key, request)),
                Coroutine.Until(() => request.isDone && resourceLoadingRequests.ContainsKey(key), true),
                Coroutine.Do(() =>
                {
                    // Also guards against a synchronous Load having cached the key first, which
                    // would make Add throw.
                    if (resourceLoadingRequests.ContainsKey(key) && !resourceCacheStore.ContainsKey(key))
                    {
                        var asset = request.asset as ResourceType;

                        resourceCacheStore.Add(key, asset);
                        resourceLoadingRequests.Remove(key);

                        handler(asset);
                    }
                })
            ));
        }
        else if (resource == null)
        {
            // Still loading: the handler gets the resource once the first request has cached it.
            instance.StartCoroutine(Coroutine.Chain(instance,
                Coroutine.Until(() => resourceCacheStore.ContainsKey(key), true),
                Coroutine.Do(() => handler(resourceCacheStore[key] as ResourceType))));
        }
        else
        {
            handler(resource as ResourceType);
        }
    }

    public void Preload<ResourceType>(MonoBehaviour instance, LoadCompletedHandler<ResourceType> handler = null) where ResourceType : Component
    {
        Preload<ResourceType>(instance, GetResourcePath<ResourceType>(), handler);
    }

    /// <summary>
    /// Perload a sequential assets.
    /// </summary>
    public void SequentialAssetPreload<ResourceType>(MonoBehaviour instance, IList<string> paths, PreloadCompletedHandler callback) where ResourceType : Component
    {
        LoadCompletedHandler<ResourceType> preload = null;
        var enumerator = paths.GetEnumerator();

        preload = (component) =>
        {
            if (enumerator.MoveNext())
            {
                Preload<ResourceType>(instance, enumerator.Current, preload);
            }
            else if (callback != null)
            {
                callback();
            }
        };

        // Kicks off the chain. The null argument is ignored.
        preload(null);
    }

    /// <summary>
    /// Unload specified resource from memory.
    /// </summary>
    /// <remarks>
    /// This method provides a way to unload a resource from memory.
    /// Must be checked if this had imported in scene.
    /// </remarks>
    public void Unload<ResourceType>(string path) where ResourceType : Component
    {
        var key = GetCacheKey<ResourceType>(path);
        Component resource;

        // Stop defined loading request if stil on loading state.
        if (resourceLoadingRequests.ContainsKey(key))
        {
            resourceLoadingRequests.Remove(key);
        }

        // Remove resource from cached-store and unload it if defined exist. A prefab's component
        // is no single asset, so the assets no longer referenced are unloaded.
        if (resourceCacheStore.TryGetValue(key, out resource))
        {
            resourceCacheStore.Remove(key);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Unload specified resource from memory.
    /// </summary>
    /// <remarks>
    /// This method provides a way to unload a resource from memory.
    /// Must be checked if this had imported in scene.
    /// </remarks>
    public void Unload<ResourceType>() where ResourceType : Component
    {
        Unload<ResourceType>(GetResourcePath<ResourceType>());
    }

    /// <summary>
    /// Clear cache, cancel on-loading tasks and unload all assets from memory.
    /// </summary>
    public override void Reset()
    {
        // Recreate cache store or cache stored items.
        if (pathCacheStore == null)
        {
            pathCacheStore = new Dictionary<Type, string>();
        }
        else
        {
            pathCacheStore.Clear();
        }

        // Recreate cache store or unload cached resources.
        if (resourceCacheStore == null)
        {
            resourceCacheStore = new Dictionary<string, Component>();
        }
        else
        {
            // The references are dropped, then the assets no longer referenced are unloaded.
            // Pending requests are only forgotten.
            resourceCacheStore.Clear();
            Resources.UnloadUnusedAssets();
        }

        // Recreate loading store or cancel on-loading tasks.
        if (resourceLoadingRequests == null)
        {
            resourceLoadingRequests = new Dictionary<string, ResourceRequest>();
        }
        else
        {
            resourceLoadingRequests.Clear();
        }
    }

    /// <summary>
    /// Return specifed key with generics and raw path.
    /// </summary>
    protected string GetCacheKey<ResourceType>(string path)
    {
        // For example, Foo with "ui/panel" gives "Foo#ui/panel".
        return string.Format("{0}#{1}", typeof(ResourceType), path);
    }

    /// <summary>
    /// Return cached path if exist.
    /// </summary>
    /// <remarks>
    /// This method requires every resources had a specific class and "ResourceAttribute" defined with path.
    /// 
    /// Resource classes must be inherited from Component class and MonoBehaviour is recommended.
    /// </remarks>
    protected string GetResourcePath<ResourceType>()
    {
        string location;
        var type = typeof(ResourceType);

        // Cached if need, this means path is constant value.
        if (!pathCacheStore.TryGetValue(type, out location))
        {
            var attribute = Attribute.GetCustomAttribute(typeof(ResourceType), typeof(ResourceAttribute));
            var resource = attribute as ResourceAttribute;

            // "ResourceAttribute" is prove defined by user.
            if (resource == null)
            {
                Debug.LogError("Can't find specified prefab!");
            }

            location = resource.path;
            pathCacheStore.Add(type, location);
        }

        return location;
    }
}
