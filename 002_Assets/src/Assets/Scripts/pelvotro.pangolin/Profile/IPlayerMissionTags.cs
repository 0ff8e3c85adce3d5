/*
 * Profile component that switches mission tags on and off and reports whether a tag is active.
 */
using pelvotro.pangolin.config;

namespace Model.Profile
{
	public interface IPlayerMissionTags : IProfileComponent
	{
		void SetTag(MissionTagType tag, bool value);
		void AddTag(MissionTagType tag);
		void RemoveTag(MissionTagType tag);
		bool IsTagActive(MissionTagType tag);
	}
}
