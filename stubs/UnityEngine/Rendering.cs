// Stand-in for Unity's rendering, screen and input types (engine not available here): Sprite, Texture2D and Material are
// blank named placeholders; renderers, canvas, particles and camera keep their settings; nothing is drawn. Screen is a
// 1080x1920 phone; Input reports keys the host presses for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D()
        {
        }

        /// <summary>
        /// Width and height are ignored in this stub, unlike Unity, whose constructor allocates a
        /// texture of that size.
        /// </summary>
        public Texture2D(int pWidth, int pHeight)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D pTexture, Rect pRect, Vector2 pPivot, float pPixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.name = ReferenceEquals(pTexture, null) ? "" : pTexture.name;
            return sprite;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> mTextureOffsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string pName, Vector2 pValue)
        {
            mTextureOffsets[pName] = pValue;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        Color mColor = new Color(1f, 1f, 1f, 1f);
        Vector2 mSize = new Vector2(1f, 1f);

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public Vector2 size
        {
            get { return mSize; }
            set { mSize = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty in this stub, so nothing is emitted, unlike Unity, where Play starts the system
        /// emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        static Camera sMain;
        float mOrthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // Any active Camera found is taken here, unlike Unity, which takes only an enabled
                // camera tagged MainCamera.
                if (sMain == null || !sMain.isActiveAndEnabled)
                {
                    sMain = FindObjectOfType<Camera>();
                }
                return sMain;
            }
        }

        public bool orthographic { get; set; }

        public float orthographicSize
        {
            get { return mOrthographicSize; }
            set { mOrthographicSize = value; }
        }

        /// <summary>
        /// Orthographic maths is used even when orthographic is false, and rotation is ignored,
        /// unlike Unity, which projects by perspective in that case.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 pPosition)
        {
            Vector3 eye = transform.position;
            float height = mOrthographicSize * 2f;
            float width = height * Screen.width / Screen.height;
            return new Vector3((pPosition.x - eye.x) / width + 0.5f, (pPosition.y - eye.y) / height + 0.5f, pPosition.z - eye.z);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode pKey)
        {
            return sPressed.Contains(pKey);
        }

        public static void PressKey(KeyCode pKey)
        {
            sPressed.Add(pKey);
        }

        public static void EndFrame()
        {
            sPressed.Clear();
        }
    }
}
