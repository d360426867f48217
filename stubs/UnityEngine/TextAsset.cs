// Stand-in for Unity's TextAsset: a text file's contents (Resources reads it from a file of any extension).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }

        public override string ToString() => text;
    }
}
