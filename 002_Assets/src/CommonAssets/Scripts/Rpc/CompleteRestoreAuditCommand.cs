/*
 * Sends an empty CompleteRestoreAudit request and ignores the reply. It has no fields of its own,
 * so persistence keeps only the shared header values.
 */
using pelvotro.pangolin.commands;
using valvivex;

public class CompleteRestoreAuditCommand : AbstractPersistedGameServiceRpc<CompleteRestoreAudit, ProtoItem, PersistedCompleteRestoreAudit>
{
    public override RpcType RpcEnumType
    {
        get { return RpcType.CompleteRestoreAudit; }
    }
        
    public CompleteRestoreAuditCommand() {
        // The header values are captured at construction; Load replaces them when a saved copy is
        // restored.
        SetCurrentConfig ();
    }

    protected override void PopulateRequest (CompleteRestoreAudit request) {
    }

    protected override void HandleResponse (ProtoItem response) {
    }

   
    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        return NetworkRequestSupercedability.CannotGoFurtherBack;
    }

    protected override void Load(PersistedCompleteRestoreAudit item)
    {
    }

    public override PersistedCompleteRestoreAudit SaveImpl()
    {
        return new PersistedCompleteRestoreAudit()
        {
        };
    }

    public override bool DoesSendProfile()
    {
        return false;
    }
}
