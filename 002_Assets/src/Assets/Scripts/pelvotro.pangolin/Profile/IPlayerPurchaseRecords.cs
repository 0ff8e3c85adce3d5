/*
 * Profile component that records purchases and looks them up by id together with a
 * PurchaseRecordType.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace Model.Profile
{
	public interface IPlayerPurchaseRecords : IProfileComponent
	{
		void RecordPurchase(string id, PurchaseRecordType type);
		PurchaseRecord[] GetAllPurchaseRecords();
		PurchaseRecord GetPurchaseRecord(string id, PurchaseRecordType type);
	}
}
