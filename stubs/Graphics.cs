// A stand-in for the XNA Framework 3.1's graphics (see README.md). Nothing is rendered: render
// state, buffers, effects, passes, models and meshes keep what is set on them and draw nothing.
// A SpriteBatch writes down what it draws, for the game loop to print; Clear fills the current
// render target, whose texture then holds those pixels.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum BufferUsage { WriteOnly }
    public enum PrimitiveType { TriangleList }
    public enum SpriteEffects { None, FlipHorizontally }
    public enum VertexElementFormat { Vector2, Vector3, Vector4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, TextureCoordinate }

    public struct Color
    {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(Color rgb, float alpha) : this(rgb.R, rgb.G, rgb.B, (byte)MathHelper.Clamp(alpha * 255, 0, 255)) { }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
    }

    public struct DisplayMode
    {
        public int Width;
    }

    public struct Viewport
    {
        public int Width, Height;

        public float AspectRatio { get { return (float)Width / Height; } }
        // No screen edge is hidden here, so all of it is safe.
        public Rectangle TitleSafeArea { get { return new Rectangle(0, 0, Width, Height); } }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable;
        public bool DepthBufferEnable;
    }

    public class VertexStream
    {
        public VertexBuffer Source;
        public int OffsetInBytes, VertexStride;

        public void SetSource(VertexBuffer source, int offsetInBytes, int vertexStride)
        {
            Source = source;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public class GraphicsDevice
    {
        // What this frame's SpriteBatch calls drew, in order.
        internal List<string> drawn = new List<string>();
        // Each thread renders to its own target, so the terrain's worker can render beside the menu.
        [ThreadStatic]
        static RenderTarget2D renderTarget;

        public DisplayMode DisplayMode { get; private set; }
        public Viewport Viewport { get; private set; }
        public RenderState RenderState { get; private set; }
        public VertexStream[] Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        internal GraphicsDevice(int width, int height)
        {
            DisplayMode = new DisplayMode { Width = width };
            Viewport = new Viewport { Width = width, Height = height };
            RenderState = new RenderState();
            Vertices = new VertexStream[] { new VertexStream() };
        }

        public void Clear(Color color)
        {
            // With no render target set, nothing is cleared, as there is no back buffer here; XNA
            // clears the back buffer then.
            if (renderTarget != null)
                Array.Fill(renderTarget.pixels, color);
        }

        /// <summary>
        /// The index is ignored, so every index gives the same target; XNA keeps one target for
        /// each index.
        /// </summary>
        public RenderTarget GetRenderTarget(int index) { return renderTarget; }
        public void SetRenderTarget(int index, RenderTarget2D target) { renderTarget = target; }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) { }
    }

    public class Texture2D
    {
        internal Color[] pixels;
        // The asset it was loaded from; null for a render target's texture.
        internal string assetName;

        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Texture2D(int width, int height, Color[] data, string name)
        {
            Width = width;
            Height = height;
            pixels = data;
            assetName = name;
        }

        public void GetData<T>(T[] data) where T : struct { Array.Copy(pixels, data, data.Length); }
        public void SetData<T>(T[] data) where T : struct { Array.Copy(data, pixels, data.Length); }
    }

    public abstract class RenderTarget
    {
    }

    public class RenderTarget2D : RenderTarget
    {
        internal Color[] pixels;
        int width, height;

        /// <summary>
        /// The level count and format are ignored, so the target is always one level of Color
        /// pixels.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D GetTexture() { return new Texture2D(width, height, (Color[])pixels.Clone(), null); }
    }

    public class SpriteFont
    {
    }

    public class SpriteBatch
    {
        GraphicsDevice device;

        public SpriteBatch(GraphicsDevice graphicsDevice) { device = graphicsDevice; }

        /// <summary>
        /// Draw works here without Begin; XNA throws InvalidOperationException when Draw comes
        /// before Begin.
        /// </summary>
        public void Begin() { }
        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            device.drawn.Add(("texture " + texture.assetName).Trim());
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Source rectangle, rotation, origin, scale, effects and depth are dropped, so this
            // records the same line as the short overload, where XNA would apply them.
            Draw(texture, position, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            device.drawn.Add("text " + text.Replace("\n", "\\n"));
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawString(spriteFont, text, position, color);
        }
    }

    public class EffectPool
    {
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes = new List<EffectPass> { new EffectPass() };
    }

    public class EffectParameter
    {
        public object Value;

        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture2D value) { Value = value; }
    }

    /// <summary>
    /// A name that is asked for first gives a new entry, which is kept under that name.
    /// </summary>
    public class NamedCollection<T> where T : new()
    {
        Dictionary<string, T> items = new Dictionary<string, T>();

        public T this[string name]
        {
            get
            {
                // A missing name is made on demand here; XNA gives null for a technique or
                // parameter the effect lacks.
                if (!items.ContainsKey(name))
                    items[name] = new T();
                return items[name];
            }
        }
    }

    /// <summary>
    /// A blank effect: it has any technique or parameter that is asked for, each technique with
    /// one pass.
    /// </summary>
    public class Effect
    {
        public NamedCollection<EffectTechnique> Techniques = new NamedCollection<EffectTechnique>();
        public NamedCollection<EffectParameter> Parameters = new NamedCollection<EffectParameter>();
        public EffectTechnique CurrentTechnique;

        public Effect() { CurrentTechnique = Techniques[""]; }

        public void Begin() { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        public Matrix World, View, Projection;
        public float Alpha = 1;
        public Texture2D Texture;
        public bool TextureEnabled;
        public bool DefaultLightingEnabled;

        public BasicEffect(GraphicsDevice device, EffectPool effectPool) { }

        public void EnableDefaultLighting() { DefaultLightingEnabled = true; }
    }

    public class ModelBone
    {
        public int Index;
        public Matrix Transform = Matrix.Identity;
    }

    public class ModelMesh
    {
        public List<Effect> Effects = new List<Effect>();
        public ModelBone ParentBone;
        public BoundingSphere BoundingSphere;

        public void Draw() { }
    }

    /// <summary>
    /// A blank model: one bone, and one mesh on it with one BasicEffect and no extent.
    /// </summary>
    public class Model
    {
        public List<ModelBone> Bones = new List<ModelBone> { new ModelBone() };
        public List<ModelMesh> Meshes = new List<ModelMesh>();
        public object Tag;

        public Model()
        {
            ModelMesh mesh = new ModelMesh { ParentBone = Bones[0] };
            mesh.Effects.Add(new BasicEffect(null, null));
            Meshes.Add(mesh);
        }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            // Each bone's own transform is copied as it stands, unlike XNA, which combines it with
            // the transforms of the bones above it.
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Bones[i].Transform;
        }
    }

    public struct VertexElement
    {
        public int Stream, Offset, UsageIndex;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;

        public VertexElement(int stream, int offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, int usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }

    public class VertexDeclaration
    {
        public VertexElement[] Elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { Elements = elements; }
    }

    public class VertexBuffer
    {
        public int SizeInBytes { get; private set; }
        public Array Data;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { SizeInBytes = sizeInBytes; }

        /// <summary>
        /// The array itself is kept, not a copy, so later writes to it show in Data; XNA copies the
        /// data into the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct { Data = data; }
    }

    public class IndexBuffer
    {
        public int SizeInBytes { get; private set; }
        public Array Data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
            SizeInBytes = elementCount * System.Runtime.InteropServices.Marshal.SizeOf(indexType);
        }

        public void SetData<T>(T[] data) where T : struct { Data = data; }
    }
}
