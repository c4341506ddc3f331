/*
 * Checks the videos, gallery and mission-bay billboard screens against a local content server that
 * serves a copy of the player's example content. The constructor copies that folder into a unique
 * temp folder and serves it with a max age of 60. StartOnline points the game at it, and the tests
 * then drive each screen with the same clicks, taps and drags a player would use.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J19 videos, J20 gallery, J21 mission-bay billboard: the lists come from the example content files served by the
// server stand-in, the screens are driven the way a player would.
public class MediaTests : GameTest, IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "media-test-" + Guid.NewGuid().ToString("N"));
    readonly StubServer.ContentServer server;

    /// <summary>
    /// The public constructor the test runner calls; it chains to the private one so the compiler
    /// fills the caller-file parameter with this file's path.
    /// </summary>
    public MediaTests() : this(null) { }

    MediaTests(string unused, [CallerFilePath] string here = "")
    {
        // Two folders up from this test file, then player/content.
        string source = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "player", "content"));
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            // Relative paths are kept, so the served URLs match the content folder's layout.
            string target = Path.Combine(folder, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // Port 0 and a max age of 60; the game is given the port the server reports.
        server = StubServer.ContentServer.Start(folder, 0, 60);
    }

    void StartOnline(string scene) { Start(scene, false, "127.0.0.1:" + server.Port, 0.5f); }

    [Fact]
    public void VideosFilterByCategoryPlayPauseSeekAndReplayAfterTheEnd()
    {
        StartOnline("Videos");
        var videos = UnityEngine.Object.FindObjectOfType<Videos>();
        var player = videos.mediaPlayer;

        // The list opens and the third entry is picked.
        Act("click Dropdown", "click Item 2");
        Assert.Contains("[text] ItemText: Movies", Output.Lines);  // rows filled while the list was closed
        Assert.Equal("MOVIES", videos.dropdown.label.text);
        // The movie filter hides the falcon video and keeps the walker one.
        Assert.Null(GameObject.Find("Video falcon"));
        Assert.NotNull(GameObject.Find("Video walker"));
        Act("click Dropdown", "click Item 0");
        Assert.NotNull(GameObject.Find("Video falcon"));

        Act("click Video falcon", "wait 2");
        Assert.Equal(MEDIAPLAYER_STATE.PLAYING, player.GetCurrentState());
        Assert.Contains("[analytics] LogEvent video-play {current-section=videos, video-id=falcon}", Output.Lines);
        // The like count comes from the served content.
        Assert.Equal("12", videos.likeButton.likesText.text);

        Act("click PlayButton", "wait 1");
        Assert.Equal(MEDIAPLAYER_STATE.PAUSED, player.GetCurrentState());
        // After about two seconds of play the paused position is in milliseconds near 2000.
        Assert.InRange(player.GetSeekPosition(), 1500, 2500);

        // Played on, then the slider dragged to 62 of 100 seeks to where the handle shows: (62 - 5) / 90 of the 30 s.
        Act("click PlayButton", "drag 400,100 1140,100 0.3");
        // (62 - 5) / 90 × 30 s = 19 s, i.e. 19000 ms; the upper bound allows for play during the
        // drag.
        Assert.InRange(player.GetSeekPosition(), 19000, 19500);

        Act("wait 12");
        // Twelve more seconds from about 19 s run past the 30-second end.
        Assert.True(player.isEnded());
        Assert.Same(videos.texPlay, videos.btnPlay.image.sprite);
        Act("click PlayButton", "wait 0.5");
        Assert.Equal(MEDIAPLAYER_STATE.PLAYING, player.GetCurrentState());
        // Play after the end restarts from the beginning rather than resuming.
        Assert.InRange(player.GetSeekPosition(), 1, 1000);

        Act("click CloseButton");
        Assert.False(videos.videoUI.activeSelf);

        // A like is kept when the video is played again.
        Act("click Video falcon", "click LikeButton", "wait 0.2", "click CloseButton", "click Video falcon");
        // One like takes 12 to 13, and the count survives closing and reopening.
        Assert.Equal("13", videos.likeButton.likesText.text);
    }

    [Fact]
    public void GalleryShowsPublicPrivateInModerationAndRejectedItems()
    {
        StartOnline("Gallery");
        // Tiles are named "GalleryThumb " plus the item id.
        GalleryThumb Tile(string id) => GameObject.Find("GalleryThumb " + id).GetComponent<GalleryThumb>();

        var shown = Tile("g1");
        Assert.True(shown.thumbNail.enabled);
        // Loaded from the served image, which is 12 pixels wide.
        Assert.Equal(12, shown.thumbNail.texture.width);
        Assert.True(shown.likeButton.gameObject.activeSelf);
        // Private: not signed in here, so it keeps the placeholder.
        Assert.False(Tile("g2").thumbNail.enabled);
        Assert.Contains("[log] LegoApi: not signed in, private image not loaded: http://gallery.example/private/g2.png", Output.Lines);
        // An item in moderation shows its pending overlay and no like button.
        Assert.True(Tile("g3").pendingDisplay.activeSelf);
        Assert.False(Tile("g3").likeButton.gameObject.activeSelf);
        // A rejected item shows the rejected overlay instead of the pending one.
        Assert.True(Tile("g4").rejectedDisplay.activeSelf);
        Assert.False(Tile("g4").pendingDisplay.activeSelf);
        Assert.Equal(3, UnityEngine.Object.FindObjectOfType<Gallery>().loadedImages);

        Act("click GalleryThumb g1", "click LikeButton", "wait 0.2", "click LikeButton", "wait 0.2");
        Assert.Equal("Built on Hoth", GameObject.Find("DetailDescription").GetComponent<Text>().text);
        Assert.Equal("6", shown.likeButton.likesText.text);
        // Two taps on like leave the count at 6, and only one POST for g1 reaches the server.
        Assert.Single(server.RequestLog, r => r.StartsWith("POST /likes.example/v3/g1"));
    }

    [Fact]
    public void DroidMenuOpensVideosAndGalleryAndEachComesBack()
    {
        Start(seconds: 0.1f);
        // The flag is set, then Restart makes the hangar read it from the save.
        GameStateManager.instance.setDroidAssebled(true);
        Restart();
        foreach (var scene in new[] { "Videos", "Gallery" })
        {
            // Tapping the droid opens its menu, which holds a button for each screen.
            Act("tap DroidBody", "wait 1", "click " + scene + "Button", "wait 3");
            Assert.Equal(scene, Application.loadedLevelName);
            Act("click BackButton", "wait 3");
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }

    [Fact]
    public void SigningInFromTheSettingsLoadsTheGallerysPrivatePictures()
    {
        Start("Hangar", false, "127.0.0.1:" + server.Port);
        Act(SettingsTests.AssembleDroid);
        Act("tap DroidBody", "wait 1", "click SettingsButton", "click LegoIDButton", "click LegoIDButton", "click LegoIDButton");
        // Substring(19) removes the 19-character "[text] LegoIDText: " prefix. The first label,
        // then one per click, alternate, so three clicks end signed in.
        Assert.Equal(new[] { "LOG IN", "LOG OUT", "LOG IN", "LOG OUT" }, Output.Lines.Where(l => l.StartsWith("[text] LegoIDText: ")).Select(l => l.Substring(19)));

        // Then the gallery from the droid menu.
        Act("click SettingsCloseButton", "wait 1", "click GalleryButton", "wait 3");
        var tile = GameObject.Find("GalleryThumb g2").GetComponent<GalleryThumb>();
        Assert.True(tile.thumbNail.enabled);
        // Signed in, the private item loads its 16-pixel-wide image.
        Assert.Equal(16, tile.thumbNail.texture.width);
    }

    [Fact]
    public void BillboardOpensFromTheOverviewAndPagesThroughFourPages()
    {
        StartOnline("MissionsOverview");
        var ui = UnityEngine.Object.FindObjectOfType<BillboardUI>();
        var content = ui.scrollRect.content;
        // Before the first tap the pager reports no pages.
        Assert.Contains("[text] BillboardStatus: closed, page 1/0 < >, picture -, screen 32x16", Output.Lines);

        Act("tap Billboard", "wait 1");
        Assert.Contains("[text] BillboardStatus: open, page 1/4 >, picture 32x16, screen 32x16", Output.Lines);
        Act("click BillboardInfo");
        Assert.Equal(new[] { "[text] InfoText: Fresh wings and engines wait in the builder.", "[text] TopTitle: New Parts" }, Output.Lines.TakeLast(2));
        // Back from the info, then three steps right reach page 4.
        Act("click BillboardBack", "click BillboardRight", "wait 1", "click BillboardRight", "wait 1", "click BillboardRight", "wait 1");
        // Each page is 2560 wide: page 4 sits at -3 × 2560 = -7680 and page 3 at -5120. On the
        // last page the right button is hidden.
        Assert.Equal(-7680f, content.anchoredPosition.x, 1);
        Assert.False(ui.rightButton.image.enabled);
        Act("click BillboardLeft", "wait 1");
        Assert.Equal(-5120f, content.anchoredPosition.x, 1);
        Assert.Equal(6, server.RequestLog.Count(r => r.Contains("/images/page")));

        // The 3D screen keeps its own picture when the pager frees page 1's.
        Act("click BillboardClose");
        // The pager, now on page 3, holds a 64x16 picture while the 3D screen keeps its 32x16 one.
        Assert.Equal("[text] BillboardStatus: closed, page 3/4 < >, picture 64x16, screen 32x16", Output.Lines.Last());
        Assert.True(UnityEngine.Object.FindObjectOfType<MissionsOverviewController>().enabled);
    }

    /// <summary>
    /// The base cleanup runs first, then the content server stops and its temp folder is deleted.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        server.Stop();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
