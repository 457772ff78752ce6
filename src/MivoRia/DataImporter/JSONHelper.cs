/*
 * Lets Unity's JsonUtility handle arrays, which it cannot read or write at the top level, by
 * wrapping them in an object with a single data field. FromJson therefore expects text shaped as
 * an object holding a data array, and both ToJson overloads produce that same shape.
 */
using UnityEngine;

namespace MivoRia.DataImporter
{
    public partial class DataHandler
    {
        public static class JsonHelper
        {
            public static T[] FromJson<T>(string json)
            {
                Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
                return wrapper.data;
            }

            public static string ToJson<T>(T[] array)
            {
                Wrapper<T> wrapper = new Wrapper<T>();
                wrapper.data = array;
                return JsonUtility.ToJson(wrapper);
            }

            public static string ToJson<T>(T[] array, bool prettyPrint)
            {
                Wrapper<T> wrapper = new Wrapper<T>();
                wrapper.data = array;
                // prettyPrint true adds indentation and line breaks; false matches the
                // single-argument overload.
                return JsonUtility.ToJson(wrapper, prettyPrint);
            }

            [System.Serializable]
            private class Wrapper<T>
            {
                public T[] data;
            }
        }
    }
}
