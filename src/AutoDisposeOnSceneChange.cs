using System;
using System.Collections.Generic;

/// <summary>
/// Registry of disposables that live until the next scene change. GameStateManager calls Clear
/// while the Empty scene is loaded, which disposes everything registered in the scene just left.
/// </summary>
public static class AutoDisposeOnSceneChange
{
    private static readonly List<IDisposable> disposables = new List<IDisposable>();

    /// <summary>
    /// Registers the disposable and returns it, so it can wrap a field initializer.
    /// </summary>
    public static T AutoDispose<T>(this T disposable) where T : IDisposable
    {
        if (disposable != null)
        {
            lock (disposables)
            {
                disposables.Add(disposable);
            }
        }
        return disposable;
    }

    /// <summary>
    /// Disposes every registered disposable and empties the registry. One failing Dispose does
    /// not stop the others.
    /// </summary>
    public static void Clear()
    {
        IDisposable[] current;
        lock (disposables)
        {
            current = disposables.ToArray();
            disposables.Clear();
        }
        foreach (IDisposable disposable in current)
        {
            try
            {
                disposable.Dispose();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
