using System.IO;

namespace Kuree.Sims3
{
    public class ViewItem
    {
        public enum TypeFlag { CASP, OBJD, CFEN, CWAL, CSTR, CRAL, CTPT, CRMT }

        const string DisabledEnding = ".disabled";

        public string Name { get; set; }

        public string Path { get; private set; }

        public TypeFlag Flag { get; set; }

        public Stream ImageStream { get; set; }

        public ulong Instance { get; set; }

        public bool IsCorrupted { get; set; }

        public ViewItem(string name, string path, TypeFlag flag, Stream imageStream, bool isCorrupted)
        {
            Name = name;
            Path = path;
            Flag = flag;
            ImageStream = imageStream;
            IsCorrupted = isCorrupted;
        }

        /// <summary>
        /// The game loads only files whose names end in ".package", so the state lives in the file
        /// name: setting it renames the file to or from its ".disabled" ending.
        /// </summary>
        public bool Enabled
        {
            get { return !Path.EndsWith(DisabledEnding, System.StringComparison.Ordinal); }
            set
            {
                if (value == Enabled)
                    return;
                string newPath = value ? Path.Substring(0, Path.Length - DisabledEnding.Length) : Path + DisabledEnding;
                File.Move(Path, newPath);
                Path = newPath;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
