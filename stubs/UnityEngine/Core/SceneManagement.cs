// Stand-in for UnityEngine.SceneManagement (Unity is not available here): scenes are built by the host's Host.SceneBuilders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        internal readonly int handle;
        internal readonly string name;
        internal bool isLoaded;

        internal SceneData(int handle, string name)
        {
            this.handle = handle;
            this.name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data != null ? m_Data.name : null; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.isLoaded; }
        }

        public int handle
        {
            get { return m_Data != null ? m_Data.handle : 0; }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public bool IsValid()
        {
            return m_Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (m_Data != null)
            {
                foreach (GameObject go in CoreRuntime.s_Live)
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene == m_Data)
                    {
                        roots.Add(go);
                    }
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Data == rhs.m_Data;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Data != rhs.m_Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && scene.m_Data == m_Data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public class SceneManager
    {
        private sealed class PendingOperation
        {
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation operation;
        }

        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<PendingOperation> s_Pending = new List<PendingOperation>();
        private static SceneData s_Active;
        private static SceneData s_Building;
        private static SceneData s_DontDestroy;
        private static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            ClearScenes();
        }

        internal static SceneData TargetScene
        {
            get { return s_Building ?? s_Active; }
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data))
            {
                return false;
            }
            s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count)
            {
                throw new ArgumentException("SceneManager.GetSceneAt: index out of range");
            }
            return new Scene(s_Loaded[index]);
        }

        /// <summary>
        /// Matches only the whole name, exactly and case-sensitively, whereas Unity also accepts
        /// the scene's path or the last part of its build-settings name.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData scene in s_Loaded)
            {
                if (scene.name == name)
                {
                    return new Scene(scene);
                }
            }
            return default(Scene);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// A call made outside a host step builds the scene before this returns, whereas Unity
        /// finishes a LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Host.s_InStep)
            {
                s_Pending.Add(new PendingOperation { name = sceneName, mode = mode });
            }
            else
            {
                PerformLoad(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// Unity returns null for a scene that is not in the build, whereas here an operation is
        /// queued for any name and the error is logged only when ProcessPending reaches it.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingOperation { name = sceneName, mode = mode, operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (s_Loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingOperation { unload = scene.m_Data, operation = op });
            return op;
        }

        internal static void ProcessPending()
        {
            for (int guard = 0; guard < 20 && s_Pending.Count > 0; guard++)
            {
                PendingOperation next = s_Pending[0];
                if (next.operation != null && next.unload == null && !next.operation.allowSceneActivation)
                {
                    next.operation.progress = 0.9f;
                    return;
                }
                s_Pending.RemoveAt(0);
                if (next.unload != null)
                {
                    if (s_Loaded.Contains(next.unload))
                    {
                        Unload(next.unload);
                    }
                }
                else
                {
                    PerformLoad(next.name, next.mode);
                }
                next.operation?.Complete();
            }
        }

        private static void PerformLoad(string sceneName, LoadSceneMode mode)
        {
            Host.SceneBuilders.TryGetValue(sceneName ?? "", out Action builder);
            // An unknown name only logs here: in Single mode every loaded scene is still unloaded,
            // and an empty scene with that name becomes active. Unity leaves the loaded scenes as
            // they are.
            if (builder == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no Host.SceneBuilders entry).");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData scene = new SceneData(++s_NextHandle, sceneName);
            scene.isLoaded = true;
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null)
            {
                s_Active = scene;
            }
            SceneData previous = s_Building;
            CoreRuntime.BeginBuild();
            try
            {
                s_Building = scene;
                builder?.Invoke();
            }
            catch (Exception e)
            {
                Host.ReportException(e);
            }
            finally
            {
                s_Building = previous;
                CoreRuntime.EndBuild();
            }
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers != null)
            {
                foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(new Scene(scene), mode);
                    }
                    catch (Exception e)
                    {
                        Host.ReportException(e);
                    }
                }
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                CoreRuntime.DestroyNow(root);
            }
            scene.isLoaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
            UnityAction<Scene> handlers = sceneUnloaded;
            if (handlers != null)
            {
                foreach (UnityAction<Scene> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(new Scene(scene));
                    }
                    catch (Exception e)
                    {
                        Host.ReportException(e);
                    }
                }
            }
        }

        internal static void MoveToDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component component)
            {
                go = component.m_GameObject;
            }
            if (Object.IsNull(go) || go.m_IsAsset)
            {
                return;
            }
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (s_DontDestroy == null)
            {
                s_DontDestroy = new SceneData(++s_NextHandle, "DontDestroyOnLoad");
                s_DontDestroy.isLoaded = true;
            }
            go.m_Scene = s_DontDestroy;
        }

        internal static void ClearScenes()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Building = null;
            s_DontDestroy = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            s_Active = new SceneData(++s_NextHandle, "");
            s_Active.isLoaded = true;
            s_Loaded.Add(s_Active);
        }
    }
}
