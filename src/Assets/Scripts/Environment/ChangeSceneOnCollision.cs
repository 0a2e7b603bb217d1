/*
 * Sends the tagged player to sceneToLoad: touching the solid collider fades out through a
 * SceneFader expected on this same GameObject, while entering a trigger loads the scene
 * immediately.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneOnCollision : MonoBehaviour
{
    [SerializeField] private string playerTag = "Player";
    [SerializeField] private string sceneToLoad;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag(playerTag))
        {
            GetComponent<SceneFader>().FadeToScene(sceneToLoad);
        }
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(playerTag))
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
