using System.IO;
using System.Xml.Serialization;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;

namespace Nordator.Mobile.SmartMeasure.API
{
    /// <summary>
    /// Static helpers that write and read a SketchXML through the shared file system. Each call
    /// builds its own XmlSerializer, so no setup call is needed first.
    /// </summary>
    public static class SketchXmlInterface
    {
        /// <summary>
        /// serialize a xml sketch to xml
        /// </summary>
        /// <param name="sketchXML"> a sketch</param>
        /// <param name="Path">path for saving</param>
        public static void Serialize(SketchXML sketchXML, string Path)
        {
            var Serializer = new XmlSerializer(typeof(SketchXML));
            // The file is written anew, so no bytes of a longer earlier sketch remain after the XML.
            using (Stream stream = fileSystem.CreateFileStream(Path, true))
            {
                Serializer.Serialize(stream, sketchXML);
            }
        }

        /// <summary>
        /// Deserializes a sketch xml file an return the sketch
        /// </summary>
        /// <param name="path">filepath</param>
        /// <returns>a sketch object</returns>
        public static SketchXML Deserialize(string path)
        {
            var Serializer = new XmlSerializer(typeof(SketchXML));
            using (Stream stream = fileSystem.GetFileStream(path))
            {
                // Returns null when the document's root is not a SketchXML.
                return Serializer.Deserialize(stream) as SketchXML;
            }
        }

        private static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
    }
}
