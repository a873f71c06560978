/*
 * Downloads pending project updates from two web services and imports them into a Projects list.
 * StartUpdate asks the export service synchronously; if exports are pending, each is fetched
 * asynchronously and imported as its download completes, otherwise pending measurement update ids
 * are fetched one after another from the app web service. Each archive is saved, unpacked and its
 * export.xml handed to the XmlInterface, whose ProjectAdded and ProjectUpdated handlers move
 * position pictures and advance currentID. When currentID reaches updatesCount both counters drop
 * to zero, which UpdateProjects takes as the end of the batch. SetProjects must be called before
 * any import, since the list is both filled and saved.
 */
using System;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Framework.Common.Network;
using Nordator.Mobile.SmartMeasure.Shared;
using System.IO;
using System.Xml.Linq;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common.Device;
using Nordator.Framework.Common.IO.Zip;
namespace Nordator.Mobile.SmartMeasure.Shared
{
	public class UpdateService
	{
		private static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
		private static IDevice deviceInfo = DependencyFactory.Instance.GetDependency<IDevice>();
		private static IZipUtils zip = DependencyFactory.Instance.GetDependency<IZipUtils>();

		#region Events

		public event Action UpdateAvailable;
		public event Action<String, String> UpdateFailed;
		public event Action<bool> UpdateFinished;
		public event Action<String> FilesDownloaded;
		public event Action<Project> ProjectAdded;
		public event Action<Project> ProjectUpdated;

		#endregion

		public Action<XmlInterface, Project, XElement> ProjectExists;

		private string ticketID;
		private AppWebservice appWebService;
		private SmartMeasureService smartMeasureService;
		/// <summary>
		/// ids holds the pending measurement update ids and stays null on the export path; the
		/// project handlers use it to choose which download folder the pictures come from.
		/// </summary>
		private int[] ids;

		private String[] guids;
		private int updatesCount;
		private Projects projects;
		private int currentID;
		private XmlInterface xml;
		private Func<bool> _IsConnectedToInternet;



		void SmartMeasureService_GetLogiKalExportCompleted (object sender, GetLogiKalExportCompletedEventArgs args)
		{
			try {
				if (!args.Cancelled && args.Error == null) {
					// The export is deleted on the server only after it was saved and imported; if
					// SaveByteArrayToFile throws, the export stays pending. The downloads finish on
					// their own threads, so one export at a time is imported.
					lock (xml) {
						SaveByteArrayToFile (args.Result.Content, args.UserState as String);
					}
					DeleteLogikalExportRequest request = new DeleteLogikalExportRequest () {
						TicketId = ticketID,
						ExportId = args.UserState as String
					};
					smartMeasureService.DeleteLogiKalExport (request);
				} else {
					// A cancelled or failed download is reported with an empty title and message,
					// and its export is not deleted on the server.
					UpdateFail ("", "");
				}
			} catch (Exception e) {
				UpdateFail ("Fehler beim Update", e.Message);
			}
		}

		private void AnalyzeLogiKalExportsResponse (GetLogiKalExportsResponse response)
		{
			if (response.Success) {
				xml.setLogikalVersion (10.0f);
				// An empty list ends the update with UpdateFinished(false) and starts no download.
				if (response.Exports.GetLength (0) > 0) {
					if (UpdateAvailable != null) {
						UpdateAvailable ();
					}
				} else {
					if (UpdateFinished != null) {
						UpdateFinished (false);
					}
					return;
				}

				try {
					for (int i = 0; i < response.Exports.GetLength (0); i++) {
						// Every export is requested at once; its id travels as the user state so
						// the completion handler knows which folder to write and which export to
						// delete.
						smartMeasureService.GetLogiKalExportAsync (new GetLogiKalExportRequest () {
							ExportId = response.Exports [i],
							TicketId = ticketID,
							Version = new Version () {
								Major = 0,
								Minor = 1
							}
						}, response.Exports [i]);
					}
					// With three exports updatesCount becomes 3, and the batch ends when the third
					// project event resets it to 0.
					guids = response.Exports;
					updatesCount = guids.GetLength (0);
					currentID = 0;
				} catch (Exception e) {
					UpdateFail ("", "");
				}
			}
		}

