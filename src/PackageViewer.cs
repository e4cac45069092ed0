/*
 * Wraps each package file as a list-view row, checks on construction whether the file opens as a
 * package, and picks an image key of Enabled, Disabled or Bad from that check and the wrapped
 * item's Enabled flag. The nested comparer orders rows either by the wrapped item's name or by the
 * file's last write time. The Item subclasses each pair a name, path and image list with one
 * catalog or CAS resource, and give a tagged ToString and a property text. ListConfig turns a list
 * of strings into a stream and back: an Int32 count, then for each string an Int32 byte length and
 * its UTF-8 bytes.
 */
using CASPartResource;
using CatalogResource;
using Kuree.Sims3;
using s3pi.Interfaces;
using s3pi.Package;
using s3pi.WrapperDealer;
using System;
using System.IO;
using System.Windows.Forms;

namespace PackageViewer
{
    public class ViewItem : ListViewItem
    {
        /// <summary>
        /// Holds the name, path, flag, instance, image stream and Enabled state; most public
        /// properties here read or write straight through to it.
        /// </summary>
        Kuree.Sims3.ViewItem item;

        public bool SortByName { get; set; }

        /// <summary>
        /// Mirrors item.IsCorrupted; both are set together in the constructor, and the Enabled
        /// setter reads this copy to decide whether to force the Bad image.
        /// </summary>
        public bool IsCorupted { get; set; }

        public ViewItem(string name = "Unknown", string path = "", Kuree.Sims3.ViewItem.TypeFlag type = Kuree.Sims3.ViewItem.TypeFlag.OBJD, bool sortbyName = true)
            : base(name)
        {
            item = new Kuree.Sims3.ViewItem(name, path, type, null, false);

            try
            {
                // Opening the package only tests whether the file is readable; any exception marks
                // the entry as damaged. The opened package is closed at once, so the file is not held.
                Package.ClosePackage(0, Package.OpenPackage(0, path));
                item.IsCorrupted = false;
                IsCorupted = false;
            }
            catch
            {
                item.IsCorrupted = true;
                IsCorupted = true;
                ImageKey = "Bad";
            }

            // A damaged entry matches neither branch and keeps the Bad key set in the catch.
            if (item.Enabled && !item.IsCorrupted)
                ImageKey = "Enabled";
            else if (!item.Enabled && !item.IsCorrupted)
                ImageKey = "Disabled";

            SortByName = sortbyName;
        }

        public string Path { get { return item.Path; } }

        public string RootFolder { get; set; }

        public bool Enabled
        {
            get { return item.Enabled; }
            // Updates the wrapped item first, then refreshes the icon; a damaged entry shows Bad
            // whatever value is assigned, so enabling it never shows Enabled.
            set
            {
                item.Enabled = value;

                if (!IsCorupted)
                {
                    if (value == false)
                        ImageKey = "Disabled";
                    else if (value)
                        ImageKey = "Enabled";
                }
                else
                    ImageKey = "Bad";
            }
        }

        public ulong Instance { get { return item.Instance; } set { item.Instance = value; } }

        public Kuree.Sims3.ViewItem.TypeFlag Flag { get { return item.Flag; } set { item.Flag = value; } }

        public Stream ImageStream
        {
            get { return item.ImageStream; }
            set { item.ImageStream = value; }
        }

        /// <summary>
        /// Read fresh from disk on every call, so each comparison in a time sort re-reads the
        /// file's timestamp.
        /// </summary>
        private DateTime Time
        {
            get
            {
                return new FileInfo(Path).LastWriteTime;
            }
        }

        public override string ToString()
        {
            return item.ToString();
        }

        /// <summary>
        /// Hides the base ListViewItem.Text, so only code reading through this type gets the
        /// wrapped item's string; the list view itself uses the base text set from the name in the
        /// constructor.
        /// </summary>
        public string Text
        {
            get { return ToString(); }
        }

