// Builder for Prefabs/droid_assembly: the first-run piece where the player holds to pull the droid together —
// its touch input, camera, broken parts (start pieces with rigidbodies, end pieces where they belong), force
// canvas with vignette and progress bar, the spinner and the force hands.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class DroidAssemblyPrefab
    {
        public static Object Build()
        {
            var root = Kit.Go("droid_assembly");
            var assembly = root.AddComponent<DroidAssembly>();
            assembly.touch = root.AddComponent<ReactiveTouch>();

            // The camera container sits 8 units in front of the root and 1 unit up, and the camera
            // is parented to it, so moving or rotating the container carries the camera with it.
            var cameraContainer = Kit.Go("CameraContainer", root.transform, new Vector3(0, 1, -8));
            assembly.cameraContainer = cameraContainer.transform;
            // The camera starts at the container's world position with no rotation.
            assembly.droidAssemblyCamera = Kit.Camera("DroidAssemblyCamera", cameraContainer.transform.position, Quaternion.identity, false, cameraContainer.transform);
            // A camera with a higher depth draws after cameras with a lower one, so depth 1 puts
            // this view over a depth-0 camera.
            assembly.droidAssemblyCamera.depth = 1;
            // The zoom point is at the same height as the container but 3 units nearer the droid
            // (z of -5 against -8).
            assembly.cameraZoomPoint = Kit.Go("CameraZoomPoint", root.transform, new Vector3(0, 1, -5)).transform;
            assembly.gravityDir = Kit.Model("GravityDir", root.transform).transform;

            var model = Kit.Go("DroidModel", root.transform);
            assembly.droidModel = model.transform;
            var pieces = Kit.Go("DroidPieces", root.transform);
            assembly.droidPieces = pieces.transform;
            // The order of these names fixes each part's index in parts, which pairs every end
            // piece with the start piece of the same name.
            string[] names = { "Head", "Body", "LeftLeg", "RightLeg" };
            assembly.parts = new DroidPart[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // End pieces stack downward 0.5 apart under DroidModel: Head at y 1.5, Body 1.0,
                // LeftLeg 0.5 and RightLeg 0.
                var end = Kit.Model(names[i], model.transform, new Vector3(0, 1.5f - i * 0.5f, 0));
                // Start pieces lie in a row at y -1 under DroidPieces, at x -1.5, -0.5, 0.5 and
                // 1.5 for i from 0 to 3.
                var start = Kit.Model(names[i] + "Piece", pieces.transform, new Vector3(i - 1.5f, -1, 0), true);
                // Only the start pieces get a Rigidbody; the end pieces stay where they are
                // placed.
                start.AddComponent<Rigidbody>();
                // startPos and startRot are read after the piece is placed, so they record its
                // world pose at build time.
                assembly.parts[i] = new DroidPart { startPiece = start.transform, endPiece = end.transform, startPos = start.transform.position, startRot = start.transform.rotation };
            }
            assembly.droidBlueMaterial = Kit.Material("droid_blue");
            assembly.droidDefaultMaterial = Kit.Material("droid_default");

            var canvas = Kit.Canvas("ForceCanvas", 50);
            // Passing false keeps the canvas's local values instead of adjusting them to hold its
            // world placement under root.
            canvas.transform.SetParent(root.transform, false);
            assembly.forceCanvas = (RectTransform)canvas.transform;
            assembly.forceFocusPoint = Kit.Ui("ForceFocusPoint", canvas.transform, 0, 0, 10, 10).transform;
            assembly.vignette = Kit.Panel("Vignette", canvas.transform).AddComponent<RawImage>();
            // With raycastTarget off, the panel-sized vignette is skipped by UI raycasts and does
            // not catch touches.
            assembly.vignette.raycastTarget = false;
            var bar = Kit.Ui("ProgressBar", canvas.transform, 0, 0, 200, 200);
            assembly.progressBarTransform = bar.transform;
            assembly.progressBarImage = Kit.Ui("ProgressBarImage", bar.transform, 0, 0, 200, 200).AddComponent<RawImage>();
            // The outline is 210 square against the image's 200, a 5 pixel margin on each side.
            assembly.progressBarOutlineImage = Kit.Ui("ProgressBarOutline", bar.transform, 0, 0, 210, 210).AddComponent<RawImage>();
            assembly.progressBarTextureDefault = Kit.Texture("progress_default");
            // The chained assignment turns off raycasts on both the bar image and its outline.
            assembly.progressBarImage.raycastTarget = assembly.progressBarOutlineImage.raycastTarget = false;

            var spinnerGo = Kit.Ui("DroidSpinner", canvas.transform, 0, 0, 300, 300);
            var spinner = spinnerGo.AddComponent<DroidSpinner>();
            // The three circles are 300, 250 and 200 square, all centred on the spinner.
            spinner.circle1 = Kit.Image("Circle1", spinnerGo.transform, 0, 0, 300, 300).transform;
            spinner.circle2 = Kit.Image("Circle2", spinnerGo.transform, 0, 0, 250, 250).transform;
            spinner.circle3 = Kit.Image("Circle3", spinnerGo.transform, 0, 0, 200, 200).transform;
            // The search covers every Image under the spinner, so all three circles stop catching
            // touches.
            foreach (var c in spinnerGo.GetComponentsInChildren<Image>()) c.raycastTarget = false;
            var spinAnim = Kit.Go("SpinnerAnimation", spinnerGo.transform);
            spinner.animator = spinAnim.AddComponent<Animator>();
            spinner.animator.AddState("intro", 1f, new DroidSpinIntroComplete());
            spinner.animator.AddState("spin");
            spinner.animator.AddState("outro");
            // intro's only outgoing transition leads to spin.
            spinner.animator.AddTransition("intro", "spin");
            // outro gets a transition with a null source and the trigger outro, the same form used
            // for forceStart and forceStop below.
            spinner.animator.AddTransition(null, "outro", "outro");
            assembly.droidSpinner = spinner;

            // The hands start at y -20, far below the droid parts, which sit between y -1 and 1.5.
            assembly.forceHands = Kit.Model("ForceHands", root.transform, new Vector3(0, -20, 0));
            assembly.animatorController = Kit.Animator(assembly.forceHands, "idle", "forceStart", "forceStop");
            assembly.animatorController.AddTransition(null, "forceStart", "forceStart");
            assembly.animatorController.AddTransition(null, "forceStop", "forceStop");
            return root;
        }
    }
}
