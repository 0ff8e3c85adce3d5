using System.Collections.Generic;

/// <summary>
/// Keeps events that have not been sent until the next run.
/// </summary>
public interface IEventPersistance
{
    void Save(params IEnumerable<string>[] eventProviders);
    ICollection<string> Load();
}