		void SmartMeasureService_GetLogiKalExportsCompleted (object sender, GetLogiKalExportsCompletedEventArgs args)
		{
			// A failed or cancelled listing is dropped without raising UpdateFailed.
			if (!args.Cancelled && args.Error == null) {
				AnalyzeLogiKalExportsResponse (args.Result);
			}
		}

		/// <summary>
		/// Wires the completion handlers of both web service clients to this instance and creates
		/// the XmlInterface whose events drive the batch counters.
		/// </summary>
		public UpdateService (string ticketID, string URL)
		{
			this.ticketID = ticketID;
			appWebService = new AppWebservice (URL);
			smartMeasureService = new SmartMeasureService (URL);
			appWebService.GetPendingAufmassUpdatesCompleted += new GetPendingAufmassUpdatesCompletedEventHandler (GetPendingAufmassUpdatesFinish);
			appWebService.GetPendingAufmassUpdateCompleted += new GetPendingAufmassUpdateCompletedEventHandler (GetPendingAufmassUpdateFinish);
			appWebService.FinishPendingUpdateCompleted += new FinishPendingUpdateCompletedEventHandler (FinishPendingUpdateFinish);

			smartMeasureService.GetLogiKalExportCompleted += new GetLogiKalExportCompletedEventHandler (SmartMeasureService_GetLogiKalExportCompleted);
			smartMeasureService.GetLogiKalExportsCompleted += new GetLogiKalExportsCompletedEventHandler (SmartMeasureService_GetLogiKalExportsCompleted);



			xml = new XmlInterface ();

			xml.ProjectAdded += (project, guid) => {
				// On the measurement path ids is set and the folder is named after the current id;
				// on the export path the guid passed to ExtractIntoProjects, which is the export
				// id, names the folder.
				if (ids != null && ids.GetLength (0) > 0) {
				SortFiles(project, ids [currentID].ToString ());
				} else {
					SortFiles(project, guid);
				}
				currentID++;


				// Example with two items: the first event moves currentID to 1 and the second to
				// 2, which equals updatesCount, so both become 0 and the next UpdateProjects call
				// finishes the batch.
				if (currentID == updatesCount) {
					updatesCount = 0;
					currentID = 0;
				}
				if (this.ProjectAdded != null) {
					this.ProjectAdded (project);
				}
			};



			xml.ProjectUpdated += (project, guid) => {

				if (ids != null && ids.GetLength (0) > 0) {
				SortFiles(project, ids [currentID].ToString ());
				} else {
					SortFiles(project, guid);
				}
				currentID++;
				project.UploadState = project.UploadState;

				if (currentID == updatesCount) {
					updatesCount = 0;
					currentID = 0;
				}

				if (this.ProjectUpdated != null) {
					this.ProjectUpdated (project);
				}
			};
		}

		/// <summary>
		/// Leaves the web service clients and the XmlInterface unset; ExtractDemoProject creates
		/// its own XmlInterface and uses no web service, so it works after this constructor.
		/// </summary>
		public UpdateService ()
		{
		}

		public void SetProjects (Projects projects)
		{
			this.projects = projects;
		}

		private void UpdateFail (String title, String message)
		{
			if (UpdateFailed != null) {
				UpdateFailed (title, message);
			}
		}

		#region AufmaßService
		private void GetPendingAufmassUpdatesFinish (object sender, GetPendingAufmassUpdatesCompletedEventArgs args)
		{
			if (args.Cancelled || args.Error != null) {
				UpdateFail ("", "");
				return;
			}

			// No pending ids ends the update with UpdateFinished(false).
			if (args.Result.GetLength (0) > 0) {
				if (UpdateAvailable != null) {
					UpdateAvailable ();
				}
			} else {
				if (UpdateFinished != null) {
					UpdateFinished (false);
				}
				return;
			}

			try {
				if (args.Result.GetLength (0) > 0) {
					// Only the first id is requested here; each completion requests the next, so
					// measurement updates arrive strictly one at a time.
					appWebService.GetPendingAufmassUpdateAsync (args.Result [0]);
				}
				currentID = 0;
				ids = args.Result;
				updatesCount = ids.GetLength (0);

			} catch (Exception e) {
				UpdateFail ("", "");
			}
		}



