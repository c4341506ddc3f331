// The galaxy map of the hangar: Map, its menu (PlanetMenu) and the planets, wired the way Map.cs and PlanetMenu.cs read them.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class MapPart
    {
        /// <summary>The map and its (inactive) menu; the planet list inside is later work.</summary>
        public static Map Build(Transform canvas, CameraSwipeController swipe, HangarTutorial tutorial, Droid droid)
        {
            var go = Kit.Panel("Map", canvas);
            var map = go.AddComponent<Map>();
            map.cameraController = swipe;
            map.hangarTutorial = tutorial;
            map.planets = Kit.Go("Planets", go.transform).transform;
            map.onSelectedLocationEvent = new Map.selectedLocationEvent();
            map.onPreSelectedLocationEvent = new Map.preSelectedLocationEvent();
            var mapUI = Kit.Panel("MapUI", go.transform);
            Kit.Animator(mapUI, "mapMenuIdle", "mapMenuIntro", "mapMenuOutro");
            map.mapUI = mapUI;
            map.mapOverlayUI = Kit.Panel("MapOverlayUI", go.transform);
            map.flicker = HangarScene.Flicker("MapBackground", mapUI.transform);
            var planetMenu = Kit.Panel("PlanetMenu", mapUI.transform).AddComponent<PlanetMenu>();
            planetMenu._map = map;
            planetMenu._droid = droid;
            planetMenu._mapMenuAnimator = mapUI.GetComponent<Animator>();
            mapUI.SetActive(false);
            map.mapOverlayUI.SetActive(false);
            return map;
        }
    }
}
