// Stand-in for the host's file serialization (GH_IO): an in-memory chunk that stores named,
// optionally indexed items and nested chunks. Reading a missing item throws, as a damaged file
// would. Only the members the plug-ins call.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        GH_IWriter CreateChunk(string name);
        void SetInt32(string name, int value);
        void SetGuid(string name, Guid value);
        void SetGuid(string name, int index, Guid value);
        void SetString(string name, string value);
        void SetString(string name, int index, string value);
        void SetDouble(string name, int index, double value);
        void SetDoubleArray(string name, int index, double[] value);
    }

    public interface GH_IReader
    {
        GH_IReader FindChunk(string name);
        int GetInt32(string name);
        Guid GetGuid(string name);
        Guid GetGuid(string name, int index);
        string GetString(string name);
        string GetString(string name, int index);
        double GetDouble(string name, int index);
        double[] GetDoubleArray(string name, int index);
    }

    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        private readonly Dictionary<string, GH_LooseChunk> _chunks = new Dictionary<string, GH_LooseChunk>();

        public GH_LooseChunk(string name)
        {
            Name = name;
        }

        public string Name { get; }

        private static string Key(string name, int index) => name + "\u0001" + index;

        private void Set(string key, object value) => _items[key] = value;

        private T Get<T>(string key)
        {
            if (!_items.TryGetValue(key, out var value))
                throw new KeyNotFoundException("No item " + key.Replace("\u0001", " #") + " in chunk " + Name);
            return (T)value;
        }

        public GH_IWriter CreateChunk(string name) => _chunks[name] = new GH_LooseChunk(name);
        public GH_IReader FindChunk(string name) => _chunks.TryGetValue(name, out var chunk) ? chunk : null;

        public void SetInt32(string name, int value) => Set(name, value);
        public void SetGuid(string name, Guid value) => Set(name, value);
        public void SetGuid(string name, int index, Guid value) => Set(Key(name, index), value);
        public void SetString(string name, string value) => Set(name, value);
        public void SetString(string name, int index, string value) => Set(Key(name, index), value);
        public void SetDouble(string name, int index, double value) => Set(Key(name, index), value);
        public void SetDoubleArray(string name, int index, double[] value) => Set(Key(name, index), (double[])value.Clone());

        public int GetInt32(string name) => Get<int>(name);
        public Guid GetGuid(string name) => Get<Guid>(name);
        public Guid GetGuid(string name, int index) => Get<Guid>(Key(name, index));
        public string GetString(string name) => Get<string>(name);
        public string GetString(string name, int index) => Get<string>(Key(name, index));
        public double GetDouble(string name, int index) => Get<double>(Key(name, index));
        public double[] GetDoubleArray(string name, int index) => (double[])Get<double[]>(Key(name, index)).Clone();
    }
}
