using System;
using System.Collections.Generic;
using Nordator.Mobile.SmartMeasure.Data;
using System.Xml.Serialization;
using System.IO;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common;

namespace Nordator.Mobile.SmartMeasure.API
{

    /// <summary>
    /// The XML document shape of a sketch. XmlSerializer needs the public parameterless constructor
    /// and the public get/set properties.
    /// </summary>
    public class SketchXML : IDisposable
    {private static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
        public SketchXML()
        {
            // Starts the list empty so AddDrawObject and Clear work on a new sketch without a null
            // check.
            DrawnObjects = new List<DrawObjectData>();
        }

        /// <summary>
        /// object holding the Resizable Object of the Sketch (the image that was loaded)
        /// </summary>
        public ResizableObjectData ResizableObject { get; set; }

        #region IDisposable Members

        /// <summary>
        /// dispose sketch object(e.g. if it is no longer needed)
        /// </summary>
        public void Dispose()
        {
            foreach (DrawObjectData obj in DrawnObjects)
            {
                obj.Dispose();
            }
            // After Dispose the list is null, so AddDrawObject and Clear would throw on this
            // object.
            DrawnObjects = null;
        }

        #endregion



        /// <summary>
        /// path of the Image used for the sketch
        /// </summary>
        public string ImagePath
        {
            get
            {
                // Built from ImageGUID on every read. With an empty ImageGUID the file name is
                // just ".jpg".
                return Path.Combine(fileSystem.Pathes.InstallationPath, PathProvider.GetPicturesFolder(), ImageGUID + ".jpg");
            }
        }

        /// <summary>
        /// GUID of the image used in this sketch
        /// </summary>
        public string ImageGUID
        {
            get { return imageGUID; }
            set { imageGUID = value; }
        }

        private string imageGUID = string.Empty;

        /// <summary>
        /// List of all Items in the sketch
        /// </summary>
        public List<DrawObjectData> DrawnObjects { get; set; }

        
        /// <summary>
        /// the GUID of the Sektch(is the GUID of Position or Project that contains it)
        /// </summary>
        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        private string guid;

        /// <summary>
        /// add a new sketch object to the xml sketch
        /// </summary>
        /// <param name="data">sketch object for the sketch</param>
        public void AddDrawObject(DrawObjectData data)
        {
            DrawnObjects.Add(data);
        }

        /// <summary>
        /// save an xml sketch object to disk
        /// </summary>
        /// <param name="path">save path</param>
        public void SaveToXML(string path)
        {
            var serializer = new XmlSerializer(typeof(SketchXML));
            // Opened through CreateFileStream with true. The writer then disposes the stream and
            // flushes the buffered text before the outer using closes it.
            using (Stream stream = fileSystem.CreateFileStream(path, true))
            {
                using (TextWriter textWriter = new StreamWriter(stream))
                {
                    serializer.Serialize(textWriter, this);
                }
            }
        }


        /// <summary>
        /// load an xml sketch object from a given file path
        /// </summary>
        /// <param name="path"> the path of the sketch xml file</param>
        /// <returns>the sketch(null if file was not found)</returns>
        public static SketchXML LoadFromXML(string path)
        {
            // A missing file returns null instead of throwing, and callers check for that null.
            if (!fileSystem.FileExists(path))
            {
                return null;
            }
            var serializer = new XmlSerializer(typeof(SketchXML));
          
            Stream stream = fileSystem.GetFileStream(path);
            var textReader = new StreamReader(stream);
            SketchXML sketch = null;
            try
            {
                // A read or parse error leaves sketch null, so callers get the same null as for a
                // missing file.
                sketch = (SketchXML)serializer.Deserialize(textReader);

                // The stream and reader are closed here on success and in the catch after an
                // exception.
                fileSystem.CloseFileStream(stream);
                textReader.Dispose();
                textReader = null;
            }
            catch (Exception)
            {
                fileSystem.CloseFileStream(stream);
                textReader.Dispose();
            }
            return sketch;
        }


        public void Clear()
        {
            ImageGUID = string.Empty;
            DrawnObjects.Clear();
        }
    }
}
