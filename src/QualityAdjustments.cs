/*
 * Chooses a texture quality tier from the device's processor count and total RAM, then applies it
 * to Unity's master texture limit. Default needs more than two processors and a RAM total at or
 * above the threshold. Anything else is Low, unless DEBUG_FORCE_QUALITY holds a value.
 */
using UnityEngine;

public static class QualityAdjustments
{
    public enum QualityOption
    {
        Default,
        Low,
    }

    private const long RAM_MEMORY_THRESHOLD = 1400000000;
    public static readonly QualityOption? DEBUG_FORCE_QUALITY = null;

    static long? _totalRamMemory = null;
    static long TotalRamMemory
    {
        get
        {
            // The RAM total is queried once and cached for later reads.
            if (!_totalRamMemory.HasValue)
                _totalRamMemory = CaptureAndSaveLib.RamMemoryUtil.TotalRamMemory;
            return _totalRamMemory.Value;
        }
    }

    public static QualityOption QualityLevel
    {
        get
        {
            if (DEBUG_FORCE_QUALITY.HasValue)
            {
                return DEBUG_FORCE_QUALITY.Value;
            }
            else
            {
                if (SystemInfo.processorCount > 2 && TotalRamMemory >= RAM_MEMORY_THRESHOLD)
                {
                    return QualityOption.Default;
                }
                return QualityOption.Low;
            }
        }
    }

    static int MasterTextureLimit
    {
        get
        {
            switch(QualityLevel)
            {
                case QualityOption.Low:
                    return 1;
            }
            return 0;
        }
    }

    public static void AutoAdjustQualitySettings()
	{
		// Low maps to limit 1 and Default to 0. For example, a current limit of 0 on a Low device
		// is raised to 1 and logged as reduced, and the second test then sees equal values.
		if (QualitySettings.masterTextureLimit < MasterTextureLimit)
		{
			QualitySettings.masterTextureLimit = MasterTextureLimit;
			Debug.Log("Reduced master texture quality level");
		}
		if (QualitySettings.masterTextureLimit > MasterTextureLimit)
		{
			QualitySettings.masterTextureLimit = MasterTextureLimit;
			Debug.Log("Increased master texture quality level");
		}
	}
}
