/*
 * Loads assets through Resources and unloads each one on whichever comes first: the shared
 * level-loaded stream firing or the owning GameObject being destroyed. Every loading helper
 * funnels into UnloadAssetWith, which keeps only a weak reference to the asset and subscribes a
 * one-shot stream that calls Resources.UnloadAsset.
 */
using System;
using UnityEngine;
using System.Linq;
using UniRx;
using UniRx.Triggers;

public static class UnloadAssetRx
{
	public static UnityEngine.Object UnloadAssetWith(UnityEngine.Object asset,UnityEngine.Component component)
	{
		UnloadAssetWith (asset,component.gameObject);
		return asset;
	}
	public static UnityEngine.Object UnloadAssetWith(UnityEngine.Object asset,UnityEngine.GameObject gameObject)
	{
		// The weak reference lets the asset be collected before the trigger fires; in that case
		// null is passed to UnloadAsset.
		var assetWeak = new WeakReference (asset);
		UnloadAssetWith (assetWeak, gameObject);
		return asset;
	}
    static void UnloadAssetWith(WeakReference assetWeak, UnityEngine.GameObject gameObject)
    {
        // Switching to the shared level-loaded stream waits one frame after subscription, so a
        // level load during the current frame is not seen.
        var levelLoaded =Observable.Defer(() => Observable.Return(Unit.Default).DelayFrame(1).Select(x => ObservableOnLevelWasLoaded.Instance.AsUnitObservable())).Switch();
        var destroyed = gameObject.OnDestroyAsObservable();

        levelLoaded.Merge(destroyed).Take(1).FirstOrDefault().Track().Subscribe(x =>
        {
            try{
				var asset = assetWeak.IsAlive ? assetWeak.Target as UnityEngine.Object : null;
                Resources.UnloadAsset(asset);
            }catch(Exception)
            {
            }
        });
    }
	public static T LoadAssetAndUnloadWith<T>(string path,UnityEngine.Component component) where T:UnityEngine.Object
	{
		return UnloadAssetWith (Resources.Load<T> (path), component) as T;
	}
    public static T LoadAssetAndUnloadWith<T>(string path,UnityEngine.GameObject gameObject) where T : UnityEngine.Object
    {
        return UnloadAssetWith(Resources.Load<T>(path), gameObject) as T;
    }
    public static T LoadAssetAutoUnload<T>(this GameObject gameObject, string path) where T : UnityEngine.Object
    {
        return LoadAssetAndUnloadWith<T>(path,gameObject);
    }
    public static T LoadAssetAutoUnload<T>(this Component component,string path) where T:UnityEngine.Object
	{
		return LoadAssetAndUnloadWith<T> (path, component);
	}
}
