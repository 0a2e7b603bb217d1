// Stands in for the Unity engine's UI, rendering, scene and input modules.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Component
    {
        public string sortingLayerName = "Default";
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public static class SceneManager
    {
        static Scene active = new("SampleScene");

        public static Scene GetActiveScene() => active;

        // A single-mode load: the old scene's objects and coroutines go.
        public static void LoadScene(string sceneName)
        {
            // This switches at once, while Unity completes LoadScene on the next frame.
            active = new(sceneName);
            Engine.objects.Clear();
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current = new();
        public KeyControl eKey = new();
    }

    public class KeyControl
    {
        int pressedFrame;

        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

        // The host presses the key; the next frame sees it.
        public void Press() => pressedFrame = Time.frameCount + 1;
    }
}
