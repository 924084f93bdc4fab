// Part of the stand-in for the Unity engine: renderers, materials, textures, text and particles (state only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        internal Material Copy() => new Material
        {
            name = name, color = color, mainTexture = mainTexture, mainTextureOffset = mainTextureOffset
        };
    }

    // Like Unity's renderer.material: reading it gives this renderer's own instance; a material that
    // was assigned is copied on the first read, so renderers never change each other's material.
    public class Renderer : Component
    {
        Material m_material = new Material();
        bool m_owned = true;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get
            {
                if (!m_owned && m_material != null) m_material = m_material.Copy();
                m_owned = true;
                return m_material;
            }
            set { m_material = value; m_owned = false; }
        }

        internal override void CopyFrom(Component source)
        {
            Renderer s = (Renderer)source;
            enabled = s.enabled;
            m_material = s.m_material == null ? null : s.m_material.Copy();
            m_owned = true;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> m_positions = new List<Vector3>();

        // Setting a position past the end grows the line.
        public void SetPosition(int index, Vector3 position)
        {
            while (m_positions.Count <= index) m_positions.Add(Vector3.zero);
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index) => m_positions[index];

        public int positionCount => m_positions.Count;

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            m_positions.AddRange(((LineRenderer)source).m_positions);
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component source)
        {
            TextMesh s = (TextMesh)source;
            text = s.text;
            color = s.color;
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;

        // Stand-in read-out: how many times Emit() was called.
        public int emitCount { get; private set; }

        public void Emit() { emitCount++; }

        internal override void CopyFrom(Component source) { emit = ((ParticleEmitter)source).emit; }
    }

    public class Texture : Object
    {
        internal Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