		private void GetPendingAufmassUpdateFinish (object sender, GetPendingAufmassUpdateCompletedEventArgs args)
		{
			try {
				if (!args.Cancelled && args.Error == null) {
					// The import inside SaveByteArrayToFile raises a project event that advances
					// currentID, so the check below and the next request already refer to the
					// following id; after the last one the handler has reset updatesCount to 0 and
					// the chain stops.
					SaveByteArrayToFile (args.Result, ids [currentID].ToString ());
					if (updatesCount > currentID) {
						appWebService.GetPendingAufmassUpdateAsync (ids [currentID]);
					}

				} else {
					UpdateFail ("", "");
				}
			} catch (Exception e) {
				UpdateFail ("Fehler beim Update", e.Message);
			}
		}

		public Func<bool> IsConnectedToInternet { get { return this._IsConnectedToInternet; } set { this._IsConnectedToInternet = value; } }

		private void FinishPendingUpdateFinish (object sender, FinishPendingUpdateCompletedEventArgs args)
		{
		}

		/// <summary>
		/// Every fetched id is reported finished (the id is the call's own user state, as calls
		/// running at the same time need), then the project list is saved before UpdateFinished.
		/// </summary>
		private void SetUpdateFinished ()
		{

			// ids is null on the export path, so no update is reported finished there.
			if (ids != null) {
				for (int i = 0; i < ids.GetLength (0); i++) {
					appWebService.FinishPendingUpdateAsync (ids [i], ids [i]);
				}
			}

			projects.Save ();
			if (UpdateFinished != null) {
				UpdateFinished (true);
			}
		}
		#endregion
		public void StartUpdate ()
		{

			// Counters and ids are reset before every run so the handlers start from a clean
			// batch; ids stays null unless the measurement path is taken.
			currentID = 0;
			updatesCount = 0;
			ids = null;

			// Reachability of a fixed API host is checked first; if it is not connected,
			// UpdateFailed is raised and no request is made.
			if (deviceInfo.ConnectionProvider.GetConnectionInfoFor ("api.nordator.com").State == ConnectionState.Connected) {
				// The download folder is emptied and recreated so archives from an earlier run do
				// not mix with this one.
				CleanUp ();

				GetLogiKalExportsRequest request = new GetLogiKalExportsRequest () {
					TicketId = ticketID,
					Version = new Version () {
						Major = 0,
						Minor = 1
					}
				};
				GetLogiKalExportsResponse response = null;
				try {
					// This listing call blocks the caller, and any exception from it is reported
					// as a missing internet connection.
					response = smartMeasureService.GetLogiKalExports (request);
				} catch (Exception e) {
					UpdateFail ("Fehler beim Update", "Keine Internetverbindung vorhanden");
					return;
				}
				// A failed listing and an empty one both fall back to the measurement update
				// service.
				if (response.Success && response.Exports.GetLength (0) > 0) {
					AnalyzeLogiKalExportsResponse (response);
				} else {
					appWebService.GetPendingAufmassUpdatesAsync (ticketID, AppType.MeasureMe);
				}
			} else {
				UpdateFail ("Fehler beim Update", "Keine Internetverbindung vorhanden");
			}
		}

		private void BackupProjects (Projects projects)
		{
			for (int i = 0; i < projects.Count; i++) {
				XmlInterface.SaveProject (projects [i], Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetBackupFolder (), projects [i].GUID + ".xml"));
			}
		}

		private void UpdateProjects (String path, String guid)
		{
			xml.LoadDocument (path + "/export.xml");
			xml.ExtractIntoProjects (projects, guid);
			// Zero here means the project handlers have counted the last item of the batch.
			if (updatesCount == 0) {
				SetUpdateFinished ();
			}
		}

