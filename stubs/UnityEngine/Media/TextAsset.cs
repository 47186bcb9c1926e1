// Stand-in for UnityEngine's TextAsset: a text file's contents (Unity is not available here).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string _text;

        public TextAsset()
            : this("")
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? "";
        }

        public string text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
