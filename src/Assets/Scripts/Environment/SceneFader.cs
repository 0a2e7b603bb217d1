/*
 * Fades a full-screen Image from black when the scene starts, and on FadeToScene fades it to black
 * before loading the named scene; alpha is the elapsed fraction of fadeDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour
{
    public Image fadeImage;
    public float fadeDuration = 1.0f;
    public bool changingSceneNow = false;

    void Start()
    {
        StartCoroutine(FadeFromBlack());
    }

    public void FadeToScene(string sceneName)
    {
         StartCoroutine(FadeToBlack(sceneName));
    }

    private IEnumerator FadeFromBlack()
    {
        float timer = fadeDuration;

        while(timer >0)
        {
            timer -= Time.deltaTime;
            // Alpha falls from 1 toward 0, so with fadeDuration 1 it is 0.75 after 0.25 s. The
            // assignment after the loop clears any overshoot below zero.
            fadeImage.color = new Color(0,0,0, timer/fadeDuration);

            yield return null;
        }

        fadeImage.color = new Color(0,0,0,0);
    }

    private IEnumerator FadeToBlack(string sceneName)
    {
        changingSceneNow = true;
        float timer = 0.0f;

        while(timer < fadeDuration)
        {
            timer += Time.deltaTime;
            fadeImage.color = new Color(0,0,0, timer/fadeDuration);
            yield return null;
        }

        fadeImage.color = new Color (0,0,0,1);

        SceneManager.LoadScene(sceneName);
    }
}
