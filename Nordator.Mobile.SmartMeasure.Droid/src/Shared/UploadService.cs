/*
 * Uploads a measurement project to the server and records the outcome on the project. Projects
 * below version 10 go up as one zip in a single asynchronous call. Newer projects first send, one
 * call at a time, the pictures the server reports as missing, then send the project XML
 * asynchronously. Both asynchronous calls finish through the handlers wired in the constructor,
 * which route into UploadComplete; that method closes the project's states, removes local upload
 * files and raises ProjectUploaded or ProjectUploadFailed. A static lock orders picture sends
 * against the clearing of recorded picture upload states.
 */
#region

using System;
using System.IO;

using Nordator.Mobile.SmartMeasure.Data;
using static Nordator.Mobile.SmartMeasure.Data.Comments;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common;

#endregion

namespace Nordator.Mobile.SmartMeasure.Shared
{
	/// <summary>
	/// Results arrive only through the two events, so callers subscribe to them before calling
	/// UploadProjectAsync.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
	public class UploadService
	{
		private AppWebservice appWebservice;
		protected SmartMeasureService smartMeasureService;
		private string ticketID;
		/// <summary>
		/// Raised by each UploadProjectAsync that passes the ticket check and lowered by each
		/// UploadComplete.
		/// </summary>
		private int projectCounter = 0;
		private int xmlExportAttempts = 0;
	  /// <summary>
	  /// Static, so picture sends and the clearing of picture upload states are serialized across
	  /// all UploadService instances.
	  /// </summary>
	  private static object _lockObject = new object();

		/// <summary>
		/// Resolved once when the type is first used and shared by every instance.
		/// </summary>
		public static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();

		public UploadService (string serviceUrl, string ticketID)
		{
			appWebservice = new AppWebservice (serviceUrl);
			smartMeasureService = new SmartMeasureService (serviceUrl);
			this.ticketID = ticketID;

			// Zip uploads of older projects get no retry: whatever comes back goes straight to
			// UploadComplete, with the project taken from the user state.
			appWebservice.AddAufmassUploadCompleted += (sender, args) => UploadComplete (args.UserState as Project, args.Error);

			// The XML export goes last; its answer completes the upload.
			smartMeasureService.AddXmlExportCompleted += (sender, e) => {
				var project = e.UserState as Project;
				// A transport error ends the upload without a retry.
				if (e.Error != null)
				{
					UploadComplete (project, e.Error);
					return;
				}
				AddXmlExportResponse response = e.Result;

				// A refused XML export is resent with the same project as user state, three times
				// in all; then, or when the export can no longer be read, the upload fails.
				if (!response.Success && ++xmlExportAttempts < 3)
				{
					try
					{
						XmlExportAsync (project);
					}
					catch (Exception ex)
					{
						UploadComplete (project, ex);
					}
				}
				else
				{
					UploadComplete (project, response.Success ? null : new Exception ("The server did not take the XML export"));
				}
			};
		}


		public event Action<Project> ProjectUploaded;
		public event Action<Project, Exception> ProjectUploadFailed;

		public void UploadComplete (Project project, Exception error)
		{
			// Only a successful call marks the project as having completed an upload.
			project.DoUploadComplete = error == null;

			projectCounter--;
			// On failure the previous upload time is replaced by an empty string rather than kept.
			project.LastUpload = error == null ? DateTime.Now.ToString () : "";
			project.UploadState = error == null ? UploadState.Uploaded : UploadState.Open;

			if (error == null)
			{
				try
				{
					// The zip is deleted before the upload folder, and both before states are
					// closed; an exception here skips the remaining steps and reports the upload
					// failed.
					CleanUp (project);

					// Removes the project's upload folder, which holds the XML that XmlExportAsync
					// read.
					fileSystem.DeleteDirectory (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder (), project.GUID), false);
					SetProjectUploadedStates (project);

				  lock (_lockObject)
				  {
				    // Runs under the same lock as UploadPicture, so it cannot interleave with a
				    // picture entry being created and sent.
				    project.PictureUploadStates.DeleteAllUploaded();
				  }
				} catch (Exception e)
				{
				  // At this point the project is already marked Uploaded and DoUploadComplete is
				  // true, yet listeners receive a failure.
				  if (ProjectUploadFailed != null)
				    ProjectUploadFailed(project, e);
				  return;
				}

				if (ProjectUploaded != null)
					ProjectUploaded (project);

				return;
			}

