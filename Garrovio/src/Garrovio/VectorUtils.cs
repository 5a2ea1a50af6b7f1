/*
 * Points between a transform's local space and world space, and a point as plain text for the
 * saved bezier shapes: "x,y,z" in invariant culture, each number written so it reads back equal.
 */
using System.Globalization;
using UnityEngine;

namespace Garrovio
{
    public static class VectorUtils
    {
        public static Vector3 ToLocal(Vector3 world, Transform space)
        {
            return space.InverseTransformPoint(world);
        }

        public static Vector3 ToWorld(Vector3 local, Transform space)
        {
            return space.TransformPoint(local);
        }

        public static string ToSimpleString(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
                v.x.ToString(CultureInfo.InvariantCulture),
                v.y.ToString(CultureInfo.InvariantCulture),
                v.z.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads what ToSimpleString wrote (Unity's "(x, y, z)" also reads).
        /// </summary>
        public static Vector3 ToVector3(string text)
        {
            string[] parts = text.Trim().Trim('(', ')').Split(',');
            return new Vector3(
                float.Parse(parts[0], CultureInfo.InvariantCulture),
                float.Parse(parts[1], CultureInfo.InvariantCulture),
                float.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }
}