        /// <summary>
        /// The sort mode is fixed at construction, independent of any row's SortByName property.
        /// </summary>
        public class CompareItem : System.Collections.IComparer
        {
            bool SortByName;
            public CompareItem(bool sort = true)
            {
                SortByName = sort;
            }

            public int Compare(object obj1, object obj2)
            {
                if (SortByName)
                {
                    // A null sorts before any non-null; when both are null the result is 1,
                    // because obj2 is checked first.
                    if (obj2 == null)
                        return 1;
                    if (obj1 == null)
                        return -1;
                    // Both arguments must be ViewItem rows, since the as casts yield null for any
                    // other type and the member access below depends on them.
                    ViewItem x = obj1 as ViewItem, y = obj2 as ViewItem;

                    // String.CompareTo is culture-sensitive, so "apple" sorts before "Banana" even
                    // though 'B' has the lower code point.
                    return x.item.Name.CompareTo(y.item.Name);
                }
                else
                {
                    if (obj2 == null)
                        return 1;
                    if (obj1 == null)
                        return -1;
                    ViewItem x = obj1 as ViewItem, y = obj2 as ViewItem;

                    // An earlier last write time compares as smaller, so older files come first.
                    return x.Time.CompareTo(y.Time);
                }
            }
        }
    }

    public class Item
    {
        public String Name { get; set; }
        public String Path { get; set; }
        public System.Collections.Generic.List<System.Drawing.Image> ImageList { get; set; }
        public int Index { get; set; }

        public virtual String PropertyText
        {
            get { return "Unknown"; }
        }

        public Item(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list)
        {
            // Null or empty names become "Unknown", so Name is never empty after construction;
            // path and list are stored as given, null included.
            if (name == null || name == "")
                name = "Unknown";
            Name = name;
            Path = path;
            ImageList = list;
        }
    }

    public class CASP : Item
    {
        public CASPartResource.CASPartResource CAS { get; set; }

        public override String PropertyText
        {
            // Needs a non-null CAS, since the text is read from that resource's Clothing value
            // rather than being a fixed string like the other kinds.
            get { return CAS.Clothing.ToString(); }
        }

        public override String ToString()
        {
            // The bracketed tag marks the kind: a name "Shirt" shows as "[CAS] Shirt".
            return "[CAS] " + Name;
        }

        public CASP(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CASPartResource.CASPartResource cas)
            : base(name, path, list)
        {
            CAS = cas;
        }
    }

    public class OBJD : Item
    {
        public CatalogResource.ObjectCatalogResource OBJ { get; set; }

        public override String PropertyText
        {
            get { return "Normal Object"; }
        }

        public override String ToString()
        {
            return "[OBJ] " + Name;
        }

        public OBJD(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.ObjectCatalogResource obj)
            : base(name, path, list)
        {
            OBJ = obj;
        }
    }

    public class CFEN : Item
    {
        public CatalogResource.FenceCatalogResource Cfen { get; set; }

        public override String PropertyText
        {
            get { return "Fence Object"; }
        }

        public override String ToString()
        {
            return "[FEN] " + Name;
        }

        public CFEN(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.FenceCatalogResource cfen)
            : base(name, path, list)
        {
            Cfen = cfen;
        }
    }

    public class CWAL : Item
    {
        public CatalogResource.WallFloorPatternCatalogResource Cwal { get; set; }

        public override String PropertyText
        {
            get { return "Wall Object"; }
        }

        public override String ToString()
        {
            return "[WAL] " + Name;
        }

        public CWAL(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.WallFloorPatternCatalogResource cwal)
            : base(name, path, list)
        {
            Cwal = cwal;
        }
    }

    public class CSTR : Item
    {
        public CatalogResource.StairsCatalogResource Cstr { get; set; }

        public override String PropertyText
        {
            get { return "Stair Object"; }
        }

        public override String ToString()
        {
            return "[STR] " + Name;
        }

