using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;

/// <summary>
/// Amounts of resources by type (e.g. what a race collected), firing ResourceAddedEvent on its own bus as they grow.
/// </summary>
public class ResourcesCollection
{
	private readonly Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>();

	public readonly EventBus EventBus = new EventBus("Resources");

	public IEnumerable<KeyValuePair<ResourceType, int>> ResourcesByType
	{
		get { return resources; }
	}

	public int Get(ResourceType type)
	{
		int amount;
		resources.TryGetValue(type, out amount);
		return amount;
	}

	public void Add(ResourceType type, int amount, RewardTerminal terminal = RewardTerminal.Unknown)
	{
		resources[type] = Get(type) + amount;
		EventBus.Fire(new ResourceAddedEvent { type = type, delta = amount, terminal = terminal });
	}
}
