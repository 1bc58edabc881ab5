/*
 * Builds a drawable terrain from two textures. The height texture gives a smoothed height grid;
 * the surface texture's green channel gives per-vertex texture weights, road data for the AI
 * search, and the cells where trees grow. The constructor's order matters: vertices read heights
 * and colors, and tree placement reads heights and sprites. Grid column x maps to world X =
 * x*mapScale and row z to world Z = -z*mapScale, so the map lies on the negative Z side. getHeight
 * and isOnHeightmap use the same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Objectlibrary;

namespace FenroRix
{
    public class Terrain
    {
        ContentManager Content;

        /// <summary>
        /// Position sits at byte 0, tiling texture coordinates at 12, and four blend weights at 20
        /// as texture coordinate index 1. 3+2+4 floats make the 36 bytes of SizeInBytes.
        /// </summary>
        public struct MyVertex
        {
            public Vector3 Position;
            public Vector2 TextureCoordinates;
            public Vector4 TextureWeights;
            public static int SizeInBytes = 36;
            public static VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0,0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementMethod.Default,  VertexElementUsage.TextureCoordinate,0),
                new VertexElement(0, sizeof(float) * 5, VertexElementFormat.Vector4, VertexElementMethod.Default,  VertexElementUsage.TextureCoordinate,1)
            };
        }

        public Terrain.MyVertex[] vertex;
        public int[] indices;
        public Effect effect;
        public Texture2D[] textures;
        public Texture2D mapTexture;
        public Texture2D surfaceMap;
        public int mapWidth;
        public int mapLength;
        /// <summary>
        /// Indexed [x, z] and unscaled; world height is value * mapScaleHeight * mapScale.
        /// </summary>
        public float[,] mapHeight;
        public float mapScale;
        public float mapScaleHeight;
        public List<Tree> treeQuads;
        /// <summary>
        /// Surface pixels in row-major order, index x + z * mapWidth; AICar reads the green channel
        /// as road data.
        /// </summary>
        public Color[] mapColors;
        Texture2D[] treeSprite;

        public Terrain(Texture2D t, Texture2D surface, float s, float sh, ContentManager c)
        {
            Content = c;
            textures = new Texture2D[4];
            mapTexture = t;
            surfaceMap = surface;
            mapWidth = mapTexture.Width;
            mapLength = mapTexture.Height;
            mapHeight = new float[mapWidth, mapLength];
            mapScale = s;
            mapScaleHeight = sh;
            treeQuads = new List<Tree>();
            mapColors = new Color[mapWidth * mapLength];
            // Filled first because vertex weights, trees and the AI search all read it.
            surfaceMap.GetData<Color>(mapColors);
            createHeightmapData();
            createVertexData();
            createIndiceData();
            createVertexNormalsData();
            loadModels();
            createAreas();
        }

        public void loadModels()
        {
            treeSprite = new Texture2D[2];
            treeSprite[0] = Content.Load<Texture2D>("Textures\\Puu_mini");
            treeSprite[1] = Content.Load<Texture2D>("Textures\\Fir_mini2");
        }

        public void createAreas()
        {
            Random ran = new Random();
            for (int x = 0; x < mapWidth - 1; x++)
            {
                for (int z = 0; z < mapLength - 1; z++)
                {
                    // Trees grow only where green is exactly 1. ran.Next(k) == 1 passes about once
                    // in k tries, with k = 2500 / treeDensity.
                    if (mapColors[x + z * mapWidth].G == 1 && ran.Next(2500 / GeneralVariables.treeDensity) == 1)
                    {
                        Vector3 pos = new Vector3(x * mapScale, 0, -z * mapScale);
                        pos.Y = getHeight(pos);
                        float size = 100;
                        // Size ranges from 50 to 150. The quad is raised by half its size and its
                        // width is 0.81 of its height.
                        size += size * (float)(ran.NextDouble() - 0.5);
                        pos.Y += size / 2;
                        treeQuads.Add(new Tree(new Quad(pos, Vector3.Forward, Vector3.Up, (size) * (0.81f), size), treeSprite[ran.Next(0, 2)]));
                    }
                }
            }
        }
        
        public void createHeightmapData()
        {
            Color[] colors = new Color[mapWidth * mapLength];
            mapTexture.GetData<Color>(colors);
            for (int z = 0; z < mapLength; z++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    Color tempColor = colors[x + z * mapWidth];
                    // Red is the low byte and blue the high byte, divided by 256; R = 128, B = 2
                    // gives 640/256 = 2.5.
                    mapHeight[x, z] = (tempColor.R + tempColor.B * 256) / 256.0f;
                }
            }
            for (int z = 0; z < mapLength; z++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    // Each height is averaged over its 3×3 neighbourhood with its own value
                    // counted twice, since n starts at 1; an inner cell divides by 10. The work is
                    // in place, so cells earlier in the scan are already smoothed when read.
                    int n = 1;
                    for (int x2 = Math.Max(x - 1, 0); x2 <= Math.Min(x + 1, mapWidth - 1); x2++)
                    {
                        for (int z2 = Math.Max(z - 1, 0); z2 <= Math.Min(z + 1, mapLength - 1); z2++)
                        {
                            mapHeight[x, z] += mapHeight[x2, z2];
                            n++;
                        }
                    }
                    mapHeight[x, z] /= n;
                }
            }
        }

        public void createVertexData()
        {
            vertex = new Terrain.MyVertex[mapWidth * mapLength];
            for (int z = 0; z < mapLength; z++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    vertex[x + z * mapWidth].Position = new Vector3(x * mapScale, mapHeight[x, z] * mapScaleHeight * mapScale, -z * mapScale);
                    // Texture coordinates repeat every 30 cells.
                    vertex[x + z * mapWidth].TextureCoordinates = new Vector2(x/30f, z/30f);
                    // Cells with none of the bits below keep a weight of 0.5 on Y.
                    vertex[x + z * mapWidth].TextureWeights += new Vector4(0,0.5f,0,0);
                    float temp = mapColors[x + z * mapWidth].G;
                    // Green is read as flags: 8 sets X, 4 sets Z, 2 sets W, and 4 or 2 clear Y.
                    // For example, G = 12 gives (1, 0, 1, 0). Values of 16 or more become pure X
                    // below.
                    if (temp > 16)
                    {
                        temp -= 16;
                    }
                    if (temp / 8 >= 1)
                    {
                        vertex[x + z * mapWidth].TextureWeights.X = 1;
                        temp -= 8;
                    }
                    if (temp / 4 >= 1)
                    {
                        vertex[x + z * mapWidth].TextureWeights.Y = 0;
                        vertex[x + z * mapWidth].TextureWeights.Z = 1;
                        temp -= 4;
                    }
                    if (temp / 2 >= 1)
                    {
                        vertex[x + z * mapWidth].TextureWeights.Y = 0;
                        vertex[x + z * mapWidth].TextureWeights.W = 1;
                        temp -= 2;
                    }
                    if (mapColors[x + z * mapWidth].G >= 16)
                    {
                        vertex[x + z * mapWidth].TextureWeights = new Vector4(1, 0, 0, 0);
                    }
                }
            }
            // Adds each cell's 3×3 neighbours and scales the result to unit length, blending
            // textures across cell borders. The work is in place, so later cells see already
            // blended neighbours.
            for (int z = 0; z < mapLength; z++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    for (int x2 = Math.Max(x - 1, 0); x2 <= Math.Min(x + 1, mapWidth - 1); x2++)
                    {
                        for (int z2 = Math.Max(z - 1, 0); z2 <= Math.Min(z + 1, mapLength - 1); z2++)
                        {
                            vertex[x + z * mapWidth].TextureWeights += vertex[x2 + z2 * mapWidth].TextureWeights;
                        }
                    }
                    vertex[x + z * mapWidth].TextureWeights.Normalize();
                }
            }
        }
        
        public void createVertexNormalsData()
        {
        }

        public void createIndiceData()
        {
            // Two triangles per grid cell, six indices each; a 3×3 map has 4 cells and 24 indices.
            // Both triangles share the topLeft–lowerRight diagonal with the same winding.
            indices = new int[(mapWidth - 1) * (mapLength - 1) * 6];
            int cnt = 0;
            for (int z = 0; z < mapLength - 1; z++)
            {
                for (int x = 0; x < mapWidth - 1; x++)
                {
                    int lowerLeft = x + z * mapWidth;
                    int lowerRight = (x + 1) + z * mapWidth;
                    int topLeft = x + (z + 1) * mapWidth;
                    int topRight = (x + 1) + (z + 1) * mapWidth;
                    indices[cnt++] = topLeft;
                    indices[cnt++] = lowerRight;
                    indices[cnt++] = lowerLeft;
                    indices[cnt++] = topLeft;
                    indices[cnt++] = topRight;
                    indices[cnt++] = lowerRight;
                }
            }
        }

        public bool isOnHeightmap(Vector3 position)
        {
            // Bounds are strict, so points on the X = 0 or Z = 0 edge, or on the far edges, count
            // as off the map.
            return position.X > 0 && position.X < (this.mapWidth-1) * this.mapScale && position.Z < 0 && position.Z > -(this.mapLength-1) * this.mapScale;
        }

        public float getHeight(Vector2 position)
        {
            // The Vector2's Y is taken as world Z.
            return this.getHeight(new Vector3(position.X, 0, position.Y));
        }

        /// <summary>
        /// Off the heightmap (see isOnHeightmap) the cell on its nearest edge is read. Negative Z
        /// is mirrored by Abs, as the mesh is laid out.
        /// </summary>
        public float getHeight(Vector3 position)
        {
            Int32 left = (Int32)MathHelper.Clamp(position.X / this.mapScale, 0, this.mapWidth - 2);
            Int32 top = (Int32)MathHelper.Clamp(Math.Abs(position.Z / this.mapScale), 0, this.mapLength - 2);

            // Fractions within the cell for bilinear blending. With mapScale 10, X = 25 and Z =
            // -37 give left 2, top 3, u 0.5 and v 0.7.
            float u = (position.X % this.mapScale) / this.mapScale;
            float v = (-position.Z % this.mapScale) / this.mapScale;

            float topHeight = MathHelper.Lerp(this.mapHeight[left, top], this.mapHeight[left + 1, top], u);
            float bottomHeight = MathHelper.Lerp(this.mapHeight[left, top + 1], this.mapHeight[left + 1, top + 1], u);

            // Scaled like vertex positions, so the result matches the drawn mesh.
            return MathHelper.Lerp(topHeight, bottomHeight, v) * this.mapScaleHeight * this.mapScale;
        }

        public Vector3 getNormal(Vector3 position)
        {
            // Returns up for every position.
            return Vector3.Up;
        }

        public void getHeightAndNormal(Vector3 position, out float height, out Vector3 normal)
        {
            height = this.getHeight(position);
            normal = Vector3.Up;
        }
    }
}
