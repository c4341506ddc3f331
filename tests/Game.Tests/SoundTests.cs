/*
 * Checks SoundManager through the harness's "[sound]" log lines and through direct calls. One test
 * follows ambient fades across a scene change, where the old manager outlives the load. Another
 * builds an ambient that only has child sources and checks it still takes part in that hand-over.
 * A third covers random variants, timed fades and the collision threshold. The theory checks that
 * the Hoth battle-station sound follows the camera angle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J23 sound: each scene's SoundManager fades its ambients in, plays its events and fades out across a scene change.
public class SoundTests : GameTest
{
    [Fact]
    public void AmbientsFadeInAndTheOldSceneFadesOutOnTheNextLoad()
    {
        Start(seconds: 2.5f);
        Assert.Contains("[sound] play GENERAL_AMBIENT", Output.Lines);
        // Within 2.5 s the ambient's fade-in has run from 0 to 1.
        Assert.Contains("[sound] volume 0 -> 1 GENERAL_AMBIENT", Output.Lines);
        var hangarSounds = SoundManager.instance;
        var ambient = hangarSounds.getAudioSource(SoundEvent.GENERAL_AMBIENT);

        // The hangar's manager outlives the load, fades its sounds out, then goes.
        Act("click Hatch", "wait 3");
        Assert.Equal("Garage", Application.loadedLevelName);
        // During the load the old manager is renamed and kept, and its ambient stops after fading
        // to 0.
        Assert.Equal("SoundManager (Transition from old scene)", hangarSounds.name);
        Assert.False(ambient.isPlaying);
        Assert.Contains("[sound] volume 1 -> 0 GENERAL_AMBIENT", Output.Lines);
        Act("wait 2.5");
        // Unity's == reports a destroyed object as null, so after another 2.5 s the old manager is
        // gone.
        Assert.True(hangarSounds == null);
        // Exactly one manager remains, and it is the static instance.
        Assert.Same(SoundManager.instance, Object.FindObjectsOfType<SoundManager>().Single());
        Assert.True(SoundManager.instance.isPlaying(SoundEvent.GENERAL_AMBIENT));
    }

    [Fact]
    public void AnAmbientOfRandomChildSoundsLeavesTheSceneTransitionInPlace()
    {
        Start(seconds: 0.1f);
        var root = new GameObject("CrowdSounds");
        var crowd = Player.Kit.Go("Crowd", root.transform);
        Player.Kit.Audio(Player.Kit.Go("Crowd_1", crowd.transform), "Crowd_1");
        var ambient = crowd.AddComponent<SoundEventSource>();
        ambient.isAmbient = true;
        // This ambient has no sound event of its own, only a child AudioSource, yet its manager
        // still takes part in the scene hand-over.
        ambient.hasSoundEvent = false;
        var sounds = root.AddComponent<SoundManager>();

        Act("wait 2.5", "click Hatch", "wait 3");
        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal("SoundManager (Transition from old scene)", sounds.name);
    }

    [Fact]
    public void EventsPlayVariantsFadeWithTheirTimeAndHardImpactsSound()
    {
        Start();
        var sounds = SoundManager.instance;
        var variant = sounds.playRandomSound(SoundEvent.DROID_HAPPY);
        Assert.StartsWith("DROID_HAPPY_", variant.clip.name);
        // The variant played is also registered as the event's source.
        Assert.Same(variant, sounds.getAudioSource(SoundEvent.DROID_HAPPY));

        sounds.fadeIn(SoundEvent.MISSIONSBAY_SPACE, 0.5f);
        Act("wait 0.3");
        // After 0.3 s of a 0.5 s fade the volume is near 0.6; the range allows for frame timing.
        Assert.InRange(sounds.getAudioSource(SoundEvent.MISSIONSBAY_SPACE).volume, 0.4f, 0.8f);
        sounds.fadeOut(SoundEvent.MISSIONSBAY_SPACE, 0.5f);
        Act("wait 1");
        // The fade-out ends by stopping the source, which logs "stop".
        Assert.False(sounds.isPlaying(SoundEvent.MISSIONSBAY_SPACE));
        Assert.Contains("[sound] stop MISSIONSBAY_SPACE", Output.Lines);

        var brick = new GameObject("Brick").AddComponent<SoundCollision>();
        brick.soundEvent = SoundEvent.BRICK_COLLISION;
        brick.OnCollisionEnter(new Collision(null, new Vector3(0, 0.5f, 0)));
        // At 0.5 the impact is too soft and at 0.6 it sounds, so the threshold lies between them.
        Assert.False(sounds.isPlaying(SoundEvent.BRICK_COLLISION));
        brick.OnCollisionEnter(new Collision(null, new Vector3(0, 0.6f, 0)));
        Assert.True(sounds.isPlaying(SoundEvent.BRICK_COLLISION));
    }

    /// <summary>
    /// Rows: 300 is below the angle and full, 337 is half way, 360 is silent and stopped.
    /// </summary>
    [Theory]
    [InlineData(300f, true, 1f)]
    [InlineData(337f, true, 0.5f)]
    [InlineData(360f, false, 0f)]
    public void HothScreenSoundIsFullBelowTheAngleAndFadesToSilenceAboveIt(float rotation, bool playing, float volume)
    {
        Start(seconds: 0.1f);
        var swipe = Object.FindObjectOfType<CameraSwipeController>();
        // Disabled so that it cannot change the rotation the test sets.
        swipe.enabled = false;
        swipe.rotation = rotation;
        var go = new GameObject("BattleStation");
        var sound = go.AddComponent<MissionsOverviewSoundHoth>();
        sound.battleStationAudio = Player.Kit.Audio(go, "battle_station");
        sound.cameraSwipeController = swipe;
        Act("wait 2");  // the volume eases to its target frame by frame

        Assert.Equal(playing, sound.battleStationAudio.isPlaying);
        // Volumes are compared to two decimal places, since they ease toward their target.
        Assert.Equal(volume, sound.battleStationAudio.volume, 2);
    }
}
