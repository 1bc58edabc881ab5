// A stand-in for the XNA Framework 3.1's math types (see README.md): the members that the game
// calls, with XNA's conventions (right-handed, row vectors, Forward = (0, 0, -1)). Where
// System.Numerics has the same operation, it does the work.
using System;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Supplies the vector, matrix and geometry values that the game and the tests use, handing the
    /// work to System.Numerics through the internal N properties and From methods. PlayerIndex here
    /// has only One, where XNA's also has Two, Three and Four.
    /// </summary>
    public enum PlayerIndex { One }

    public static class MathHelper
    {
        public const float PiOver4 = (float)(Math.PI / 4);

        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
    }

    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public void Normalize() { this /= Length(); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.X * f, a.Y * f); }
        public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.X / f, a.Y / f); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public bool Equals(Vector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }

        internal Num.Vector3 N { get { return new Num.Vector3(X, Y, Z); } }
        internal static Vector3 From(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public float Length() { return (float)Math.Sqrt(LengthSquared()); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        public void Normalize() { this /= Length(); }

        public static Vector3 Normalize(Vector3 v) { v.Normalize(); return v; }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static void Dot(ref Vector3 a, ref Vector3 b, out float result) { result = Dot(a, b); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return From(Num.Vector3.Cross(a.N, b.N)); }
        public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result) { result = Cross(a, b); }
        public static void Subtract(ref Vector3 a, ref Vector3 b, out Vector3 result) { result = a - b; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static Vector3 Min(Vector3 a, Vector3 b) { return From(Num.Vector3.Min(a.N, b.N)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return From(Num.Vector3.Max(a.N, b.N)); }
        public static Vector3 Transform(Vector3 v, Matrix m) { return From(Num.Vector3.Transform(v.N, m.N)); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m) { return From(Num.Vector3.TransformNormal(v.N, m.N)); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.X * f, a.Y * f, a.Z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return a * f; }
        public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.X / f, a.Y / f, a.Z / f); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public void Normalize()
        {
            float length = (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            X /= length; Y /= length; Z /= length; W /= length;
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
    }

    /// <summary>
    /// Row vectors: Right, Up and Backward are the first three rows, Translation the fourth.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        internal Num.Matrix4x4 N
        {
            get { return new Num.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44); }
        }

        internal static Matrix From(Num.Matrix4x4 m)
        {
            return new Matrix { M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14, M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34, M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44 };
        }

        public static Matrix Identity { get { return From(Num.Matrix4x4.Identity); } }

        public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        public Vector3 Forward { get { return -Backward; } set { Backward = -value; } }

        public static Matrix operator *(Matrix a, Matrix b) { return From(a.N * b.N); }

        public static Matrix CreateTranslation(Vector3 position) { return From(Num.Matrix4x4.CreateTranslation(position.N)); }
        public static Matrix CreateScale(float scale) { return From(Num.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateRotationX(float radians) { return From(Num.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(Num.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up) { return From(Num.Matrix4x4.CreateWorld(position.N, forward.N, up.N)); }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUp)
        {
            return From(Num.Matrix4x4.CreateLookAt(cameraPosition.N, cameraTarget.N, cameraUp.N));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return From(Num.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix Invert(Matrix matrix)
        {
            Num.Matrix4x4 result;
            Num.Matrix4x4.Invert(matrix.N, out result);
            return From(result);
        }
    }

    public struct Plane
    {
        public Vector3 Normal;

        /// <summary>
        /// Only the normal is kept. XNA's Plane also computes its distance D from the three points,
        /// and this stub has no D at all.
        /// </summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.From(Num.Plane.CreateFromVertices(point1.N, point2.N, point3.N).Normal);
        }
    }

    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        /// <summary>
        /// How far along the ray it enters the sphere: 0 from inside, null when it misses.
        /// </summary>
        public float? Intersects(Ray ray)
        {
            Vector3 toCenter = Center - ray.Position;
            if (toCenter.LengthSquared() <= Radius * Radius)
                return 0;
            float along = Vector3.Dot(toCenter, ray.Direction) / ray.Direction.Length();
            float missBy = toCenter.LengthSquared() - along * along;
            if (along < 0 || missBy > Radius * Radius)
                return null;
            return (along - (float)Math.Sqrt(Radius * Radius - missBy)) / ray.Direction.Length();
        }
    }

    public struct Point
    {
        public int X, Y;

        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public int Left { get { return X; } }
        public int Top { get { return Y; } }
        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
    }
}
