// Stand-in for the Nordator web service: AppWebservice (ASMX, document/literal) — Aufmass uploads and pending updates.
using System.Linq;
using System.ServiceModel;

namespace SmartMeasureServer
{
	[ServiceContract(Namespace = Ns)]
	public interface IAppWebservice
	{
		public const string Ns = "http://tempuri.org/";

		[OperationContract(Action = Ns + "AddAufmassUpload")]
		void AddAufmassUpload(string ticketId, string projectGuid, byte[] zipContent, AppType appType);

		[OperationContract(Action = Ns + "GetPendingAufmassUpdates")]
		int[] GetPendingAufmassUpdates(string ticketId, AppType appType);

		[OperationContract(Action = Ns + "GetPendingAufmassUpdate")]
		byte[] GetPendingAufmassUpdate(int id);

		[OperationContract(Action = Ns + "FinishPendingUpdate")]
		bool FinishPendingUpdate(int id);
	}

	public class AppWebservice : IAppWebservice
	{
		private readonly Store store;

		public AppWebservice(Store store)
		{
			this.store = store;
		}

		public void AddAufmassUpload(string ticketId, string projectGuid, byte[] zipContent, AppType appType)
		{
			store.Write(zipContent, ticketId, projectGuid, projectGuid + ".zip");
		}

		// Pending updates belong to no ticket: every data/pending/<id>.zip is offered.
		public int[] GetPendingAufmassUpdates(string ticketId, AppType appType)
		{
			return store.Zips("pending").Select(n => int.TryParse(n, out int id) ? id : -1).Where(id => id >= 0).OrderBy(id => id).ToArray();
		}

		public byte[] GetPendingAufmassUpdate(int id)
		{
			return store.Read("pending", id + ".zip") ?? throw new FaultException("No pending update " + id);
		}

		public bool FinishPendingUpdate(int id)
		{
			return store.Delete("pending", id + ".zip");
		}
	}
}
