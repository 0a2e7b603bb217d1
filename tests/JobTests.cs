/*
 * Checks the scanner, shockwave, fader and door scripts by building small scenes on the stub
 * engine, stepping it a set number of frames, and then asserting on material floats, sorting
 * layers, the fade image's alpha and the active scene name. Each test starts with
 * SceneManager.LoadScene, directly or through Player(). That call clears the stub's object list,
 * so objects from earlier tests drop out and their coroutines are removed on the next Step. The
 * helpers build the same objects as the example program: a tagged player at the origin, a scanner
 * wired to a shockwave object, sprites on chosen layers, and a door with its fader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// The stub hands out the same ID for a name on every call, so this matches the ID the scripts
    /// get for that name.
    /// </summary>
    static readonly int wave = Shader.PropertyToID("_WaveDistanceFromCenter");

    // A new scene with the Player at the origin.
    static Collider2D Player()
    {
        // Loading clears every object from the previous test, so the player made next is the only
        // object tagged Player.
        SceneManager.LoadScene("Test");
        return new GameObject("Player") { tag = "Player" }.AddComponent<Collider2D>();
    }

    static ScanEffectManager Scanner(out Material material)
    {
        var shockwave = new GameObject("Shockwave");
        // The material is returned so tests can read the shader floats set on it.
        material = shockwave.AddComponent<SpriteRenderer>().material;
        shockwave.AddComponent<ShockWaveManager>();
        var scanner = new GameObject("Scanner").AddComponent<ScanEffectManager>();
        scanner.shockwave = shockwave;
        return scanner;
    }

    static SpriteRenderer Sprite(int layer, float x)
    {
        var obj = new GameObject("Sprite") { layer = layer };
        obj.transform.position = new Vector3(x, 0);
        obj.AddComponent<Collider2D>();
        return obj.AddComponent<SpriteRenderer>();
    }

    static SceneFader Door()
    {
        var door = new GameObject("Door");
        var fader = door.AddComponent<SceneFader>();
        fader.fadeImage = door.AddComponent<Image>();
        // sceneToLoad is written by reflection, so it may be a non-public field.
        Engine.Set(door.AddComponent<ChangeSceneOnCollision>(), "sceneToLoad", "Level2");
        return fader;
    }

    [Fact]
    public void PressingEPlaysOneWaveOutAndBack()
    {
        Player();
        Scanner(out var material);
        // One frame runs first so Start is called on the new behaviours. Press then marks the
        // following frame, which the next Step plays.
        Engine.Step(0.05f);
        Keyboard.current.eKey.Press();
        Engine.Step(0.05f);
        var waves = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            Engine.Step(0.05f);
            waves.Add(material.GetFloat(wave));
            // The second press is seen on loop step 11, 0.6 s after the first. After 40 steps (2
            // s), the wave must still end at -0.1, with _RadiusHigher at 0.4.
            if (i == 10)
            {
                Keyboard.current.eKey.Press();
            }
        }
        // waves[0] is read one frame after the frame that saw the press.
        Assert.InRange(waves[0], 0.3f, 0.32f);
        Assert.InRange(waves.Max(), 0.99f, 1f);
        Assert.Equal((-0.1f, 0.4f), (waves[^1], material.GetFloat(Shader.PropertyToID("_RadiusHigher"))));
    }

    [Theory]
    [InlineData(false, 2f)]
    [InlineData(true, 0.4f)]
    public void ScanSetsTheWaveTimeEachWay(bool slowed, float seconds)
    {
        Player();
        var scanner = Scanner(out var material);
        Engine.Step(0.01f);
        scanner.TriggerScanEffect(slowed);
        scanner.shockwave.GetComponent<ShockWaveManager>().CallShockWave();
        float time = 0;
        // The loop steps 0.01 s at a time until the wave reads exactly -0.1. The 5 s cap ends it
        // if that never happens, and the tolerance allows three frames either side, for example
        // 1.97 to 2.03 s when not slowed.
        while (material.GetFloat(wave) != -0.1f && time < 5)
        {
            Engine.Step(0.01f);
            time += 0.01f;
        }
        Assert.InRange(time, seconds - 0.03f, seconds + 0.03f);
    }

    [Fact]
    public void ScanLiftsNearbyScannableObjectsUntilScanDurationEnds()
    {
        Player();
        var scanner = Scanner(out _);
        // Mask bits 10 and 11 give 3072. The near, far and group sprites sit on layer 10, the
        // important one on 11, and otherLayer on 5, outside the mask.
        Engine.Set(scanner, "scannableLayers", (LayerMask)(1 << 10 | 1 << 11));
        Engine.Set(scanner, "scannedSortingLayer", "Scanned");
        var important = Sprite(11, 3);
        var near = Sprite(10, -4);
        near.sortingOrder = 1;
        // far sits 20 units from the player, and otherLayer 1 unit away but on layer 5. Both must
        // stay Default.
        var far = Sprite(10, 20);
        var otherLayer = Sprite(5, 1);
        var group = Sprite(10, 2).gameObject.AddComponent<SortingGroup>();
        Engine.Step(0.05f);
        scanner.TriggerScanEffect(false);
        // At 0.4 s the important sprite is still Default. By 0.6 s it and the other nearby sprites
        // are on Scanned.
        Engine.Step(0.05f, 8);
        Assert.Equal("Default", important.sortingLayerName);
        Engine.Step(0.05f, 4);
        // While lifted, important goes from order 0 to 2 and near from 1 to 0. Five seconds later,
        // both orders and all layers are back as before.
        Assert.Equal(("Scanned", 2), (important.sortingLayerName, important.sortingOrder));
        Assert.Equal(("Scanned", 0), (near.sortingLayerName, near.sortingOrder));
        Assert.Equal(("Scanned", "Default", "Default"), (group.sortingLayerName, far.sortingLayerName, otherLayer.sortingLayerName));
        Engine.Step(0.05f, 100);
        Assert.Equal(("Default", 0, 1, "Default"), (important.sortingLayerName, important.sortingOrder, near.sortingOrder, group.sortingLayerName));
    }

    [Fact]
    public void FaderFadesFromBlackToClearOnStart()
    {
        SceneManager.LoadScene("Test");
        var image = Door().fadeImage;
        Engine.Step(0.05f);
        // After one 0.05 s frame the image is almost opaque, at alpha 0.95. After 21 frames it is
        // fully clear black.
        Assert.InRange(image.color.a, 0.94f, 0.96f);
        Engine.Step(0.05f, 20);
        Assert.Equal(new Color(0, 0, 0, 0), image.color);
    }

    [Fact]
    public void PlayerAtTheDoorChangesTheScene()
    {
        var player = Player();
        var crate = new GameObject("Crate").AddComponent<Collider2D>();
        var fader = Door();
        // Running 21 frames lets the fade-in finish, as in the fader test, before the door is hit.
        Engine.Step(0.05f, 21);
        // Only the Player-tagged collider starts the change. The crate's collider leaves
        // changingSceneNow false.
        fader.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = crate });
        Assert.False(fader.changingSceneNow);
        fader.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = player });
        Assert.True(fader.changingSceneNow);
        // Ten frames (0.5 s) into the change, the alpha is about 0.55 and the scene is unchanged.
        // After 11 more frames it is 1 and Level2 is active.
        Engine.Step(0.05f, 10);
        Assert.InRange(fader.fadeImage.color.a, 0.54f, 0.56f);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Engine.Step(0.05f, 11);
        Assert.Equal((1f, "Level2"), (fader.fadeImage.color.a, SceneManager.GetActiveScene().name));

        player = Player();
        // OnTriggerEnter2D gets the Collider2D itself, not a Collision2D. It must load the scene
        // within the call, with no frame stepped.
        Door().gameObject.SendMessage("OnTriggerEnter2D", player);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SelectedScannerDrawsItsRadiusAroundThePlayer()
    {
        // Placing the player at (1, 2) makes the expected sphere centre show that it comes from
        // the player, not the origin.
        Player().transform.position = new Vector3(1, 2);
        var scanner = Scanner(out _);
        Engine.Step(0.05f);
        var output = new StringWriter();
        var console = Console.Out;
        // Console output is captured only around the SendMessage, so the one line checked is the
        // gizmo's.
        Console.SetOut(output);
        scanner.gameObject.SendMessage("OnDrawGizmosSelected");
        Console.SetOut(console);
        Assert.Equal($"Gizmo: wire sphere at {new Vector3(1, 2)}, radius 10, {Color.cyan}", output.ToString().Trim());
    }
}