		/// <summary>
		/// Writes the archive as "&lt;ID&gt;.zip" and unpacks it into a sibling folder
		/// "&lt;ID&gt;", then imports "export.xml" from there. Errors are rethrown to the caller,
		/// which reports them through UpdateFailed.
		/// </summary>
		private void SaveByteArrayToFile (byte[] bytes, String ID)
		{
			string zipPath = Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder (), ID + ".zip");
			string extractPath = Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder (), ID);

			fileSystem.WriteAllBytes (zipPath, bytes);

			// FilesDownloaded receives the extraction folder before the archive is unpacked into
			// it.
			if (FilesDownloaded != null) {
				FilesDownloaded (extractPath);
			}
			try {
				zip.UnZipToDirectory(zipPath,extractPath, "tausend");
				UpdateProjects (extractPath, ID);

			} catch (Exception e) {
				throw e;
			}
		}
		private void ExtractZipFile (string archiveFilenameIn, string password, string outFolder)
		{
			zip.UnZipToDirectory (archiveFilenameIn, "", outFolder);
		}

		private void CleanUp ()
		{
			fileSystem.DeleteDirectory (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder ()), false);
			fileSystem.CreateDirectory (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder ()));
		}

		private void SortFiles (Project project, String projectPath)
		{

			// For each position, the main picture keeps its name and the white variant is renamed
			// from _main_white.png to _white.png, and both are moved into the position's
			// PositionPicture folder.
			foreach (Position pos in project.Positions) {
				string picPath = Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder (), projectPath, pos.GUID);

				if (fileSystem.FileExists (picPath + "_main.png")) {
					fileSystem.MoveFile (picPath + "_main.png", Path.Combine (pos.Folder, "PositionPicture", pos.GUID + "_main.png"), true);
				}
				if (fileSystem.FileExists (picPath + "_main_white.png")) {

					fileSystem.MoveFile (picPath + "_main_white.png", Path.Combine (pos.Folder, "PositionPicture", pos.GUID + "_white.png"), true);
				}
			}
		}

		public void ExtractDemoProject (Projects projects, String path)
		{
			SetProjects (projects);

			// The demo always uses folder "0" under the download folder, and the handlers set up
			// here take pictures from it without touching the batch counters.
			String ID = "0";
			string extractPath = Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetDownloadFolder (), ID);
			zip.UnZipToDirectory (path, extractPath, "tausend");
			ExtractInstallationPlacePicturesForDemoProject (extractPath);
			// A fresh XmlInterface replaces the field, so from here on its events run these
			// handlers instead of the constructor's.
			xml = new XmlInterface ();

			xml.ProjectAdded += (project, guid) => {
				SortFiles (project, ID);

				if (this.ProjectAdded != null) {
					this.ProjectAdded (project);
				}
			};

			xml.ProjectUpdated += (project, guid) => {
				SortFiles (project, ID);
				project.UploadState = project.UploadState;
				if (this.ProjectUpdated != null) {
					this.ProjectUpdated (project);
				}
			};
			xml.LoadDocument (extractPath + "/export.xml");
			xml.ExtractIntoProjects (this.projects, ID);
			// Unlike the update path, the list is saved directly and no UpdateFinished event is
			// raised.
			this.projects.Save ();
		}

		private static void ExtractInstallationPlacePicturesForDemoProject (string toPath)
		{
			// The pictures folder is created if missing, then the archive's Pictures files are
			// copied in by file name.
			string picturesPath = Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetPicturesFolder ());
			if (!Directory.Exists (picturesPath)) {
				Directory.CreateDirectory (picturesPath);
			}
			string[] installationPlacePics = Directory.GetFiles (Path.Combine (toPath, "Pictures"));

			for (int i = 0; i < installationPlacePics.Length; i++) {
				// Overwrites a picture of the same name from an earlier demo extraction.
				File.Copy (installationPlacePics [i], Path.Combine (picturesPath, Path.GetFileName (installationPlacePics [i])), true);
			}
		}
	}
}
