// Stand-in for the game engine's modules (scene management, UI, navigation) and the TextMeshPro
// package. Written for this project from how src/ uses them; not the engine itself.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle, int buildIndex, string name)
        {
            this.handle = handle;
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public string name { get; }
        public int buildIndex { get; }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => World.active;

        /// <summary>The loaded scene with that build index, or an invalid scene when none is loaded.</summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) => World.loaded.FirstOrDefault(s => s.buildIndex == buildIndex);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => World.QueueLoad(sceneBuildIndex, mode);

        public static AsyncOperation UnloadSceneAsync(Scene scene) => World.QueueUnload(scene);

        internal static void Loaded(Scene scene, LoadSceneMode mode)
        {
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { handler(scene, mode); }
                catch (Exception e) { World.Report(e); }
            }
        }

        internal static void Clear() => sceneLoaded = null;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Drops the point onto the top of the box below it (agents' own boxes are not ground),
        /// succeeding when that top is within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float? top = Physics.FloorBelow(sourcePosition, float.PositiveInfinity, c => c.GetComponentInParent<NavMeshAgent>() != null);
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, top ?? 0, sourcePosition.z) };
            return top.HasValue && Mathf.Abs(top.Value - sourcePosition.y) <= maxDistance;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3? destination;
        public float speed = 3.5f;
        public Vector3 velocity;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>Walks straight towards the destination at speed.</summary>
        internal void Walk(float dt)
        {
            if (destination == null) return;
            Vector3 to = destination.Value - transform.position;
            if (to.magnitude <= speed * dt)
            {
                transform.position = destination.Value;
                destination = null;
                velocity = Vector3.zero;
                return;
            }
            velocity = to.normalized * speed;
            transform.position += velocity * dt;
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public abstract class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

// Namespaces that src/ names in a using directive but takes nothing from.
namespace DG.Tweening { }
namespace UnityEngine.Audio { }
namespace UnityEngine.Rendering { }
namespace UnityEngine.UIElements { }
