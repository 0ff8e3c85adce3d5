/*
 * Holds a player's purchase records, which are loaded from and written back to a UserProfileTO,
 * and finds them by shop item id and record type. RecordPurchase either raises the count on an
 * existing record or appends a new one, then marks the owning profile dirty.
 */
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace Model.Profile
{
    public class PlayerPurchaseRecords : IPlayerPurchaseRecords
    {
        private IPlayerProfile profile;

        private List<PurchaseRecord> purchaseRecords = new List<PurchaseRecord>();

        public PlayerPurchaseRecords(IPlayerProfile profile)
        {
            this.profile = profile;
        }

        public void Dispose()
        {
        }

        public void PopulateFromTO(UserProfileTO profileTo)
        {
            // Clearing first means a repeated load replaces the list instead of appending to it.
            purchaseRecords.Clear();
            purchaseRecords.AddRange(profileTo.PurchaseRecords);
        }

        public void PopulateToTO(UserProfileTO profileTo)
        {
            profileTo.PurchaseRecords = purchaseRecords.ToArray();
        }

        public PurchaseRecord[] GetAllPurchaseRecords()
        {
            return purchaseRecords.ToArray();
        }

        public PurchaseRecord GetPurchaseRecord(string id, PurchaseRecordType type)
        {
            // The search is linear and returns the first record matching both id and type, so one
            // id can have a separate record for each type.
            for (int i = 0; i < purchaseRecords.Count; i++)
            {
                PurchaseRecord pr = purchaseRecords[i];
                if (pr.ShopItemId == id && pr.RecordItemType == type)
                    return purchaseRecords[i];
            }

            return null;
        }

        public void RecordPurchase(string id, PurchaseRecordType type)
        {
            PurchaseRecord pr = GetPurchaseRecord(id, type);
            if (pr != null)
            {
                // The lookup returns the list's own instance, so this increment changes the stored
                // record in place.
                pr.PurchaseCount++;
            }
            else
            {
                purchaseRecords.Add(new PurchaseRecord
                {
                    ShopItemId = id,
                    RecordItemType = type,
                    LastPurchaseTs = DateUtils.DateTimeToUnixMs(System.DateTime.Now),
                    PurchaseCount = 1
                });
            }

            // Both branches reach this call, so every recorded purchase flags the profile as
            // changed.
            profile.MarkDirty();
        }
    }

}
