// Stand-in for UnityEngine's rendering, animation and 2D physics components (the engine is not on this machine): they keep state, nothing draws.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name = "") { this.name = name; }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Rect m_Rect;

        // A blank sprite (the engine loads sprites from assets; here the start makes placeholders).
        public Sprite(string name = "", float width = 100, float height = 100)
        {
            this.name = name;
            m_Rect = new Rect(0, 0, width, height);
        }

        public Rect rect { get { return m_Rect; } }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        // The first enabled camera on an active object (the engine picks the one tagged MainCamera).
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }
    }

    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D { }

    // The root of a UI hierarchy: what sits under it is UI, the rest is the world.
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) { return state == name; }
    }

    public sealed class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;

        public bool isInitialized { get { return true; } }
        public float speed { get; set; } = 1f;

        /// <summary>
        /// A trigger only goes into a set here and never moves the animator to another state,
        /// unlike Unity, where a set trigger fires the controller's transition waiting on it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// The state changes at once and the duration is ignored, unlike Unity, which blends into
        /// the new state over that normalized time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { state = stateName; }

        /// <summary>
        /// The layer index is ignored, so every layer reports the one state last given to Play or
        /// CrossFade, null before either; Unity keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }
}
