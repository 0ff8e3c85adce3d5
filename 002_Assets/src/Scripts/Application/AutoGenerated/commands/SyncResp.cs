/*
 * Response bundling a user profile, a league room, a reward list, alliance objects and several
 * flags under keys 1 to 10. Reading switches on each key, replaces the matching field and skips
 * unknown keys. Writing emits keys in ascending order and drops null objects and false flags.
 * After a round trip, such a dropped field keeps its initializer.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;
using pangolin_config = pelvotro.pangolin.config;
using torvinex_alliances_model = pelvotro.alliances.model;

public class SyncResp : valvivex.ProtoItem
{
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;
	[DefaultValue(null)]
	public pangolin_model.LeagueRoomTO leagueRoom = null;
	public pangolin_config.Reward[] rewards = new pangolin_config.Reward[]{};
	[DefaultValue(false)]
	public bool restorePending = false;
	[DefaultValue(false)]
	public bool isDebug = false;
	[DefaultValue(null)]
	public torvinex_alliances_model.AllianceTO alliance = null;
	[DefaultValue(null)]
	public torvinex_alliances_model.AllianceTO requestedAlliance = null;
	[DefaultValue(null)]
	public torvinex_alliances_model.AllianceMemberTO allianceMember = null;
	[DefaultValue(false)]
	public bool isLegend = false;
	[DefaultValue(false)]
	public bool isIAPBlocked = false;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;
			case 2: leagueRoom = (pangolin_model.LeagueRoomTO)_input.ReadObject(typeof(pangolin_model.LeagueRoomTO)); break;
			// Rewards are built through Reward.ReadAndCreate rather than by type alone, unlike the
			// other object fields here.
			case 3: rewards = (pangolin_config.Reward[])_input.ReadObjects(typeof(pangolin_config.Reward), pangolin_config.Reward.ReadAndCreate); break;
			case 4: restorePending = _input.ReadBool(); break;
			case 5: isDebug = _input.ReadBool(); break;
			// alliance and requestedAlliance share the AllianceTO type and differ only by key, 6
			// versus 7. Swapping the keys would swap which field gets filled.
			case 6: alliance = (torvinex_alliances_model.AllianceTO)_input.ReadObject(typeof(torvinex_alliances_model.AllianceTO)); break;
			case 7: requestedAlliance = (torvinex_alliances_model.AllianceTO)_input.ReadObject(typeof(torvinex_alliances_model.AllianceTO)); break;
			case 8: allianceMember = (torvinex_alliances_model.AllianceMemberTO)_input.ReadObject(typeof(torvinex_alliances_model.AllianceMemberTO)); break;
			case 9: isLegend = _input.ReadBool(); break;
			case 10: isIAPBlocked = _input.ReadBool(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (userProfile != null) 		_output.Write(1, (valvivex.ProtoItem)userProfile, true);
		if (leagueRoom != null) 		_output.Write(2, (valvivex.ProtoItem)leagueRoom, true);
		// A null rewards array is omitted. Note that the field's default is an empty array, not
		// null.
		if (rewards != null) 		_output.Write(3, (valvivex.ProtoItem[])rewards);
		// Flags are written only when true. For example, restorePending false sends nothing for
		// key 4, and the reader leaves it false.
		if (restorePending) 		_output.Write(4, restorePending);
		if (isDebug) 		_output.Write(5, isDebug);
		if (alliance != null) 		_output.Write(6, (valvivex.ProtoItem)alliance, true);
		if (requestedAlliance != null) 		_output.Write(7, (valvivex.ProtoItem)requestedAlliance, true);
		if (allianceMember != null) 		_output.Write(8, (valvivex.ProtoItem)allianceMember, true);
		if (isLegend) 		_output.Write(9, isLegend);
		if (isIAPBlocked) 		_output.Write(10, isIAPBlocked);
	}
}
}
