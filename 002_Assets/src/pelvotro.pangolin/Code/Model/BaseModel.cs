using System.Collections.Generic;

/// <summary>
/// A pooled race entity: its config (Definition), the controller that drives it, and the parts (health, buffs,
/// weapons, ...) that tick with it.
/// </summary>
public abstract class BaseModel<TDefinition, TController> : IPoolableModel
	where TDefinition : class
	where TController : class
{
	private readonly List<ITickable> Components = new List<ITickable>();

	public uint InstanceId { get; set; }
	public TDefinition Definition;
	public TController Controller;

	protected BaseModel() {}

	protected void AddComponent(ITickable component)
	{
		Components.Add(component);
	}

	public void TickComponents(float deltaTime)
	{
		for (int i = 0; i < Components.Count; i++)
		{
			Components[i].Tick(deltaTime);
		}
	}

	public virtual void PoolReset()
	{
		Definition = null;
		Controller = null;
		Components.Clear();
	}
}
