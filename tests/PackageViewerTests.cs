/*
 * Checks entry state, file renaming, sorting, kind descriptions and the ListConfig byte layout
 * against real files. Each test gets its own temporary folder, created with the instance and
 * deleted with its contents by Dispose. Because xUnit builds a fresh instance per test, tests
 * share no files. Package writes the smallest file the package check accepts, and TextFile writes
 * one it rejects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PackageViewer.Tests
{
    public class PackageViewerTests : IDisposable
    {
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Package(string fileName)
        {
            string path = Path.Combine(folder, fileName);
            // OpenPackage requires 96 bytes, with "DBPF" first and version 2 at offset 4. Setting
            // only byte 4 reads as 2 through BitConverter on a little-endian machine, and the rest
            // stays zero.
            byte[] header = new byte[96];
            System.Text.Encoding.ASCII.GetBytes("DBPF").CopyTo(header, 0);
            header[4] = 2;
            File.WriteAllBytes(path, header);
            return path;
        }

        string TextFile(string fileName)
        {
            string path = Path.Combine(folder, fileName);
            File.WriteAllText(path, "not a package");
            return path;
        }

        [Fact]
        public void ListsPackageFileAsEntry()
        {
            string path = Package("x.package");
            ViewItem item = new ViewItem("x", path);

            Assert.Equal("Enabled", item.ImageKey);
            Assert.False(item.IsCorupted);
            Assert.Equal("x", item.Text);
            Assert.Equal(path, item.Path);
            // Opening with FileShare.None fails while another handle is open, so this checks that
            // building the entry left the file closed.
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void EntryShowsDisabledOrBadAsTheFileIs()
        {
            Assert.Equal("Disabled", new ViewItem("x", Package("x.package.disabled")).ImageKey);
            // These are three failing inputs: content without the header, a file that does not
            // exist, and an empty path. Each must give a bad entry instead of throwing.
            foreach (string path in new[] { TextFile("bad.package"), Path.Combine(folder, "missing.package"), "" })
            {
                ViewItem bad = new ViewItem("bad", path);
                Assert.True(bad.IsCorupted);
                Assert.Equal("Bad", bad.ImageKey);
            }
        }

        [Fact]
        public void TogglingRenamesFileAndStateHolds()
        {
            string path = Package("x.package");
            ViewItem item = new ViewItem("x", path);

            item.Enabled = false;
            Assert.Equal("Disabled", item.ImageKey);
            Assert.Equal(path + ".disabled", item.Path);
            Assert.False(File.Exists(path));
            // A new entry on the renamed path also reads as disabled, so the state is carried by
            // the file name alone.
            Assert.Equal("Disabled", new ViewItem("x", item.Path).ImageKey);

            item.Enabled = true;
            Assert.Equal("Enabled", item.ImageKey);
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void DamagedEntryStaysBadWhenToggled()
        {
            ViewItem item = new ViewItem("bad", TextFile("bad.package"));

            // ImageKey stays "Bad" although Enabled now reads false.
            item.Enabled = false;
            Assert.False(item.Enabled);
            Assert.Equal("Bad", item.ImageKey);
        }

        [Fact]
        public void SortsByName()
        {
            ArrayList items = new ArrayList { new ViewItem("b", Package("b.package")), new ViewItem("a", Package("a.package")) };

            items.Sort(new ViewItem.CompareItem(true));
            Assert.Equal(new[] { "a", "b" }, items.Cast<ViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void SortsByDateOldestFirstWithNullFirst()
        {
            ViewItem older = new ViewItem("b", Package("b.package")), newer = new ViewItem("a", Package("a.package"));
            // The older file is named "b", so date order differs from name order and the test
            // tells the two apart.
            File.SetLastWriteTime(older.Path, new DateTime(2020, 1, 1));
            File.SetLastWriteTime(newer.Path, new DateTime(2021, 1, 1));
            // The null entry checks that the comparer places null before any item.
            ArrayList items = new ArrayList { newer, null, older };

            items.Sort(new ViewItem.CompareItem(false));
            Assert.Equal(new object[] { null, older, newer }, items.ToArray());
        }

        [Fact]
        public void DescribesCasPart()
        {
            CASP casp = new CASP("dress", "", null, new CASPartResource.CASPartResource { Clothing = CASPartResource.ClothingType.Top });

            Assert.Equal("[CAS] dress", casp.ToString());
            Assert.Equal("Top", casp.PropertyText);
        }

        [Fact]
        public void OtherKindsAndUnknownNames()
        {
            OBJD objd = new OBJD("", "", null, null);

            Assert.Equal("[OBJ] Unknown", objd.ToString());
            Assert.Equal("Normal Object", objd.PropertyText);
            // A null name falls back to "Unknown" just as an empty one does.
            Assert.Equal("[FEN] Unknown", new CFEN(null, "", null, null).ToString());
        }

        [Fact]
        public void ListConfigRoundTrip()
        {
            List<string> list = new List<string> { "ab", "Ünïcödé ✓" };

            Assert.Equal(list, new ListConfig(new ListConfig(list).UnParse()).Cast<string>());
        }

        [Fact]
        public void ListConfigLayoutAndEdges()
        {
            MemoryStream saved = new MemoryStream();
            new ListConfig(new List<string> { "ab" }).UnParse().CopyTo(saved);
            byte[] bytes = saved.ToArray();
            // The layout is a 4-byte little-endian count (1), then a 4-byte length (2) ahead of
            // each string's bytes.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 2, 0, 0, 0, (byte)'a', (byte)'b' }, bytes);

            Assert.Null(new ListConfig(new List<string>()).UnParse());

            // saved is read back correctly even though CopyTo left its position at the end.
            Assert.Equal(new[] { "ab" }, new ListConfig(saved).Cast<string>());

            bytes[0] = 2;
            // The count now claims two entries but the data holds one, so reading runs past the
            // end.
            Assert.Throws<EndOfStreamException>(() => new ListConfig(new MemoryStream(bytes)));
        }
    }
}
