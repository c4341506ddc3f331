/*
 * Shows which feature icons apply to a planet. Each container pairs a PlanetFeature value with an
 * icon object. SetFeatures fades in the icons whose value appears in the given array and fades out
 * the rest, while HideAll fades them all out. AnimateItem does both with a 0.4-second LeanTween
 * that drives image alpha and slides the icon vertically.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetFeatures : MonoBehaviour {

    [System.Serializable]
    public struct PlanetFeatureContainer
    {
        public PlanetFeature _planetFeature;
        public GameObject _planetFeatureObject;
    }

    public PlanetFeatureContainer[] _planetFeatures;

    public void SetFeatures(PlanetFeature[] features)
    {
        for (int i = 0; i < _planetFeatures.Length; ++i)
        {
            bool active = false;
            for (int j = 0; j < features.Length; ++j)
            {
                if(features[j] == _planetFeatures[i]._planetFeature)
                {
                    active = true;
                    break;
                }
            }
            AnimateItem(_planetFeatures[i]._planetFeatureObject, active, 0);
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < _planetFeatures.Length; ++i)
        {
            AnimateItem(_planetFeatures[i]._planetFeatureObject, false, 0);
        }
    }

    void AnimateItem(GameObject item, bool active, float delay)
    {
        Image itemImage = item.GetComponent<Image>();

        if (active)
        {
            item.SetActive(true);
        }

        // Stops any fade still running on this item from an earlier call before the new one
        // starts.
        LeanTween.cancel(item);

        // Fading in starts from the current alpha; fading out always starts from 1.
        LTDescr tweenDescr = LeanTween.value(item,
            active ? itemImage.color.a : 1.0f,
            active ? 1.0f : 0.0f,
            0.4f)
            .setDelay(delay)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float progress) =>
            {
                Color itemImageColor = itemImage.color;
                itemImageColor.a = progress;
                itemImage.color = itemImageColor;

                RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                Vector3 itemPosition = itemRectTransform.anchoredPosition;
                // Y runs from -106.5 at progress 0 to -56.5 at progress 1, so icons rise 50 units
                // as they appear.
                itemPosition.y = -(56.5f) - 50.0f * (1.0f - progress);
                itemRectTransform.anchoredPosition = itemPosition;
            }).setOnComplete((object target) =>
            {
                if (!active)
                    item.SetActive(false);
            });
    }
}
