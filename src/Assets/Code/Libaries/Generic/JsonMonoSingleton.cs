using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.Libaries.Generic
{
    /// <summary>
    /// Settings singleton with bool, string, int and float values keyed by four enums. The subclass
    /// gives the defaults; saved values are read from a JSON file named after T in
    /// Application.persistentDataPath when the singleton is made. Every write saves the file.
    /// </summary>
    public abstract class JsonMonoSingleton<T, TB, TS, TI, TF> : Monosingleton<T> where T : MonoBehaviour
    {
        private class Values
        {
            public Dictionary<TB, bool> B { get; set; } = new Dictionary<TB, bool>();
            public Dictionary<TS, string> S { get; set; } = new Dictionary<TS, string>();
            public Dictionary<TI, int> I { get; set; } = new Dictionary<TI, int>();
            public Dictionary<TF, float> F { get; set; } = new Dictionary<TF, float>();
        }

        private readonly Values _values = new Values();

        public bool this[TB key]
        {
            get { return Get(_values.B, key); }
            set { _values.B[key] = value; SaveToFile(); }
        }

        public string this[TS key]
        {
            get { return Get(_values.S, key); }
            set { _values.S[key] = value; SaveToFile(); }
        }

        public int this[TI key]
        {
            get { return Get(_values.I, key); }
            set { _values.I[key] = value; SaveToFile(); }
        }

        public float this[TF key]
        {
            get { return Get(_values.F, key); }
            set { _values.F[key] = value; SaveToFile(); }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json"); }
        }

        /// <summary>
        /// Fills in every default with the Default overloads.
        /// </summary>
        protected abstract void SetDefaults();

        protected void Default(TB key, bool value) { _values.B[key] = value; }
        protected void Default(TS key, string value) { _values.S[key] = value; }
        protected void Default(TI key, int value) { _values.I[key] = value; }
        protected void Default(TF key, float value) { _values.F[key] = value; }

        /// <summary>
        /// Defaults first, then whatever the file holds; values missing from the file keep their
        /// default.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            SetDefaults();
            if (File.Exists(FilePath))
            {
                Values saved = JsonSerializer.Deserialize<Values>(File.ReadAllText(FilePath));
                Copy(saved.B, _values.B);
                Copy(saved.S, _values.S);
                Copy(saved.I, _values.I);
                Copy(saved.F, _values.F);
            }
        }

        public void SaveToFile()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static TV Get<TK, TV>(Dictionary<TK, TV> values, TK key)
        {
            TV value;
            values.TryGetValue(key, out value);
            return value;
        }

        private static void Copy<TK, TV>(Dictionary<TK, TV> from, Dictionary<TK, TV> to)
        {
            foreach (KeyValuePair<TK, TV> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }
}
