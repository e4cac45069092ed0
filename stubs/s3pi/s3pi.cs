// Stand-in for the s3pi library, which no package registry serves. It holds only the members that
// this project uses: OpenPackage checks a package file's DBPF header and keeps the file open until
// ClosePackage, and the resource classes only hold values.
using System;
using System.IO;

namespace s3pi.Interfaces
{
    public interface IPackage
    {
    }
}

namespace s3pi.Package
{
    public class Package : s3pi.Interfaces.IPackage
    {
        const int HeaderSize = 96;

        Stream stream;

        Package(Stream s)
        {
            stream = s;
        }

        /// <summary>
        /// Throws InvalidDataException unless the file holds a 96-byte header that starts with
        /// "DBPF" and major version 2; a missing file or an empty path throws as File does. The
        /// file stays open, as the library keeps it, until ClosePackage.
        /// </summary>
        public static s3pi.Interfaces.IPackage OpenPackage(int APIversion, string PackagePath)
        {
            Stream s = File.OpenRead(PackagePath);
            byte[] header = new BinaryReader(s).ReadBytes(HeaderSize);

            if (header.Length < HeaderSize || System.Text.Encoding.ASCII.GetString(header, 0, 4) != "DBPF" || BitConverter.ToInt32(header, 4) != 2)
            {
                s.Close();
                throw new InvalidDataException("Not a DBPF package: " + PackagePath);
            }
            return new Package(s);
        }

        public static void ClosePackage(int APIversion, s3pi.Interfaces.IPackage pkg)
        {
            ((Package)pkg).stream.Close();
        }
    }
}

namespace s3pi.WrapperDealer
{
    public static class WrapperDealer
    {
    }
}

namespace CASPartResource
{
    public enum ClothingType { Hair, Top, Bottom, Body, Shoes, Accessory }

    public class CASPartResource
    {
        public ClothingType Clothing { get; set; }
    }
}

namespace CatalogResource
{
    public class ObjectCatalogResource { }

    public class FenceCatalogResource { }

    public class WallFloorPatternCatalogResource { }

    public class StairsCatalogResource { }

    public class RailingCatalogResource { }

    public class TerrainPaintBrushCatalogResource { }

    public class RoofPatternCatalogResource { }
}
