// Stand-in for the Unity bindings of LitJson: exporters for the Unity value types the game's JSON rows hold.
using UnityEngine;

namespace LitJson
{
    public static class UnityTypeBindings
    {
        /// <summary>Writes Vector2, Vector3, Vector2Int and Vector3Int as {"x":..,"y":..(,"z":..)} objects; reading such objects
        /// into them already works through their fields.</summary>
        public static void Register()
        {
            JsonMapper.RegisterExporter<Vector2>((v, w) => { w.WriteObjectStart(); Put(w, "x", v.x); Put(w, "y", v.y); w.WriteObjectEnd(); });
            JsonMapper.RegisterExporter<Vector3>((v, w) => { w.WriteObjectStart(); Put(w, "x", v.x); Put(w, "y", v.y); Put(w, "z", v.z); w.WriteObjectEnd(); });
            JsonMapper.RegisterExporter<Vector2Int>((v, w) => { w.WriteObjectStart(); Put(w, "x", v.x); Put(w, "y", v.y); w.WriteObjectEnd(); });
            JsonMapper.RegisterExporter<Vector3Int>((v, w) => { w.WriteObjectStart(); Put(w, "x", v.x); Put(w, "y", v.y); Put(w, "z", v.z); w.WriteObjectEnd(); });
        }

        static void Put(JsonWriter w, string name, float value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        static void Put(JsonWriter w, string name, int value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }
    }
}
