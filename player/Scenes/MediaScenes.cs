// The Videos and Gallery scenes, and the mission bay's billboard. Tile and page templates stand in for the prefabs the
// scripts copy; they sit outside the lists the scripts walk.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the Videos and Gallery scenes in code and adds a billboard to an existing missions
    /// overview scene. Videos and Gallery each call OtherScenes.Minimal, create one canvas that
    /// carries the controller, and build one top-left tile template that the controller holds,
    /// along with full-screen player or detail panels. BillboardPart finds the
    /// MissionsOverviewController, places a 3D board relative to the main camera, and links the
    /// board, BillboardUI and the controller in both directions. TopLeft pins layout holders and
    /// templates to their parent's top-left corner. The three status behaviours at the end rewrite
    /// their Text every frame with what the player, a tile or the billboard currently shows.
    /// </summary>
    public static class MediaScenes
    {
        public static void Videos()
        {
            OtherScenes.Minimal();
            var canvas = Kit.Canvas("VideosCanvas").transform;
            // Videos and VideoLoader refer to each other, so both components are added before
            // either field is set.
            var videos = canvas.gameObject.AddComponent<Videos>();
            var loader = canvas.gameObject.AddComponent<VideoLoader>();
            videos.videoLoader = loader;
            loader.videos = videos;
            // The holder starts 60 units below the top edge and is measured from the top-left
            // corner.
            videos.contentHolder = TopLeft(Kit.Ui("ContentHolder", canvas, 0, -60, 1920, 900));

            // The thumb template gets an Image and a Button, so its copies can be drawn and
            // tapped.
            var thumb = TopLeft(Kit.Ui("VideoThumb", canvas, 0, 0, 400, 300)).gameObject;
            thumb.AddComponent<Image>();
            thumb.AddComponent<Button>();
            loader.thumbTemplate = thumb.AddComponent<VideoThumb>();
            loader.thumbTemplate.thumbnail = Kit.Ui("Thumbnail", thumb.transform, 0, 30, 380, 220).AddComponent<RawImage>();
            loader.thumbTemplate.titleText = Kit.Text("Title", thumb.transform, "", 0, -120, 380, 50);

            // The button is created with no handler. DropdownButton.toggle is attached afterwards
            // because the component has to exist before its method can be passed.
            var dropdownButton = Kit.Button("Dropdown", canvas, null, -700, 480, 400, 80);
            var dropdown = videos.dropdown = dropdownButton.gameObject.AddComponent<DropdownButton>();
            dropdownButton.onClick.AddListener(dropdown.toggle);
            dropdown.label = Kit.Text("Label", dropdownButton.transform, "", 0, 0, 380, 70);
            // The list starts 0 units high, 40 below the button's centre.
            dropdown.list = TopLeft(Kit.Ui("List", dropdownButton.transform, 0, -40, 400, 0));
            dropdown.itemTemplate = Kit.Button("DropdownItem", dropdown.list, null, 0, 0, 400, 60);
            TopLeft(dropdown.itemTemplate.gameObject);
            Kit.Text("ItemText", dropdown.itemTemplate.transform, "", 0, 0, 380, 50);

            // A black panel behind the video surface; the controls, status and close button live
            // inside it.
            var ui = videos.videoUI = Kit.Panel("VideoUI", canvas);
            ui.AddComponent<Image>().color = Color.black;
            var screen = Kit.Panel("VideoTexture", ui.transform);
            videos.videoTexture = screen.AddComponent<RawImage>();
            videos.mediaPlayer = screen.AddComponent<MediaPlayerCtrl>();
            // Tapping the video surface toggles the controls. Their CanvasGroup alpha is what
            // VideoStatus reads to report them as hidden.
            screen.AddComponent<Button>().onClick.AddListener(videos.toggleVideoControls);
            var controls = Kit.Ui("VideoControls", ui.transform, 0, -440, 1920, 200);
            videos.videoControls = controls.AddComponent<CanvasGroup>();
            videos.btnPlay = Kit.Button("PlayButton", controls.transform, videos.clickPlayButton, -860, 0, 120, 120);
            videos.btnSound = Kit.Button("SoundButton", controls.transform, videos.toggleSound, 860, 0, 120, 120);
            Kit.Button("CloseButton", controls.transform, videos.stopMovie, 860, 140, 120, 80);
            // The like button gets no click handler here; LikeButton is added onto the same
            // object.
            videos.likeButton = Kit.Button("LikeButton", controls.transform, null, 700, 0, 140, 120).gameObject.AddComponent<LikeButton>();
            videos.likeButton.likesText = Kit.Text("Likes", videos.likeButton.transform, "", 0, 0, 120, 60);
            var slider = Kit.Image("Slider", controls.transform, 0, 0, 1500, 60);
            videos.slider = slider.gameObject.AddComponent<Slider>();
            // The slider runs 0 to 100; Slider's minValue keeps its default of 0.
            videos.slider.maxValue = 100;
            // PointerTrigger reports press and release on the slider, and Videos is told at each
            // of those points.
            var drag = slider.gameObject.AddComponent<PointerTrigger>();
            drag.onDown.AddListener(videos.startSliderDrag);
            drag.onUp.AddListener(videos.stopSliderDrag);
            videos.texPlay = Kit.Sprite("play");
            videos.texPause = Kit.Sprite("pause");
            videos.soundOn = Kit.Sprite("sound_on");
            videos.soundOff = Kit.Sprite("sound_off");
            // The buttons start on the play and sound-on sprites, two of the four loaded just
            // above.
            videos.btnPlay.image.sprite = videos.texPlay;
            videos.btnSound.image.sprite = videos.soundOn;
            // The status text is a child of VideoUI, so it only shows while that panel is active.
            Kit.Text("VideoStatus", ui.transform, "", 0, 480, 900, 60).gameObject.AddComponent<VideoStatus>().videos = videos;

            videos.videoLoading = Kit.Panel("VideoLoading", canvas);
            Kit.Text("LoadingText", videos.videoLoading.transform, "LOADING", 0, 0, 400, 80);
            // Videos and Gallery both leave through GameStateManager.instance.back().
            Kit.Button("BackButton", canvas, () => GameStateManager.instance.back(), 860, 480, 120, 80);
        }

        public static void Gallery()
        {
            OtherScenes.Minimal();
            var canvas = Kit.Canvas("GalleryCanvas").transform;
            var gallery = canvas.gameObject.AddComponent<Gallery>();
            gallery.content = TopLeft(Kit.Ui("Content", canvas, 0, 0, 1920, 1080));

            var tile = TopLeft(Kit.Ui("GalleryThumb", canvas, 0, 0, 400, 400)).gameObject;
            tile.AddComponent<Image>();
            var thumb = gallery.thumbTemplate = tile.AddComponent<GalleryThumb>();
            // PrefabClick is given the thumb as its target and clickThumb as the method name.
            var click = tile.AddComponent<PrefabClick>();
            click.target = thumb;
            click.method = "clickThumb";
            thumb.thumbNail = Kit.Ui("ThumbNail", tile.transform, 0, 40, 380, 300).AddComponent<RawImage>();
            // PictureStatus watches the tile's own thumbnail RawImage.
            Kit.Text("Picture", tile.transform, "", 0, 150, 300, 50).gameObject.AddComponent<PictureStatus>().image = thumb.thumbNail;
            thumb.textTitle = Kit.Text("Title", tile.transform, "", 0, -150, 300, 50);
            thumb.likeButton = Kit.Button("LikeButton", tile.transform, null, 150, -150, 100, 60).gameObject.AddComponent<LikeButton>();
            thumb.likeButton.likesText = Kit.Text("Likes", thumb.likeButton.transform, "", 0, 0, 90, 50);
            // The pending and rejected overlays are full-tile panels, each carrying a fixed label.
            thumb.pendingDisplay = Kit.Panel("PendingDisplay", tile.transform);
            Kit.Text("PendingText", thumb.pendingDisplay.transform, "IN MODERATION");
            thumb.rejectedDisplay = Kit.Panel("RejectedDisplay", tile.transform);
            Kit.Text("RejectedText", thumb.rejectedDisplay.transform, "REJECTED");

            // The detail panel is black and covers the canvas; CloseDetail calls
            // gallery.closeDetail.
            gallery.detailPanel = Kit.Panel("Detail", canvas);
            gallery.detailPanel.AddComponent<Image>().color = Color.black;
            gallery.detailImage = Kit.Ui("DetailImage", gallery.detailPanel.transform, 0, 100, 1000, 700).AddComponent<RawImage>();
            gallery.detailTitle = Kit.Text("DetailTitle", gallery.detailPanel.transform, "", 0, -320, 1000, 60);
            gallery.detailDescription = Kit.Text("DetailDescription", gallery.detailPanel.transform, "", 0, -400, 1000, 80);
            Kit.Button("CloseDetail", gallery.detailPanel.transform, gallery.closeDetail, 860, 480, 120, 80);
            Kit.Button("BackButton", canvas, () => GameStateManager.instance.back(), -860, 480, 120, 80);
        }

        /// <summary>Adds the billboard to a missions overview scene that MissionsScenes.Overview made.</summary>
        public static void BillboardPart()
        {
            // The controller may be null. The board and UI still receive the value, but the
            // controller's back-links are set only when it was found.
            var controller = Object.FindObjectOfType<MissionsOverviewController>();
            // Without a main camera, an empty BillboardCameraRef object at its default placement
            // supplies the position and axes.
            var cam = Camera.main != null ? Camera.main.transform : Kit.Go("BillboardCameraRef").transform;
            // Up and to the left of the view, clear of the mission ship and the minifigs, so a tap's ray reaches it.
            var board = Kit.Model("Billboard", null, cam.position + cam.forward * 20f - cam.right * 8f + cam.up * 6f, true);
            // The board faces the same way as the camera and is scaled to 8 by 4 by 0.2 units, a
            // flat 2:1 screen.
            board.transform.rotation = cam.rotation;
            board.transform.localScale = new Vector3(8f, 4f, 0.2f);
            var billboard = board.AddComponent<Billboard>();

            // The canvas is created with 600 as its second argument.
            var canvas = Kit.Canvas("BillboardUI", 600);
            var ui = canvas.gameObject.AddComponent<BillboardUI>();
            // BillboardUI gets the board's MeshRenderer. BillboardStatus reports that renderer's
            // material texture as the screen.
            ui.billboardImageRenderer = board.GetComponent<MeshRenderer>();
            ui.missionsOverviewController = billboard.missionsOverviewController = controller;
            billboard.billboardUI = ui;
            if (controller != null)
            {
                controller.billBoard = billboard;
                controller.billboardUI = ui;
            }
            ui.slider = Kit.Panel("BillboardSlider", canvas.transform);
            ui.scrollRect = ui.slider.AddComponent<ScrollRect>();
            // The content starts 0 wide and 1080 high, pinned top-left so its anchoredPosition.x
            // counts from the left edge.
            ui.scrollRect.content = TopLeft(Kit.Ui("BillboardContent", ui.slider.transform, 0, 0, 0, 1080));
            ui.disclaimer = Kit.Panel("Disclaimer", canvas.transform);
            var t = canvas.transform;
            ui.infoButton = Kit.Button("BillboardInfo", t, ui.infoButtonSelected, 860, 480, 100, 80);
            ui.backButton = Kit.Button("BillboardBack", t, ui.backButonSelected, -860, 480, 100, 80);
            ui.closeButton = Kit.Button("BillboardClose", t, ui.closeButtonSelected, 740, 480, 100, 80);
            ui.leftButton = Kit.Button("BillboardLeft", t, ui.leftArrowSelected, -860, 0, 100, 160);
            ui.rightButton = Kit.Button("BillboardRight", t, ui.rightArrowSelected, 860, 0, 100, 160);

            // The page template is 2560 wide, the same width BillboardStatus divides by. It is a
            // child of the canvas rather than of the content, so it does not count in the
            // content's childCount. It starts inactive and becomes baseItem.
            var page = TopLeft(Kit.Ui("BillboardItem", t, 0, 0, 2560, 1080)).gameObject;
            var item = page.AddComponent<BillboardItem>();
            item.image = Kit.Panel("Image", page.transform).AddComponent<RawImage>();
            item.darkenImage = Kit.Panel("Darken", page.transform).AddComponent<Image>();
            item.preloader = Kit.Ui("Preloader", page.transform);
            item.text = Kit.Text("InfoText", page.transform, "", 0, 0, 1200, 300);
            item.topTitle = Kit.Text("TopTitle", page.transform, "", 0, 400, 1200, 80);
            item.bottomTitle = Kit.Text("BottomTitle", page.transform, "", 0, -400, 1200, 80);
            page.SetActive(false);
            ui.baseItem = page;
            Kit.Text("BillboardStatus", t, "", 0, -480, 900, 60).gameObject.AddComponent<BillboardStatus>().ui = ui;
        }

        /// <summary>
        /// Anchors and pivot at (0, 1) make anchoredPosition measure from the parent's top-left
        /// corner. The cast throws if the object has a plain Transform.
        /// </summary>
        static RectTransform TopLeft(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0, 1);
            return rt;
        }
    }

    /// <summary>Shows the player's state on the video screen, as the picture and the controls would: state, position
    /// (once a second of video) and the play and sound buttons' sprites.</summary>
    public class VideoStatus : MonoBehaviour
    {
        public Videos videos;

        void Update()
        {
            var p = videos.mediaPlayer;
            // Seek position and duration are each divided by 1000 before printing. The
            // hidden-controls note is added only when the controls' alpha is below 0.5.
            GetComponent<Text>().text = p.GetCurrentState() + " " + p.GetSeekPosition() / 1000 + "/" + p.GetDuration() / 1000 + " s, button "
                + Name(videos.btnPlay.image.sprite) + ", " + Name(videos.btnSound.image.sprite)
                + (videos.videoControls.alpha < 0.5f ? ", controls hidden" : "");
        }

        /// <summary>
        /// Prints "-" when the button has no sprite.
        /// </summary>
        static string Name(Sprite s) { return s != null ? s.name : "-"; }
    }

    /// <summary>Shows what a gallery tile's picture shows: the size of its picture, or the placeholder.</summary>
    public class PictureStatus : MonoBehaviour
    {
        public RawImage image;

        void Update()
        {
            // Prints "placeholder" when the RawImage is disabled or has no texture; otherwise it
            // prints something like "picture 512x256".
            GetComponent<Text>().text = image.enabled && image.texture != null ? "picture " + image.texture.width + "x" + image.texture.height : "placeholder";
        }
    }

    /// <summary>Shows what the billboard screen shows: open or closed, the page the pager rests on (once its move has
    /// ended), the arrows and the sizes of that page's picture and of the 3D screen's picture.</summary>
    public class BillboardStatus : MonoBehaviour
    {
        public BillboardUI ui;

        void Update()
        {
            var content = ui.scrollRect.content;
            // pages counts the content's children. The page is rounded from the scroll offset: an
            // anchoredPosition.x of -5120 gives 5120 / 2560 = 2, plus 1, so page 3. While the
            // content moves, the value rounds to the nearest page.
            int pages = content.childCount, page = Mathf.RoundToInt(-content.anchoredPosition.x / 2560f) + 1;
            GetComponent<Text>().text = (ui.GetComponent<Canvas>().enabled ? "open" : "closed") + ", page " + page + "/" + pages
                + (ui.leftButton.image.enabled ? " <" : "") + (ui.rightButton.image.enabled ? " >" : "")
                + ", picture " + (page <= pages ? Size(content.GetChild(page - 1).GetComponent<BillboardItem>().image.texture) : "-")
                + ", screen " + Size(ui.billboardImageRenderer.material.mainTexture);
        }

        /// <summary>
        /// Prints "blank" when there is no texture.
        /// </summary>
        static string Size(Texture t) { return t != null ? t.width + "x" + t.height : "blank"; }
    }
}
