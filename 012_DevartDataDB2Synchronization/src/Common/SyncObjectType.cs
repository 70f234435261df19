/*
 * Kinds of database objects that sync provisioning creates: the store objects shared by all
 * scopes and the objects made for each synced table.
 */
namespace Devart.Data.Synchronization
{
    internal enum SyncObjectType
    {
        // Store objects.
        ScopeInfo,
        ScopeConfig,
        Sequence,

        // Objects of one table.
        TrackingTable,
        Trigger,
        SelectChangesProcedure,
        SelectRowProcedure,
        InsertProcedure,
        UpdateProcedure,
        DeleteProcedure,
        InsertMetadataProcedure,
        UpdateMetadataProcedure,
        DeleteMetadataProcedure,
        SelectMetadataProcedure
    }
}
