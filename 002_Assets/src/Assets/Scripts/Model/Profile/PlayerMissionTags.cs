/*
 * Keeps an in-memory set of mission tags, each on or off, that mission progress checks before
 * counting a stat. Nothing is read from or written to the profile transfer object, so tags last
 * only as long as this instance or until ClearTags.
 */
using System.Collections.Generic;
using pelvotro.pangolin.model;
using pelvotro.pangolin.config;

namespace Model.Profile
{
    public class PlayerMissionTags : IProfileComponent, IPlayerMissionTags
    {
        /// <summary>
        /// A tag set to false stays in the map, so a removed tag and a never-set tag both read as
        /// inactive.
        /// </summary>
        private Dictionary<MissionTagType, bool> ActiveTags = new Dictionary<MissionTagType, bool>(PlayerStats.MissionTagTypeComparer.Instance);

        public void Dispose()
        {
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
        }

        public void SetTag(MissionTagType tag, bool value)
        {
            // NONE is never stored, so IsTagActive always reports it as false.
            if (tag == MissionTagType.NONE)
                return;
            
            ActiveTags[tag] = value;
        }

        public void AddTag(MissionTagType tag)
        {
            if (tag == MissionTagType.NONE)
                return;
            
            ActiveTags[tag] = true;
        }

        public void RemoveTag(MissionTagType tag)
        {
            if(tag == MissionTagType.NONE)
                return;
            
            ActiveTags[tag] = false;
        }

        public bool IsTagActive(MissionTagType tag)
        {
            bool active;
            if(!ActiveTags.TryGetValue(tag, out active))
                return false;
            
            return active;
        }
        public void ClearTags()
        {
            ActiveTags.Clear();
        }
    }
}
