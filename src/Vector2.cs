/*
 * A mutable two-dimensional float vector: the operators return new instances, while normalize
 * rescales this instance in place.
 */
using System;

namespace UICore.Code
{
    class Vector2
    {
        public float x;
        public float y;

        public Vector2()
        {
            x = 0.0f;
            y = 0.0f;
        }

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Negates both components into a new vector and leaves v unchanged.
        /// </summary>
        public static Vector2 operator-(Vector2 v)
        {
            return new Vector2(-v.x,-v.y);
        }

        public static Vector2 operator-(Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x - rhs.x,lhs.y - rhs.y);
        }

        public static Vector2 operator +(Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        private float length_squared()
        {
            return x * x + y * y;
        }

        private float length()
        {
            return (float)Math.Sqrt(length_squared());
        }

        /// <summary>
        /// Divides both components by the Euclidean length, so (3, 4), whose length is 5, becomes
        /// (0.6, 0.8).
        /// </summary>
        public void normalize()
        {
            float l = length();
            x /= l;
            y /= l;
        }
    }
}
