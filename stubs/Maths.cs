// Stand-in for the Unity engine: vectors, rotations and colours, computed with System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);
    public static Vector3 left => new Vector3(-1f, 0f, 0f);
    public static Vector3 right => new Vector3(1f, 0f, 0f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    // As in Unity, vectors less than 1e-5 apart are equal.
    public static bool operator ==(Vector3 a, Vector3 b) => N.Vector3.DistanceSquared(a, b) < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
}

public struct Quaternion
{
    public float x, y, z, w;
    private const float Degree = MathF.PI / 180f;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion operator *(Quaternion a, Quaternion b) => N.Quaternion.Multiply(a, b);
    public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q);
    public static implicit operator N.Quaternion(Quaternion q) => new N.Quaternion(q.x, q.y, q.z, q.w);
    public static implicit operator Quaternion(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

    public static Quaternion Inverse(Quaternion q) => N.Quaternion.Inverse(q);

    // Turns about Z, then X, then Y, in degrees.
    public static Quaternion Euler(float x, float y, float z) => N.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree);

    // The angles that Euler turns by, each in [0, 360).
    public Vector3 eulerAngles
    {
        get
        {
            Vector3 ahead = this * Vector3.forward, side = this * Vector3.right, above = this * Vector3.up;
            float pitch = MathF.Atan2(-ahead.y, MathF.Sqrt(ahead.x * ahead.x + ahead.z * ahead.z));
            // Looking straight up or down, roll is folded into yaw.
            bool level = MathF.Abs(ahead.y) < 0.9999f;
            float yaw = level ? MathF.Atan2(ahead.x, ahead.z) : MathF.Atan2(-side.z, side.x);
            float roll = level ? MathF.Atan2(side.y, above.y) : 0f;
            return new Vector3(Wrap(pitch), Wrap(yaw), Wrap(roll));
        }
    }

    private static float Wrap(float radians)
    {
        float degrees = radians / Degree % 360f;
        if (degrees < 0f) degrees += 360f;
        return degrees >= 360f ? 0f : degrees + 0f;
    }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        if (forward == Vector3.zero) return identity;
        N.Vector3 ahead = N.Vector3.Normalize(forward), side = N.Vector3.Cross(up, ahead);
        // Looking along up, any side will do.
        if (side.LengthSquared() < 1e-12f) side = N.Vector3.Cross(N.Vector3.UnitZ, ahead);
        side = N.Vector3.Normalize(side);
        N.Vector3 above = N.Vector3.Cross(ahead, side);
        return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
            side.X, side.Y, side.Z, 0f,
            above.X, above.Y, above.Z, 0f,
            ahead.X, ahead.Y, ahead.Z, 0f,
            0f, 0f, 0f, 1f));
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    /// <summary>
    /// Prints two decimals per channel, whereas Unity's Color prints three.
    /// </summary>
    public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}
