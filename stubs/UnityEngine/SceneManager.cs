// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and UnityEngine.AsyncOperation (engine not available
// here): a load destroys every object not kept with DontDestroyOnLoad and runs the builder the host registered for that scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int pSceneBuildIndex)
        {
            Host.RequestScene(pSceneBuildIndex, null);
        }

        public static AsyncOperation LoadSceneAsync(int pSceneBuildIndex)
        {
            AsyncOperation lOperation = new AsyncOperation();
            Host.RequestScene(pSceneBuildIndex, lOperation);
            return lOperation;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;

        public bool isDone
        {
            get { return mDone; }
        }
    }
}
