// Stand-in for the Nordator web service: SmartMeasureService (WCF style) — XML exports, pictures and LogiKal exports.
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace SmartMeasureServer
{
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public interface ISmartMeasureService
	{
		[OperationContract]
		AddXmlExportResponse AddXmlExport(AddXmlExportRequest request);

		[OperationContract]
		AddPictureResponse AddPicture(AddPictureRequest request);

		[OperationContract]
		DoesPictureExistsResponse DoesPictureExists(DoesPictureExistsRequest request);

		[OperationContract]
		GetLogiKalExportsResponse GetLogiKalExports(GetLogiKalExportsRequest request);

		[OperationContract]
		GetLogiKalExportResponse GetLogiKalExport(GetLogiKalExportRequest request);

		[OperationContract]
		DeleteLogiKalExportResponse DeleteLogiKalExport(DeleteLogikalExportRequest request);
	}

	public class SmartMeasureService : ISmartMeasureService
	{
		private readonly Store store;

		public SmartMeasureService(Store store)
		{
			this.store = store;
		}

		public AddXmlExportResponse AddXmlExport(AddXmlExportRequest request)
		{
			store.Write(request.Content, request.TicketId, request.ProjectGuid, request.ProjectGuid + ".xml");
			return new AddXmlExportResponse { Success = true };
		}

		public AddPictureResponse AddPicture(AddPictureRequest request)
		{
			store.Write(request.Content, request.TicketId, request.ProjectGuid, request.Type.ToString(), request.Guid + "_" + request.VersionGuid, request.Name);
			return new AddPictureResponse { Success = true };
		}

		// A picture exists when one of any type was stored under the same guid and version guid.
		public DoesPictureExistsResponse DoesPictureExists(DoesPictureExistsRequest request)
		{
			string project = store.PathOf(request.TicketId, request.ProjectGuid);
			string key = store.PathOf(request.Guid + "_" + request.VersionGuid);
			bool exists = Directory.Exists(project) && Directory.GetDirectories(project).Any(d => Directory.Exists(Path.Combine(d, Path.GetFileName(key))));
			return new DoesPictureExistsResponse { Success = true, Exists = exists };
		}

		public GetLogiKalExportsResponse GetLogiKalExports(GetLogiKalExportsRequest request)
		{
			return new GetLogiKalExportsResponse { Success = true, Exports = store.Zips(request.TicketId, "exports") };
		}

		public GetLogiKalExportResponse GetLogiKalExport(GetLogiKalExportRequest request)
		{
			byte[] content = store.Read(request.TicketId, "exports", request.ExportId + ".zip");
			return new GetLogiKalExportResponse { Success = content != null, Content = content };
		}

		public DeleteLogiKalExportResponse DeleteLogiKalExport(DeleteLogikalExportRequest request)
		{
			return new DeleteLogiKalExportResponse { Success = store.Delete(request.TicketId, "exports", request.ExportId + ".zip") };
		}
	}
}
