// The remaining scene files GameState's tables name. HyperSpace plays what its animation events did; Empty holds
// no scripts of src/; Tunnel and PhotoBooth hold none either, only a way back; the others get a minimal scene
// (camera, event system, sounds) until later work builds their scripts in.
using System.Collections;
using UnityEngine;

namespace Player
{
    public static class OtherScenes
    {
        public static void Empty() { }

        public static void Minimal()
        {
            Kit.Camera("Main Camera", new Vector3(0, 0, -10), Quaternion.identity);
            Kit.EventSystem();
            Boot.Sounds();
        }

        public static void Back()
        {
            Minimal();
            Kit.Button("BackButton", Kit.Canvas("BackCanvas").transform, () => GameStateManager.instance.back(), -860, 460);
        }

        public static void HyperSpace()
        {
            Kit.Camera("Main Camera", new Vector3(0, 0, -10), Quaternion.identity);
            Boot.Sounds();
            var flare = Kit.Model("HyperSpeedFlare", null, new Vector3(0, 0, 5));
            var controller = flare.AddComponent<HyperSpeedFlareController>();
            flare.SetActive(false);  // placed hidden: Ending shows it
            Kit.Go("HyperSpaceAnimation").AddComponent<HyperSpaceAnimation>().flare = controller;
        }
    }

    /// <summary>
    /// Plays the hyperspace animation's events: Beginning, then Ending, then the landing call to
    /// GameStateManager.loadLocationSceneFromSpaceDelayed. Scaled time, so it waits while the load pauses time.
    /// </summary>
    public class HyperSpaceAnimation : MonoBehaviour
    {
        public HyperSpeedFlareController flare;
        public float beginAt = 0.5f, endAt = 2.5f, landAt = 3f;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(beginAt);
            flare.Beginning();
            yield return new WaitForSeconds(endAt - beginAt);
            flare.Ending();
            yield return new WaitForSeconds(landAt - endAt);
            GameStateManager.instance.loadLocationSceneFromSpaceDelayed();
        }
    }
}
