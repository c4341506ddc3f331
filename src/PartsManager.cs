using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartsManager
{
    private static PartsManager _instance = null;

    public static PartsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PartsManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// What the player has gained beyond the catalogue's starting set. A part is new from its
    /// unlock until the picker first displays it; the display time is kept so the badge stays for
    /// the rest of that picker session.
    /// </summary>
    [Serializable]
    public class PartsProgress
    {
        public List<string> unlockedParts = new List<string>();
        public List<string> newParts = new List<string>();
        public Dictionary<string, DateTime> displayedAt = new Dictionary<string, DateTime>();
        public bool unlockAllPending;
    }

    List<Part> allParts;

    Dictionary<string, Part> partsByName;

    PartsProgress progress;

    string partsProgressKey = "/PartsManagerPartsProgress";

    // Must not read MissionsManager.Instance: MissionsManager builds its missions through this
    // class, so the two lazy singletons would create each other without end.
    protected PartsManager()
    {
        allParts = PartsFactory.getAllParts();
        partsByName = new Dictionary<string, Part>();
        foreach (var part in allParts)
        {
            partsByName[part.fileName] = part;
        }

        progress = DataManager.loadEntityAtPath<PartsProgress>(partsProgressKey) ?? new PartsProgress();

        // An unlock of everything that was flagged but did not finish (e.g. the app was closed
        // during unlockAllPartsAsync) is completed now.
        if (progress.unlockAllPending)
        {
            unlockAllParts();
        }
    }

    public Part partForName(string fileName)
    {
        Part part;
        if (fileName != null && partsByName.TryGetValue(fileName, out part))
        {
            return part;
        }

        Debug.Log("Warning: Did not find part with name: " + fileName);

        return null;
    }

    public List<Part> allPartsOfType(ModelSegmentType type)
    {
        return allParts.FindAll(x => x.partType == type);
    }

    /// <summary>
    /// Locked = not unlocked at start and not unlocked since. Names outside the catalogue are not
    /// locked.
    /// </summary>
    public bool isPartLocked(string prefab)
    {
        Part part;
        if (prefab == null || !partsByName.TryGetValue(prefab, out part))
        {
            return false;
        }

        return !part.unlockedAtStart && !progress.unlockedParts.Contains(prefab);
    }

    /// <summary>
    /// New while not yet displayed, and also when first displayed after since, so a picker opened
    /// at since keeps showing the badges it caused to be marked.
    /// </summary>
    public bool isPartNew(string prefab, DateTime since)
    {
        if (prefab == null || !progress.newParts.Contains(prefab))
        {
            return false;
        }

        DateTime displayed;
        return !progress.displayedAt.TryGetValue(prefab, out displayed) || displayed >= since;
    }

    public void markAsDisplayed(string[] prefabs)
    {
        var now = DateTime.UtcNow;
        bool changed = false;

        foreach (var prefab in prefabs)
        {
            if (progress.newParts.Contains(prefab) && !progress.displayedAt.ContainsKey(prefab))
            {
                progress.displayedAt[prefab] = now;
                changed = true;
            }
        }

        if (changed)
        {
            saveProgress();
        }
    }

    /// <summary>
    /// The parts unlocked as new that no picker has displayed yet.
    /// </summary>
    public List<Part> getAllNewParts()
    {
        return progress.newParts.Where(x => !progress.displayedAt.ContainsKey(x)).Select(x => partForName(x)).Where(x => x != null).ToList();
    }

    /// <summary>
    /// Ignores null (empty reward slots) and parts that are already unlocked.
    /// </summary>
    public void unlockPart(Part part, bool markNew)
    {
        if (unlock(part, markNew))
        {
            saveProgress();
        }
    }

    bool unlock(Part part, bool markNew)
    {
        if (part == null || !isPartLocked(part.fileName))
        {
            return false;
        }

        progress.unlockedParts.Add(part.fileName);

        if (markNew && !progress.newParts.Contains(part.fileName))
        {
            progress.newParts.Add(part.fileName);
            progress.displayedAt.Remove(part.fileName);
        }

        return true;
    }

    /// <summary>
    /// Records that every part is to be unlocked, so the unlock is completed at the next start if
    /// it is interrupted.
    /// </summary>
    public void flagUnlockAllParts()
    {
        progress.unlockAllPending = true;

        saveProgress();
    }

    public void unlockAllParts()
    {
        foreach (var part in allParts)
        {
            unlock(part, true);
        }

        progress.unlockAllPending = false;

        saveProgress();
    }

    /// <summary>
    /// Unlocks perFrame parts per frame, then saves once.
    /// </summary>
    public IEnumerator unlockAllPartsAsync(int perFrame)
    {
        int count = 0;

        foreach (var part in allParts.ToList())
        {
            if (unlock(part, true) && ++count % Mathf.Max(1, perFrame) == 0)
            {
                yield return null;
            }
        }

        progress.unlockAllPending = false;

        saveProgress();
    }

    void saveProgress()
    {
        DataManager.saveEntityAtPath(progress, partsProgressKey);
    }

    // debugging
    #region
    public void resetPartsProgress()
    {
        DataManager.deleteEntryAtPath(partsProgressKey);

        progress = new PartsProgress();

        saveProgress();
    }
    #endregion
}
