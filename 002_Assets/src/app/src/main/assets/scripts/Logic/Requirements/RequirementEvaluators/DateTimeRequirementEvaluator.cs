/*
 * Passes only while server time in milliseconds lies strictly between the requirement's start and
 * end; a time exactly on either bound fails.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	internal struct DateTimeRequirementEvaluator : IRequirementEvaluator
	{
		private readonly DateTimeRequirement _requirement;

		public DateTimeRequirementEvaluator(DateTimeRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			long curTime = ServerTime.Instance.GetCurrentTimeLongMs();
			bool validStart = curTime > _requirement.StartDateMsecs;
			bool validEnd = curTime < _requirement.EndDateMsecs;
			return validStart && validEnd;
		}
	}
}
