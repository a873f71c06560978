// Stand-in for the Nordator web service: the data folder the server keeps its uploads, exports and pending updates in.
// Layout:  <root>/<ticket>/<project>/<project>.zip                      AddAufmassUpload
//          <root>/<ticket>/<project>/<project>.xml                      AddXmlExport
//          <root>/<ticket>/<project>/<PictureType>/<guid>_<versionGuid>/<name>   AddPicture
//          <root>/<ticket>/exports/<exportId>.zip                       LogiKal exports served, removed on delete
//          <root>/pending/<id>.zip                                      pending Aufmass updates, removed on finish
using System;
using System.IO;
using System.Linq;

namespace SmartMeasureServer
{
	public class Store
	{
		public Store(string root)
		{
			Root = root;
			Directory.CreateDirectory(root);
		}

		public string Root { get; }

		// Each name the client sends becomes one folder level; an empty one is "_".
		public string PathOf(params string[] names)
		{
			return Path.Combine(new[] { Root }.Concat(names.Select(n => string.IsNullOrEmpty(n) ? "_" : Path.GetFileName(n))).ToArray());
		}

		public void Write(byte[] content, params string[] names)
		{
			string file = PathOf(names);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, content ?? new byte[0]);
			Console.WriteLine("stored " + file);
		}

		public byte[] Read(params string[] names)
		{
			string file = PathOf(names);
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		public bool Delete(params string[] names)
		{
			string file = PathOf(names);
			if (!File.Exists(file))
				return false;
			File.Delete(file);
			Console.WriteLine("removed " + file);
			return true;
		}

		// Names (without .zip) of the zip files in a folder, in order.
		public string[] Zips(params string[] names)
		{
			string dir = PathOf(names);
			if (!Directory.Exists(dir))
				return new string[0];
			return Directory.GetFiles(dir, "*.zip").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}
	}
}
