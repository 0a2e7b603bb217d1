// Plays the engine's part: builds a scene from the scripts and runs it frame by frame.
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The player stays at the origin, so the x values given to Scannable below are distances from it.
var player = new GameObject("Player") { tag = "Player" }.AddComponent<Collider2D>();
var shockwave = new GameObject("Shockwave");
var material = shockwave.AddComponent<SpriteRenderer>().material;
shockwave.AddComponent<ShockWaveManager>();
var scanner = new GameObject("Scanner").AddComponent<ScanEffectManager>();
scanner.shockwave = shockwave;
// Bits 10 and 11 give the mask 1024 + 2048 = 3072, the two layers the scannable sprites are put
// on. Set writes the field by reflection, so non-public fields work too.
Engine.Set(scanner, "scannableLayers", (LayerMask)(1 << 10 | 1 << 11));
Engine.Set(scanner, "scannedSortingLayer", "Scanned");
// Crate and Terminal sit 3 and 4 units from the origin, and the far crate 25 units away.
var sprites = new[] { Scannable("Crate", 10, 3), Scannable("Terminal", 11, -4), Scannable("Far crate", 10, 25) };
// The printed line reads Machine's sortingLayerName from this SortingGroup, not from its
// SpriteRenderer.
var machine = Scannable("Machine", 10, 6).gameObject.AddComponent<SortingGroup>();
var door = new GameObject("Door");
var fader = door.AddComponent<SceneFader>();
fader.fadeImage = door.AddComponent<Image>();
Engine.Set(door.AddComponent<ChangeSceneOnCollision>(), "sceneToLoad", "Level2");

// These are two reports during the fader's opening, at 0.5 s and at 1.1 s.
Run(0.5f, "fade-in");
Run(0.6f, "fade-in");
// Press marks the next frame, so the single Step that follows is the frame on which
// wasPressedThisFrame is true.
Keyboard.current.eKey.Press();
Engine.Step(0.02f);
Console.WriteLine("E pressed; TriggerScanEffect(false)");
scanner.TriggerScanEffect(false);
// Six reports 0.4 s apart follow the wave over 2.4 s.
for (int i = 0; i < 6; i++)
{
    Run(0.4f, "wave");
}
Run(4f, "restore");
scanner.gameObject.SendMessage("OnDrawGizmosSelected");
// The box's collider keeps the tag Untagged, unlike the player's collider, which hits the door
// next.
door.SendMessage("OnCollisionEnter2D", new Collision2D { collider = new GameObject("Box").AddComponent<Collider2D>() });
Run(0.1f, "box hit the door");
door.SendMessage("OnCollisionEnter2D", new Collision2D { collider = player });
Run(0.5f, "player hit the door");
Run(0.6f, "door");

void Run(float seconds, string what)
{
    // The frame count is rounded to the nearest whole number, so 0.5 s at 0.02 s per frame gives
    // 25 frames.
    Engine.Step(0.02f, (int)MathF.Round(seconds / 0.02f));
    var layers = string.Join(", ", Array.ConvertAll(sprites, s => $"{s.gameObject.name} {s.sortingLayerName} {s.sortingOrder}"));
    Console.WriteLine($"{Time.time:0.00} s {what}: alpha {fader.fadeImage.color.a:0.00}, scene {SceneManager.GetActiveScene().name}, wave {material.GetFloat(Shader.PropertyToID("_WaveDistanceFromCenter")):0.00} {material.GetFloat(Shader.PropertyToID("_RadiusHigher")):0.00}, {layers}, Machine {machine.sortingLayerName}");
}

SpriteRenderer Scannable(string name, int layer, float x)
{
    var obj = new GameObject(name) { layer = layer };
    obj.transform.position = new Vector3(x, 0);
    obj.AddComponent<Collider2D>();
    return obj.AddComponent<SpriteRenderer>();
}
