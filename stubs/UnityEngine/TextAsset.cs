// Stand-in for Unity's TextAsset: an asset holding a text file's contents (the host makes it from a data file).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }

        public string text { get; }

        public override string ToString() => text;
    }
}
