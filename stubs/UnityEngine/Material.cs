// Stand-in for Unity's Material: holds the properties set on it (by name or Shader.PropertyToID id); there is
// no shader, every property is present; nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        static readonly int mainColor = Shader.PropertyToID("_Color");
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        internal Material() { }

        /// <summary>
        /// Until it is set, color reads as white in this stub; in Unity it reads as the _Color
        /// value that the material's shader gives.
        /// </summary>
        public Color color { get => properties.TryGetValue(mainColor, out var c) ? (Color)c : Color.white; set => properties[mainColor] = value; }

        public bool HasProperty(int nameID) => true;
        public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => properties[nameID] = value;
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTextureOffset(string name, Vector2 value) => properties[Shader.PropertyToID(name + "_ST.offset")] = value;
    }
}
