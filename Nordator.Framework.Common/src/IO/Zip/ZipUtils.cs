/*
 * Wraps SharpZipLib's FastZip. It zips a folder with its subfolders, and it extracts an archive,
 * setting the password only when a non-empty one is given.
 */
using ICSharpCode.SharpZipLib.Zip;

namespace Nordator.Framework.Common.IO.Zip
{
	public class ZipUtils : IZipUtils
	{
		public void ZipDirectory(string sourceFolder, string zipFile)
		{
			new FastZip().CreateZip(zipFile, sourceFolder, true, null);
		}

		public void UnZipToDirectory(string zipFile, string targetFolder, string password)
		{
			var fastZip = new FastZip();
			if (!string.IsNullOrEmpty(password))
				fastZip.Password = password;
			fastZip.ExtractZip(zipFile, targetFolder, null);
		}
	}
}
