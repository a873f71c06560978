namespace Nordator.Framework.Common.IO.Zip
{
	public interface IZipUtils
	{
		void ZipDirectory(string sourceFolder, string zipFile);

		/// <summary>
		/// An empty password means the archive is not encrypted.
		/// </summary>
		void UnZipToDirectory(string zipFile, string targetFolder, string password);
	}
}
