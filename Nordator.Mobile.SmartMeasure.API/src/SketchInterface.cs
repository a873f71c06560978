/*
 * Reads and writes SketchXML files through the shared file system with one XmlSerializer kept in a
 * static field. Init must run before LoadSketch or SaveSketch, since the serializer is null until
 * then.
 */
using System.IO;
using System.Xml.Serialization;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;

namespace Nordator.Mobile.SmartMeasure.API
{
    public static class SketchInterface
    {
        public static void Init()
        {
            serializer = new XmlSerializer(typeof(SketchXML));
        }

        public static SketchXML LoadSketch(string file)
        {
            SketchXML sketch = null;
            using (Stream stream = filesystem.GetFileStream(file))
            {
                // Deserialization errors are not caught here and reach the caller, unlike
                // SketchXML.LoadFromXML, which returns null.
                sketch = (SketchXML) serializer.Deserialize(stream);
            }
            return sketch;
        }


        public static void SaveSketch(string file, SketchXML sketch)
        {
            // An existing file is deleted first so the new XML is not written over old content.
            if(filesystem.FileExists(file))
            {
                filesystem.DeleteFile(file);
            }
            using (Stream stream = filesystem.GetFileStream(file))
            {
                serializer.Serialize(stream, sketch);
            }
        }




        private static XmlSerializer serializer;

        private static IFileSystem filesystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
    }

}
