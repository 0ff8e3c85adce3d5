/// <summary>A CompleteRestoreAuditCommand kept on the device; the command has no data of its own.</summary>
public class PersistedCompleteRestoreAudit : BaseCommsPersistence
{
}