        public CSTR(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.StairsCatalogResource cstr)
            : base(name, path, list)
        {
            Cstr = cstr;
        }
    }

    public class CRAL : Item
    {
        public CatalogResource.RailingCatalogResource Cral { get; set; }

        public override String PropertyText
        {
            get { return "Stair Railing Object"; }
        }

        public override String ToString()
        {
            return "[RAL] " + Name;
        }

        public CRAL(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.RailingCatalogResource cral)
            : base(name, path, list)
        {
            Cral = cral;
        }
    }

    public class CTPT : Item
    {
        public CatalogResource.TerrainPaintBrushCatalogResource Ctpt { get; set; }

        public override String PropertyText
        {
            get { return "Terrain Painting Object"; }
        }

        public override String ToString()
        {
            return "[TPT] " + Name;
        }

        public CTPT(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.TerrainPaintBrushCatalogResource ctpt)
            : base(name, path, list)
        {
            Ctpt = ctpt;
        }
    }

    public class CRMT : Item
    {
        public CatalogResource.RoofPatternCatalogResource Crmt { get; set; }

        public override String PropertyText
        {
            get { return "Roof Patterns Object"; }
        }

        public override String ToString()
        {
            return "[RMT] " + Name;
        }

        public CRMT(String name, String path, System.Collections.Generic.List<System.Drawing.Image> list, CatalogResource.RoofPatternCatalogResource crmt)
            : base(name, path, list)
        {
            Crmt = crmt;
        }
    }

    public class ListConfig : System.Collections.IEnumerable
    {
        System.Collections.Generic.List<String> List;

        public ListConfig(System.Collections.Generic.List<String> list) { List = list; }

        /// <summary>
        /// Rewinds first, so the list is read from byte 0 wherever the stream was positioned; the
        /// stream must support seeking.
        /// </summary>
        public ListConfig(Stream s)
        {
            s.Position = 0;
            List = Parse(s);
        }

        public Stream UnParse()
        {
            // An empty or null list yields null rather than a stream holding a zero count, so
            // callers must handle null.
            if (List == null || List.Count == 0)
                return null;

            // The stream is rewound and returned open; disposing either BinaryWriter would close
            // it, which is why neither is disposed here.
            Stream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            // The count goes first as a 4-byte little-endian Int32; ["ab"] becomes 01 00 00 00,
            // then 02 00 00 00, then 61 62.
            w.Write(List.Count);
            foreach (String item in List)
                StringWriter(s, item);
            s.Position = 0;
            return s;
        }

        private System.Collections.Generic.List<String> Parse(Stream s)
        {
            BinaryReader r = new BinaryReader(s);
            // The leading count is trusted; a stream holding fewer strings than it claims ends in
            // an EndOfStreamException from ReadInt32.
            int count = r.ReadInt32();
            System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
            for (int i = 0; i < count; i++)
                list.Add(StringReader(s));

            return list;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return IEnumerator();
        }

        /// <summary>
        /// Yields lazily from the stored list, so changes made to that list after construction show
        /// up in later enumerations.
        /// </summary>
        public System.Collections.Generic.IEnumerator<String> IEnumerator()
        {
            foreach (String item in List)
                yield return item;
        }

        static void StringWriter(Stream s, String item)
        {
            BinaryWriter w = new BinaryWriter(s);
            // The length written is the UTF-8 byte count, not the character count: "é" is one char
            // but two bytes.
            var bytes = System.Text.Encoding.UTF8.GetBytes(item.ToCharArray());
            w.Write(bytes.Length);
            w.Write(bytes);
            w.Flush();
        }

        private String StringReader(Stream s)
        {
            BinaryReader r = new BinaryReader(s);
            int count = r.ReadInt32();
            // ReadBytes returns fewer bytes at the end of the stream without throwing, so a
            // truncated final string decodes short instead of failing.
            var bytes = r.ReadBytes(count);

            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }
}
