/*
 * Clones a comment through its collection, then rewrites the clone's sketch XML so the sketch's
 * GUID matches the clone's own GUID.
 */
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.API
{
    public static class CommentInterface
    {
		static readonly IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();

		public static Comment CloneComment(Comment com, Comments comments)
		{
		    var clone = comments.CloneComment(com);
		    var tempPath = clone.Folder + "/" + clone.XmlFileName;

		    // When the clone's sketch XML is absent, null is returned instead of the clone,
		    // although the collection has already produced it.
		    if (!fileSystem.FileExists(tempPath))
		        return null;

		    var sketch = SketchXmlInterface.Deserialize(tempPath);
		    sketch.GUID = clone.GUID;
		    SketchXmlInterface.Serialize(sketch, tempPath);
		    return clone;
		}
    }
}
