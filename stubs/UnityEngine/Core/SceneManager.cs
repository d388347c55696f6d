// Stand-in for UnityEngine.SceneManagement.SceneManager: a load is carried out by EngineHost at the next frame.
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation
    {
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
            return new AsyncOperation();
        }
    }
}
