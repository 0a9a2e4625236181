// Stand-in for the automation engine's file filter (the engine is a host program): lists the
// files that a path or folder, a mask, dates and attributes select.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelveNex.Utilities.v10.Filter
{
    /// <summary>
    /// What to list. Source is a file, a folder (all its files) or a folder with a wildcard mask
    /// ("/photos/*.jpg"). ExcludeMask holds wildcard masks separated by ';' or ','. An attribute
    /// value is 0 to ignore the attribute, 1 to require it, 2 to require its absence.
    /// </summary>
    public class FilterConstruct
    {
        public string Source { get; set; }
        public bool SubFolder { get; set; }
        public string ExcludeMask { get; set; }
        public string RegularExpression { get; set; }
        public bool IsOlder { get; set; }
        public DateTime OlderDateTime { get; set; }
        public bool IsNewer { get; set; }
        public DateTime NewerDateTime { get; set; }
        public int Readonly { get; set; }
        public int Archive { get; set; }
        public int System { get; set; }
        public int Hidden { get; set; }
        public int Compressed { get; set; }
        public int Encrypted { get; set; }
    }

    /// <summary>Lists the files a <see cref="FilterConstruct"/> selects, in name order.</summary>
    public class FileFilter
    {
        /// <summary>Set to stop a listing under way; the files found so far are returned.</summary>
        public bool StopExecution { get; set; }

        public List<string> GetFileList(FilterConstruct filter)
        {
            string source = filter.Source ?? string.Empty;
            if (File.Exists(source))
                return Select(filter, new[] { Path.GetFullPath(source) });

            string folder = source, mask = "*";
            if (!Directory.Exists(source))
            {
                folder = Path.GetDirectoryName(source);
                mask = Path.GetFileName(source);
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    throw new DirectoryNotFoundException("Could not find '" + source + "'.");
            }
            SearchOption option = filter.SubFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Select(filter, Directory.EnumerateFiles(folder, mask, option).OrderBy(f => f, StringComparer.Ordinal));
        }

        private List<string> Select(FilterConstruct filter, IEnumerable<string> files)
        {
            string[] excluded = (filter.ExcludeMask ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(m => "^" + Regex.Escape(m.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$").ToArray();
            List<string> list = new List<string>();
            foreach (string file in files)
            {
                if (StopExecution)
                    break;
                string name = Path.GetFileName(file);
                FileInfo info = new FileInfo(file);
                if (excluded.Any(m => Regex.IsMatch(name, m, RegexOptions.IgnoreCase))
                    || (!string.IsNullOrEmpty(filter.RegularExpression) && Regex.IsMatch(name, filter.RegularExpression))
                    || (filter.IsOlder && info.LastWriteTime >= filter.OlderDateTime)
                    || (filter.IsNewer && info.LastWriteTime <= filter.NewerDateTime)
                    || !Matches(info.Attributes, FileAttributes.ReadOnly, filter.Readonly)
                    || !Matches(info.Attributes, FileAttributes.Archive, filter.Archive)
                    || !Matches(info.Attributes, FileAttributes.System, filter.System)
                    || !Matches(info.Attributes, FileAttributes.Hidden, filter.Hidden)
                    || !Matches(info.Attributes, FileAttributes.Compressed, filter.Compressed)
                    || !Matches(info.Attributes, FileAttributes.Encrypted, filter.Encrypted))
                    continue;
                list.Add(file);
            }
            return list;
        }

        private static bool Matches(FileAttributes attributes, FileAttributes attribute, int wanted)
        {
            bool has = (attributes & attribute) != 0;
            return wanted == 0 || (wanted == 1 && has) || (wanted == 2 && !has);
        }
    }
}
