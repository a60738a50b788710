/*
 * Writes an object to an XML file and reads it back with an XmlSerializer for the given type. It
 * also picks a file name that does not exist yet, so a save need not overwrite an existing file.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Util
{
    public static class Serialization
    {
        public static void SerializeToXML(Type type, object obj, string path)
        {
            var serializer = new XmlSerializer(type);
            // FileMode.Create truncates an existing file at path.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                serializer.Serialize(stream, obj);
        }

        public static object DeserializeFromXML(Type type, string path)
        {
            var serializer = new XmlSerializer(type);
            // type must match the one used when writing, or Deserialize throws
            // InvalidOperationException.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                return serializer.Deserialize(stream);
        }

        /// <summary>
        /// path itself when no file has that name, otherwise the first free "name (n).ext" beside it.
        /// </summary>
        public static string UpdateFilename(string path)
        {
            if (!File.Exists(path))
                return path;
            // GetDirectoryName gives null for a root path; the empty fallback keeps candidates for
            // a bare relative name relative.
            var dir = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(path);
            var ext = Path.GetExtension(path);
            // With "a.txt" and "a (1).txt" taken, this returns "a (2).txt"; the loop has no upper
            // bound on n.
            for (int n = 1; ; n++)
            {
                var candidate = Path.Combine(dir, string.Format("{0} ({1}){2}", name, n, ext));
                if (!File.Exists(candidate))
                    return candidate;
            }
        }
    }
}
