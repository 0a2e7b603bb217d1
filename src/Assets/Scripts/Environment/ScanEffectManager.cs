/*
 * Temporarily moves sprites near the player onto a separate sorting layer, then puts them back.
 * TriggerScanEffect sets the shockwave duration and starts DelayedScanEffect. That coroutine waits
 * scanDelay, collects colliders within scanRadius on scannableLayers, records each object's
 * original layer and moves it to scannedSortingLayer. A per-object RestoreSortingLayerAfterDelay
 * coroutine reverts the object after scanDuration, and the shared dictionaries connect the change
 * and restore steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ScanEffectManager : MonoBehaviour
{
    [SerializeField] private LayerMask scannableLayers;
    [SerializeField] private string originalSortingLayer = "Default";
    [SerializeField] private string scannedSortingLayer;
    [SerializeField] private float scanRadius = 10f;
    [SerializeField] private float scanDuration = 5f;
    [SerializeField] public float scanDelay = 0.5f;
    private Transform player;
    public GameObject shockwave;
    private ShockWaveManager shockwaveManager;

    /// <summary>
    /// A key here marks an object as lifted and awaiting restore, which is how repeated scans skip
    /// it.
    /// </summary>
    private Dictionary<GameObject, string> originalSortingLayers = new Dictionary<GameObject, string>();
    /// <summary>
    /// Filled only for objects with a SpriteRenderer and no SortingGroup, the only path that
    /// changes sortingOrder.
    /// </summary>
    private Dictionary<GameObject, int> originalSortingOrders = new Dictionary<GameObject, int>();

    void Start()
    {
        shockwaveManager = shockwave.GetComponent<ShockWaveManager>();
        player = GameObject.FindGameObjectWithTag("Player").transform;

        if (player == null)
        {
            Debug.LogError("Player not found! Make sure there is a GameObject with the 'Player' tag.");
        }
    }

    public void TriggerScanEffect(bool isTimeSlowedDown)
    {
        // A slowed-time scan gives ShockWaveManager a 0.2-second phase duration instead of 1
        // second.
        if (!isTimeSlowedDown)
            shockwaveManager.set_shockWaveTime(1f);
        else
            shockwaveManager.set_shockWaveTime(0.2f);
        StartCoroutine(DelayedScanEffect());
    }

    IEnumerator DelayedScanEffect()
    {
        // The overlap runs after this wait, so it uses the player's position at that moment, not
        // at trigger time.
        yield return new WaitForSeconds(scanDelay);

        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(player.position, scanRadius, scannableLayers);
        foreach (var hitCollider in hitColliders)
        {
            GameObject obj = hitCollider.gameObject;

            // Skipping objects that are still lifted keeps a second scan from saving the scanned
            // layer as the original, which would leave the object stuck on it.
            if (!originalSortingLayers.ContainsKey(obj))
            {
                string originalLayerName = GetSortingLayerName(obj);
                // A null result means there is neither a SortingGroup nor a SpriteRenderer, so the
                // object is left untouched and unrecorded.
                if (!string.IsNullOrEmpty(originalLayerName))
                {
                    originalSortingLayers[obj] = originalLayerName;
                    Debug.Log("Scanned object: " + obj.layer.ToString() + " and that: " + originalLayerName);
                    // Layer 11 objects get sortingOrder 2 and other objects get 0, so they draw
                    // above the others on the scanned layer; this applies on the SpriteRenderer
                    // path only.
                    if (obj.layer == 11)
                    {
                        ChangeSortingLayer(obj, scannedSortingLayer, true);
                        Debug.Log("Scanned object: " + obj.name + " and is more important");
                    }
                    else
                    {
                        ChangeSortingLayer(obj, scannedSortingLayer, false);
                    }
                    // With the defaults, the object returns 5.5 seconds after the trigger: 0.5 s
                    // of scanDelay plus 5 s of scanDuration.
                    StartCoroutine(RestoreSortingLayerAfterDelay(obj, scanDuration));
                }
            }
        }
    }

    IEnumerator RestoreSortingLayerAfterDelay(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);

        // The null check covers objects destroyed during the wait, and removing the key lets the
        // object be scanned again.
        if (obj != null && originalSortingLayers.ContainsKey(obj))
        {
            RestoreOriginalSortingLayer(obj);
            originalSortingLayers.Remove(obj);
        }
    }

    string GetSortingLayerName(GameObject obj)
    {
        SortingGroup sortingGroup = obj.GetComponent<SortingGroup>();
        if (sortingGroup != null)
        {
            return sortingGroup.sortingLayerName;
        }

        SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            return spriteRenderer.sortingLayerName;
        }

        return null;
    }

    void ChangeSortingLayer(GameObject obj, string newSortingLayer, bool isMoreImportant)
    {
        // A SortingGroup takes precedence, and only its layer changes, so its order is neither
        // saved nor altered.
        SortingGroup sortingGroup = obj.GetComponent<SortingGroup>();
        if (sortingGroup != null)
        {
            sortingGroup.sortingLayerName = newSortingLayer;
            return;
        }

        SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = newSortingLayer;
            originalSortingOrders[obj] = spriteRenderer.sortingOrder;
            spriteRenderer.sortingOrder = isMoreImportant ? 2 : 0;
        }
    }

    void RestoreOriginalSortingLayer(GameObject obj)
    {
        SortingGroup sortingGroup = obj.GetComponent<SortingGroup>();
        if (sortingGroup != null && originalSortingLayers.ContainsKey(obj))
        {
            sortingGroup.sortingLayerName = originalSortingLayers[obj];
            return;
        }

        SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null && originalSortingLayers.ContainsKey(obj))
        {
            spriteRenderer.sortingLayerName = originalSortingLayers[obj];
            spriteRenderer.sortingOrder = originalSortingOrders[obj];
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        if (player != null)
        {
            Gizmos.DrawWireSphere(player.position, scanRadius);
        }
    }
}
