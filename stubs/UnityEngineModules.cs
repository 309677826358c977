// Stand-in for the Unity engine's UI, scene and event modules (not rebuilt): the members the
// game's scripts call. Nothing is drawn; the Player reads and sets these values.
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>A load takes effect at the end of the frame; an async one after a few frames.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.pendingScene = name;
        public static void LoadScene(int buildIndex) => Engine.pendingScene = Engine.Scenes[buildIndex].name;

        public static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { scene = name };
            Engine.loads.Add(op);
            return op;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.Scenes[Engine.ActiveScene].name, buildIndex = Engine.ActiveScene };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
