using UnityEngine;
using System.Collections;
using UnityEngine.InputSystem;

public class ShockWaveManager : MonoBehaviour
{
    [SerializeField] private float _shockWaveTime = 0.75f;
    private Coroutine _shockWaveCoroutine;

    /// <summary>
    /// Property IDs are looked up once and shared by every instance.
    /// </summary>
    private static int _waveDistanceFromCenter = Shader.PropertyToID("_WaveDistanceFromCenter");
    private static int _radiusHigher = Shader.PropertyToID("_RadiusHigher");

    private Material _material;
    private bool isShockWaveActive = false;

    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so edits here don't
        // change the shared asset.
        _material = GetComponent<SpriteRenderer>().material;
    }

    /// <summary>
    /// This sets the length of each phase; a whole wave lasts twice this value. Because the value
    /// is read every frame, a change also affects a wave already running.
    /// </summary>
    public void set_shockWaveTime(float shockwaveTime)
    {
        _shockWaveTime = shockwaveTime;
    }

    void Update()
    {
        if (Keyboard.current.eKey.wasPressedThisFrame && !isShockWaveActive)//ca sa nu se inece un nou shockwave cand apasam nevoie mare de e
        {
            StartCoroutine(DelayedCallShockWave(0.01f)); // tin delayu prea scurt ca efectu EXTRA de shockwave sa dispara practic(cand cauti durata asta)
        }

    }

    /// <summary>
    /// The flag is set only once the wave starts, so two presses within this delay can both get
    /// here. CallShockWave checks the flag again.
    /// </summary>
    private IEnumerator DelayedCallShockWave(float delay)
    {
        yield return new WaitForSeconds(delay);
        CallShockWave();
    }

    public void CallShockWave() //punct de intrare pentru a declansa valul de soc
    {
        if (isShockWaveActive) //obligator sa existe ca sa nu se inche NEAPARAT un efect nou DURING cand apas e**
        {
            return;
        }
        
        // The wave distance goes from 0.3 to 1 and the radius from 0.4 to 2, then both return.
        _shockWaveCoroutine = StartCoroutine(ShockWaveAction(0.3f, 1f, 0.4f, 2f));
    }

    private IEnumerator ShockWaveAction(float startWave, float endWave, float startRadius, float maxRadius)
    {
        isShockWaveActive = true;

        // Initialize the values
        _material.SetFloat(_waveDistanceFromCenter, startWave);
        _material.SetFloat(_radiusHigher, startRadius);

        // Expand wave
        float elapsedTime = 0.0f;
        // With _shockWaveTime at 0 both loops are skipped, and only the end values are applied.
        while (elapsedTime < _shockWaveTime)
        {
            elapsedTime += Time.deltaTime;
            // At the halfway point SmoothStep(0.5) is 0.5, giving a wave of 0.65 and a radius of
            // 1.2. Ratios above 1 are clamped by SmoothStep.
            float lerpedWave = Mathf.Lerp(startWave, endWave, Mathf.SmoothStep(0.0f, 1.0f, elapsedTime/_shockWaveTime));
            float lerpedRadius = Mathf.Lerp(startRadius, maxRadius, Mathf.SmoothStep(0.0f, 1.0f, elapsedTime/_shockWaveTime));

            _material.SetFloat(_waveDistanceFromCenter, lerpedWave);
            _material.SetFloat(_radiusHigher, lerpedRadius);
            
            yield return null; //returneaza null adica "cedeaza" control ui pana la final updateu
        }
        _material.SetFloat(_waveDistanceFromCenter, endWave);
        _material.SetFloat(_radiusHigher, maxRadius);

        //contract wave
        elapsedTime = 0.0f;
        while (elapsedTime < _shockWaveTime)
        {
            elapsedTime += Time.deltaTime;
            float lerpedWave = Mathf.Lerp(endWave, startWave, Mathf.SmoothStep(0.0f, 1.0f, elapsedTime / _shockWaveTime));
            float lerpedRadius = Mathf.Lerp(maxRadius, startRadius, Mathf.SmoothStep(0.0f, 1.0f, elapsedTime / _shockWaveTime));

            _material.SetFloat(_waveDistanceFromCenter, lerpedWave);
            _material.SetFloat(_radiusHigher, lerpedRadius);

            yield return null;
        }

        // The idle wave value -0.1 differs from startWave; the next run sets startWave before its
        // first frame.
        _material.SetFloat(_waveDistanceFromCenter, -0.1f);
        _material.SetFloat(_radiusHigher, startRadius);

        isShockWaveActive = false;
    }
}
