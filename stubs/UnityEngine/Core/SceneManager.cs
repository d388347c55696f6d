// Stand-in for UnityEngine.SceneManagement.SceneManager: a load is carried out by EngineHost at the next frame.
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
                return null;
            }
            EngineHost.RequestLoad(sceneName);
            AsyncOperation op = new AsyncOperation();
            op.allowSceneActivation = true;
            return op;
        }
    }
}
