/*
 * Lists mod package files from a folder, or from a list file saved earlier, showing each entry's
 * state, name and path. One pass over the arguments fills the option values. The paths become
 * ViewItem entries, and any entry whose Text equals --toggle has its Enabled state flipped before
 * sorting and printing. With --save, the final paths go through ListConfig, so they already
 * include any rename caused by the toggle.
 */
using PackageViewer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Example
{
    /// <summary>
    /// Usage: Example.exe FOLDER|--load LISTFILE [--by-date] [--toggle NAME] [--save LISTFILE]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string folder = null, load = null, toggle = null, save = null;
            bool byDate = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--by-date")
                    byDate = true;
                else if (args[i] == "--load")
                    load = args[++i];
                else if (args[i] == "--toggle")
                    toggle = args[++i];
                else if (args[i] == "--save")
                    save = args[++i];
                else
                    folder = args[i];
            }

            List<String> paths;
            if (load != null)
                using (Stream s = File.OpenRead(load))
                    paths = new ListConfig(s).Cast<String>().ToList();
            else
                paths = Directory.GetFiles(folder, "*.package*").ToList();

            List<ViewItem> items = paths.Select(p => new ViewItem(EntryName(p), p, Kuree.Sims3.ViewItem.TypeFlag.OBJD)).ToList();
            foreach (ViewItem item in items.Where(i => i.Text == toggle))
                item.Enabled = !item.Enabled;
            // Passing true sorts by name, as the tests check, so --by-date passes false.
            items.Sort(new ViewItem.CompareItem(!byDate).Compare);

            foreach (ViewItem item in items)
                Console.WriteLine(item.ImageKey + "\t" + item.Text + "\t" + item.Path);

            if (save == null)
                return;
            // UnParse gives null for an empty list, and then no file is created.
            Stream list = new ListConfig(items.Select(i => i.Path).ToList()).UnParse();
            if (list != null)
                using (Stream f = File.Create(save))
                    list.CopyTo(f);
        }

        static String EntryName(String path)
        {
            String name = Path.GetFileName(path);
            // Order matters: "x.package.disabled" loses ".disabled" and then ".package", giving
            // "x". In the reverse order only ".disabled" would be removed, leaving "x.package".
            foreach (String ending in new[] { ".disabled", ".package" })
                if (name.EndsWith(ending))
                    name = name.Substring(0, name.Length - ending.Length);
            return name;
        }
    }
}
