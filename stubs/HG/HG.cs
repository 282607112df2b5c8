// Stand-in for the game's HG helpers: pooled collections and array utilities.
using System;
using System.Collections.Generic;

namespace HG
{
    /// <summary>Lends out emptied collections and takes them back.</summary>
    public static class CollectionPool<T, TCollection> where TCollection : ICollection<T>, new()
    {
        static readonly Stack<TCollection> pool = new Stack<TCollection>();
        public static TCollection RentCollection() => pool.Count > 0 ? pool.Pop() : new TCollection();
        public static TCollection ReturnCollection(TCollection collection)
        {
            if (collection != null) { collection.Clear(); pool.Push(collection); }
            return default;
        }
    }

    public static class ArrayUtils
    {
        public static void ArrayAppend<T>(ref T[] array, in T value)
        {
            Array.Resize(ref array, (array?.Length ?? 0) + 1);
            array[array.Length - 1] = value;
        }
        public static void ArrayInsert<T>(ref T[] array, int position, in T value)
        {
            var list = new List<T>(array ?? Array.Empty<T>());
            list.Insert(position, value);
            array = list.ToArray();
        }
        public static void ArrayRemoveAtAndResize<T>(ref T[] array, int position, int count = 1)
        {
            var list = new List<T>(array);
            list.RemoveRange(position, count);
            array = list.ToArray();
        }
        public static T GetSafe<T>(T[] array, int index) => array != null && index >= 0 && index < array.Length ? array[index] : default;
        public static T GetSafe<T>(T[] array, int index, in T defaultValue) => array != null && index >= 0 && index < array.Length ? array[index] : defaultValue;
        public static bool IsInBounds<T>(T[] array, int index) => array != null && index >= 0 && index < array.Length;
        public static void SetAll<T>(T[] array, in T value) { for (int i = 0; i < array.Length; i++) array[i] = value; }
        public static T[] Clone<T>(T[] src) => (T[])src?.Clone();
    }
}
