// Stand-in for the BGC library's utilities (BGC.Utility, BGC.Mathematics,
// BGC.DataStructures.Generic, BGC.Extensions.Linq).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LightJson;
using UnityEngine;

namespace BGC.Utility
{
    public static class Epoch
    {
        private static readonly double start = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;

        /// <summary>
        /// Seconds since 1970, advancing with the engine's clock.
        /// </summary>
        public static double Time => start + UnityEngine.Time.timeAsDouble;
    }

    public static class EnumUtility
    {
        /// <summary>
        /// Maps each value's number to prefix + name; skipMax leaves out the trailing MAX.
        /// </summary>
        public static JsonObject ToJsonObject<T>(string prefix, bool skipMax = false) where T : struct, Enum
        {
            var mapping = new JsonObject();
            foreach (T value in ToEnumerable<T>(skipMax))
                mapping.Add(Convert.ToInt32(value).ToString(), prefix + value);
            return mapping;
        }

        public static IEnumerable<T> ToEnumerable<T>(bool skipMax = false) where T : struct, Enum
        {
            T[] values = Enum.GetValues<T>();
            if (skipMax && values.Length > 0 && values[values.Length - 1].ToString() == "MAX")
                return values.Take(values.Length - 1);
            return values;
        }
    }

    /// <summary>
    /// The scene's one instance of T, set when it wakes.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;

        protected virtual void Awake()
        {
            instance = this as T;
        }
    }
}

namespace BGC.Mathematics
{
    public static class GeneralMath
    {
        public static float Clamp(float value, float min, float max) => Math.Min(max, Math.Max(min, value));

        public static int Clamp(int value, int min, int max) => Math.Min(max, Math.Max(min, value));

        public static double Clamp01(double value) => Math.Min(1.0, Math.Max(0.0, value));

        /// <summary>
        /// Counts up from 0 to length and back down, over and over: 0, 1, .., length, length-1, ..
        /// </summary>
        public static int PingPong(int value, int length)
        {
            if (length <= 0)
                return 0;
            int phase = value % (2 * length);
            return phase <= length ? phase : 2 * length - phase;
        }
    }
}

namespace BGC.DataStructures.Generic
{
    /// <summary>
    /// The last values added, up to a fixed capacity; [0] is the newest.
    /// </summary>
    public class RingBuffer<T> : IEnumerable<T>
    {
        private readonly T[] values;
        private int newest = -1;

        public RingBuffer(int capacity)
        {
            values = new T[capacity];
        }

        public int Count { get; private set; }

        public T this[int index]
        {
            get { return values[Slot(index)]; }
            set { values[Slot(index)] = value; }
        }

        public void Add(T value)
        {
            newest = (newest + 1) % values.Length;
            values[newest] = value;
            Count = Math.Min(Count + 1, values.Length);
        }

        public void Clear()
        {
            Count = 0;
        }

        public int CountElement(T value)
        {
            int count = 0;
            foreach (T item in this)
                if (EqualityComparer<T>.Default.Equals(item, value))
                    count++;
            return count;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private int Slot(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            return (newest - index + values.Length) % values.Length;
        }
    }
}

namespace BGC.Extensions.Linq
{
    public static class LinqExtensions
    {
        public static float GeometricMean(this IEnumerable<float> values)
        {
            return (float)Math.Exp(values.Average(v => Math.Log(v)));
        }
    }
}
