// The minifig prefabs (Resources Characters/Minifigs/<minifig file> of every pilot of CharactersFactory: a blank
// figure about one unit tall once MinifigScript scales it by 30, with its Animator) and the animator controllers
// MinifigScript picks by name and location (AnimatorControllers/AnimatorController*): an idle state and the
// reactions AnimatorControllerScript triggers, each going back to idle when played.
using UnityEngine;

namespace Player
{
    public static class Minifigs
    {
        static readonly string[] Reactions = { "happy", "disappointed", "forceReact", "fallForward", "fallBack", "fallForwardStandUp", "fallBackStandUp" };

        public static void Register()
        {
            foreach (var c in CharactersFactory.allCharacters())
            {
                string file = c.characterMiniFigFileName;
                Engine.RegisterResource("Characters/Minifigs/" + file, () => Minifig(file));
            }
            foreach (var name in new[] { "Minifig", "MinifigHoth", "MinifigJakku", "MinifigLothal", "MinifigWheel", "Wampa", "Roger", "BB8" })
                Engine.RegisterResource("AnimatorControllers/AnimatorController" + name, () => Controller("AnimatorController" + name));
        }

        static Object Minifig(string file)
        {
            var go = Kit.Go(file);
            Kit.Model("Body", go.transform, new Vector3(0, 0.5f / 30, 0)).transform.localScale = Vector3.one / 30;
            go.AddComponent<Animator>();
            return go;
        }

        static Object Controller(string name)
        {
            var controller = new RuntimeAnimatorController { name = name };
            controller.AddState("idle");
            controller.AddTransition(null, "idle", "idle");
            foreach (var r in Reactions)
            {
                controller.AddState(r, 1.5f);
                controller.AddTransition(null, r, r);
                controller.AddTransition(r, "idle");
            }
            return controller;
        }
    }
}