			if (ProjectUploadFailed != null)
				ProjectUploadFailed (project, error);
		}

		private void SetProjectUploadedStates (Project project)
		{
			project.ProjectState = ProjectState.Closed;

			foreach (var position in project.Positions)
			{
				position.PositionState = PositionState.Closed;

				foreach (var instance in position.Instances)
				{
					instance.InstanceState = Data.Instance.State.Closed;
				}
			}
		}

		private Func<bool> isConnectedToInternet;

		public Func<bool> IsConnectedToInternet
		{
			get
			{
				return isConnectedToInternet;
			}
			set
			{
				isConnectedToInternet = value;
			}
		}


		private void XmlExportAsync (Project project)
		{
			// Reads UploadFolder/GUID/GUID.xml under the installation path; for GUID p1 that is
			// .../p1/p1.xml. The project is passed as user state so the completion handler knows
			// which project answered.
			var xmlContent = fileSystem.ReadAllBytes (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder (), project.GUID, project.GUID + ".xml"));
			var xmlRequest = new AddXmlExportRequest
			{
				Content = xmlContent,
				TicketId = ticketID,
				Version = new global::Version
				{
					Major = 0,
					Minor = 1
				},
				ProjectGuid = project.GUID
			};


			smartMeasureService.AddXmlExportAsync (xmlRequest, project);

		}

		public void UploadProjectAsync (Project project)
		{
			// Checked before any state changes, so a missing ticket leaves the counter and the
			// upload state untouched.
			if (String.IsNullOrEmpty(ticketID))
        throw new NullReferenceException("Ticked ID ist null");

			// Positions and LosInfos are loaded before the walk below iterates the positions.
			project.Positions.Load ();
			project.LosInfos.Load ();
			projectCounter++;
			project.UploadState = UploadState.Uploading;


			// Projects below version 10 send the prepared zip in one call; CleanUp later deletes
			// that same zip.
			if (project.Version < 10)
			{
				var content = fileSystem.ReadAllBytes (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder (), project.GUID + ".zip"));
				appWebservice.AddAufmassUploadAsync (ticketID, project.GUID, content, AppType.MeasureMe, project);
				return;
			}

			// Picture sends are synchronous and throw after repeated refusals. One failing picture
			// therefore stops the loop, skips the XML export and reports the failure through
			// UploadComplete.
			try
			{
				foreach (var position in project.Positions)
				{
					foreach (var instance in position.Instances)
					{
						if (instance.HasPicture)
						{
							AddInstallationPlacePicture (instance, project);
						}

						AddAdditionalPicture (instance, position, project);
					}
				}

				XmlExportAsync (project);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine (e.ToString ());
				project.UploadState = UploadState.Open;
				UploadComplete (project, e);
			}
		}


		/// <summary>
		/// Blocks on each call. If the server refuses twice and then accepts, that makes three
		/// calls, with attempts ending at 2. If the third call is refused too, attempts reaches 3,
		/// the loop stops and the method throws.
		/// </summary>
		public virtual void UploadInBackground (AddPictureRequest reqObj, string xmlFileName, string picFileName, Project project)
		{
			AddPictureResponse response;
			int attempts = 0;

			// Sent three times at most; a picture the server keeps refusing fails the upload.
			do
			{
				response = smartMeasureService.AddPicture (reqObj);

			}while(!response.Success && ++attempts < 3);

			if (!response.Success)
				throw new Exception ("The server did not take the picture " + picFileName);
		}

		private void UploadPicture (Project project, string guid, string versionGuid, string name, PictureType type, byte[] pic, string path)
		{
		  // The lock spans both the entry creation and the send. Pictures therefore go out one at
		  // a time, and DeleteAllUploaded in UploadComplete waits for any send in progress.
		  lock (_lockObject)
		  {
		    var reqObj = new AddPictureRequest
		    {
		      Content = pic,
		      Guid = guid,
		      Name = name,
		      Type = type,
		      VersionGuid = versionGuid,
		      TicketId = ticketID,
		      Version = new global::Version
		      {
		        Major = 0,
		        Minor = 1
		      },
		      ProjectGuid = project.GUID
		    };


		    // path is relative to the installation folder, so the recorded XML name is relative
		    // too; GUID g1 gives .../Pictures/g1.xml.
		    var xmlFileName = Path.Combine (path, reqObj.Guid) + ".xml";

		    try
		    {
		      // The entry is recorded before sending, so a picture whose send fails still has an
		      // entry.
		      project.PictureUploadStates.CreateNewEntry(name, xmlFileName, project.ID);
		    } catch (Exception e)
		    {
		      Console.WriteLine (e);
		      throw;
		    }

		    UploadInBackground (reqObj, xmlFileName, name, project);
		  }
		}


		private bool DoesPictureExists (Project project, string guid, string versionGuid)
		{
			var response = smartMeasureService.DoesPictureExists (new DoesPictureExistsRequest
			{
				Guid = guid,
				VersionGuid = versionGuid,
				TicketId = ticketID,
				Version = new global::Version
				{
					Major = 0,
					Minor = 1
				},
				ProjectGuid = project.GUID
			});

			// A failed lookup counts as not existing, so the picture gets sent.
			if (response.Success && response.Exists)
				return true;

			return false;
		}

		protected void AddAdditionalPicture (Instance instance, Position position, Project project)
		{
			foreach (Comment comment in instance.Comments)
			{
				// An unedited picture comment whose sketch XML names this instance's image is
				// skipped. A null sketch falls through to the normal upload.
				if (comment.CommentType == Data.Comments.CommentType.Picture && !comment.Edited)
				{
					using (var sketch = API.SketchXML.LoadFromXML (Path.Combine (comment.Folder, comment.XmlFileName)))
					{
						if (sketch != null && sketch.ImageGUID == instance.GUID)
						{
							continue;
						}
					}
				}

				if (DoesPictureExists (project, comment.GUID, comment.VersionGUID))
				{
					continue;
				}

				// Non-picture comments are sent as .rtf. A picture comment with GUID c7 becomes
				// c7.jpg under .../instanceGUID/AdditionalPictures.
				string extension = comment.CommentType == Data.Comments.CommentType.Picture ? ".jpg" : ".rtf";
				string path = Path.Combine (PathProvider.GetUploadFolder (), project.GUID, position.GUID, instance.GUID, "AdditionalPictures");
				string name = Path.GetFileName (comment.GUID).ToString () + extension;
				string fullFilePath = Path.Combine (fileSystem.Pathes.InstallationPath, path, name);

				// Comments without a local file are skipped rather than failing the upload.
				if (!fileSystem.FileExists (fullFilePath))
				{
					continue;
				}

				var pic = fileSystem.ReadAllBytes (fullFilePath);

				UploadPicture (project, comment.GUID, comment.VersionGUID, name, PictureType.AdditionalPicture, pic, path);
			}
		}

		protected void AddInstallationPlacePicture (Instance instance, Project project)
		{
			// Unlike additional pictures, no FileExists check comes before the read, so the
			// outcome for a missing file depends on IFileSystem.ReadAllBytes.
			if (DoesPictureExists (project, instance.LocationPictureGUID, instance.VersionGUID))
				return;

			var path = Path.Combine (PathProvider.GetUploadFolder (), project.GUID, "Pictures");
			var name = instance.LocationPictureGUID.ToString () + ".jpg";
			var fullFilePath = Path.Combine (fileSystem.Pathes.InstallationPath, path, name);

			var pic = fileSystem.ReadAllBytes (fullFilePath);

			UploadPicture (project, instance.LocationPictureGUID, instance.VersionGUID, name, PictureType.InstallationPlace, pic, path);
		}


		private void CleanUp (Project project)
		{
			// Deletes only the zip sent for projects below version 10; UploadComplete removes the
			// per-project folder separately.
			fileSystem.DeleteFile (Path.Combine (fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder (), project.GUID + ".zip"));
		}
	}
}
