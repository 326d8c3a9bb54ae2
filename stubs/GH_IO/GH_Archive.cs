// Stand-in for the GH_IO library, which no package registry serves. It keeps the archive as an
// XML document: a .ghx file is that XML as text, a .gh file is the same XML compressed with zlib.
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public class GH_Archive
    {
        private XDocument document;

        // The format is told from the content: XML text first, since raw bytes can begin with '<',
        // then zlib, whose header is checked by ZLibStream.
        public bool ReadFromFile(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            document = Load(new MemoryStream(data))
                ?? Load(new ZLibStream(new MemoryStream(data), CompressionMode.Decompress));
            return document != null;
        }

        // The format comes from the extension of path. The flags are taken as the program passes
        // them and have no behaviour here.
        public bool WriteToFile(string path, bool overwrite, bool backup)
        {
            try
            {
                using (Stream file = File.Create(path))
                using (Stream output = Path.GetExtension(path).ToLower() == ".gh" ? new ZLibStream(file, CompressionLevel.Optimal) : file)
                {
                    document.Save(output);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static XDocument Load(Stream stream)
        {
            try
            {
                using (stream)
                {
                    return XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is InvalidDataException)
            {
                return null;
            }
        }
    }
}
