/*
 * DB2 SQL templates of the sync objects, looked up by GetTemplate. "{Name}" is the full name of the
 * object made; the other placeholders are filled from the parameters of CreateObject and from the
 * values of the table being provisioned (see SyncTableProvisioning.GetTableValues). Procedure
 * arguments are named P_<NAME>, so derived parameters become the framework's names.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Synchronization
{
    internal abstract partial class SyncConnection
    {
        /// <summary>
        /// CreateObject looks up templates by SyncObjectType.ToString(), so the enum member names,
        /// such as ScopeInfo, TrackingTable and InsertProcedure, must equal these keys; drops and
        /// trigger bodies are looked up by the literal names used in SyncConnection. The column
        /// names of ScopeInfo must match the queries built in DbSyncProviderBase. The update and
        /// delete procedures skip a row changed after P_SYNC_MIN_TIMESTAMP unless
        /// P_SYNC_FORCE_WRITE is 1. For example, with local_update_peer_timestamp 120, minimum 100
        /// and force 0, nothing changes and P_SYNC_ROW_COUNT stays 0.
        /// </summary>
        private static readonly Dictionary<string, string> templates = new Dictionary<string, string>
        {
            // Store objects.
            { "Sequence", @"CREATE SEQUENCE {Name} AS BIGINT START WITH 1 INCREMENT BY 1 NO CYCLE" },
            { "ScopeInfo", @"CREATE TABLE {Name} (
  scope_local_id INTEGER NOT NULL GENERATED ALWAYS AS IDENTITY,
  scope_id BLOB NOT NULL,
  sync_scope_name VARCHAR(100) NOT NULL,
  scope_sync_knowledge BLOB,
  scope_tombstone_cleanup_knowledge BLOB,
  scope_timestamp BIGINT,
  scope_restore_count INTEGER NOT NULL DEFAULT 0,
  PRIMARY KEY (sync_scope_name)
)" },
            { "ScopeConfig", @"CREATE TABLE {Name} (
  sync_scope_name VARCHAR(100) NOT NULL,
  config_data CLOB NOT NULL,
  scope_status CHAR(1),
  PRIMARY KEY (sync_scope_name)
)" },
            { "InsertScopeInfo", @"INSERT INTO {Name} (scope_id, sync_scope_name, scope_restore_count) VALUES (?, ?, 0)" },
            { "InsertScopeConfig", @"INSERT INTO {Name} (sync_scope_name, config_data, scope_status) VALUES (?, ?, 'C')" },
            { "DeleteScopeRow", @"DELETE FROM {Name} WHERE sync_scope_name = ?" },

            // Drops.
            { "DropTable", @"DROP TABLE {Name}" },
            { "DropSequence", @"DROP SEQUENCE {Name} RESTRICT" },
            { "DropTrigger", @"DROP TRIGGER {Name}" },
            { "DropProcedure", @"DROP PROCEDURE {Name}" },

            // Tracking table: one row for each row of the base table, kept after a delete as a
            // tombstone.
            { "TrackingTable", @"CREATE TABLE {Name} (
  {TrackingPkDefinitions}{TrackingFilterDefinitions},
  update_scope_local_id INTEGER,
  scope_update_peer_key INTEGER,
  scope_update_peer_timestamp BIGINT,
  local_update_peer_key INTEGER NOT NULL DEFAULT 0,
  local_update_peer_timestamp BIGINT NOT NULL,
  create_scope_local_id INTEGER,
  scope_create_peer_key INTEGER,
  scope_create_peer_timestamp BIGINT,
  local_create_peer_key INTEGER NOT NULL DEFAULT 0,
  local_create_peer_timestamp BIGINT NOT NULL,
  sync_row_is_tombstone INTEGER NOT NULL DEFAULT 0,
  last_change_datetime TIMESTAMP,
  PRIMARY KEY ({PkList})
)" },
            { "PopulateTrackingTable", @"INSERT INTO {TrackingTable} ({PkList}{FilterList}, create_scope_local_id, local_create_peer_key, local_create_peer_timestamp, update_scope_local_id, local_update_peer_key, local_update_peer_timestamp, sync_row_is_tombstone, last_change_datetime)
SELECT {PkListM}{FilterListM}, NULL, 0, {LocalCreatePeerTimestamp}, NULL, 0, {LocalCreatePeerTimestamp}, 0, CURRENT TIMESTAMP
FROM {BaseTable} m
WHERE NOT EXISTS (SELECT 1 FROM {TrackingTable} t WHERE {PkJoinTM})" },
            { "AddTrackingColumn", @"ALTER TABLE {Name} ADD COLUMN {Column}" },

            // Triggers: one template, the event and body are parameters.
            { "Trigger", @"CREATE TRIGGER {Name}
AFTER {Event} ON {BaseTable}
REFERENCING {Referencing}
FOR EACH ROW MODE DB2SQL
BEGIN ATOMIC
{Body}
END" },
            { "InsertTriggerBody", @"  UPDATE {TrackingTable} t
    SET sync_row_is_tombstone = 0, local_update_peer_key = 0, local_update_peer_timestamp = {LocalCreatePeerTimestamp},
        update_scope_local_id = NULL, last_change_datetime = CURRENT TIMESTAMP{FilterSetN}
    WHERE {PkJoinTN};
  INSERT INTO {TrackingTable} ({PkList}{FilterList}, create_scope_local_id, local_create_peer_key, local_create_peer_timestamp, update_scope_local_id, local_update_peer_key, local_update_peer_timestamp, sync_row_is_tombstone, last_change_datetime)
    SELECT {PkListN}{FilterListN}, NULL, 0, {LocalCreatePeerTimestamp}, NULL, 0, {LocalCreatePeerTimestamp}, 0, CURRENT TIMESTAMP
    FROM SYSIBM.SYSDUMMY1
    WHERE NOT EXISTS (SELECT 1 FROM {TrackingTable} t WHERE {PkJoinTN});" },
            { "UpdateTriggerBody", @"  UPDATE {TrackingTable} t
    SET local_update_peer_key = 0, local_update_peer_timestamp = {LocalCreatePeerTimestamp},
        update_scope_local_id = NULL, last_change_datetime = CURRENT TIMESTAMP{FilterSetN}
    WHERE {PkJoinTN};" },
            { "DeleteTriggerBody", @"  UPDATE {TrackingTable} t
    SET sync_row_is_tombstone = 1, local_update_peer_key = 0, local_update_peer_timestamp = {LocalCreatePeerTimestamp},
        update_scope_local_id = NULL, last_change_datetime = CURRENT TIMESTAMP
    WHERE {PkJoinTO};" },

            // Procedures of the sync adapter.
            { "SelectChangesProcedure", @"CREATE PROCEDURE {Name} (IN P_SYNC_MIN_TIMESTAMP BIGINT, IN P_SYNC_SCOPE_LOCAL_ID INTEGER, IN P_SYNC_SCOPE_RESTORE_COUNT INTEGER, IN P_SYNC_INITIALIZE INTEGER{FilterParameters})
DYNAMIC RESULT SETS 1
LANGUAGE SQL
BEGIN
  DECLARE c CURSOR WITH RETURN FOR
    SELECT {SelectColumns}, {SelectMetadata}
    FROM {BaseTable} m RIGHT JOIN {TrackingTable} t ON {PkJoinTM}
    WHERE t.local_update_peer_timestamp > P_SYNC_MIN_TIMESTAMP
      AND (P_SYNC_INITIALIZE = 0 OR t.sync_row_is_tombstone = 0){FilterClause};
  OPEN c;
END" },
            { "SelectRowProcedure", @"CREATE PROCEDURE {Name} ({PkParameters}, IN P_SYNC_SCOPE_LOCAL_ID INTEGER, IN P_SYNC_SCOPE_RESTORE_COUNT INTEGER)
DYNAMIC RESULT SETS 1
LANGUAGE SQL
BEGIN
  DECLARE c CURSOR WITH RETURN FOR
    SELECT {SelectColumns}, {SelectMetadata}
    FROM {BaseTable} m RIGHT JOIN {TrackingTable} t ON {PkJoinTM}
    WHERE {PkParameterWhereT};
  OPEN c;
END" },
            { "InsertProcedure", @"CREATE PROCEDURE {Name} ({ColumnParameters}, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  SET P_SYNC_ROW_COUNT = 0;
  IF NOT EXISTS (SELECT 1 FROM {TrackingTable} t WHERE {PkParameterWhereT} AND t.sync_row_is_tombstone = 0) THEN
    INSERT INTO {BaseTable} ({ColumnList}) VALUES ({ColumnParameterList});
    GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
    -- A row that comes back over a tombstone gets a new local create timestamp.
    UPDATE {TrackingTable} t SET local_create_peer_timestamp = NEXT VALUE FOR {SequenceName}, create_scope_local_id = NULL
      WHERE {PkParameterWhereT} AND t.local_create_peer_timestamp < t.local_update_peer_timestamp;
  END IF;
END" },
            { "UpdateProcedure", @"CREATE PROCEDURE {Name} ({ColumnParameters}, IN P_SYNC_MIN_TIMESTAMP BIGINT, IN P_SYNC_FORCE_WRITE INTEGER, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  SET P_SYNC_ROW_COUNT = 0;
  UPDATE {BaseTable} m SET {UpdateSet}
    WHERE {PkParameterWhereM}
      AND (P_SYNC_FORCE_WRITE = 1 OR EXISTS (SELECT 1 FROM {TrackingTable} t WHERE {PkJoinTM} AND t.local_update_peer_timestamp <= P_SYNC_MIN_TIMESTAMP));
  GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
END" },
            { "DeleteProcedure", @"CREATE PROCEDURE {Name} ({PkParameters}, IN P_SYNC_SCOPE_NAME VARCHAR(100), IN P_SYNC_MIN_TIMESTAMP BIGINT, IN P_SYNC_FORCE_WRITE INTEGER, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  SET P_SYNC_ROW_COUNT = 0;
  DELETE FROM {BaseTable} m
    WHERE {PkParameterWhereM}
      AND (P_SYNC_FORCE_WRITE = 1 OR EXISTS (SELECT 1 FROM {TrackingTable} t WHERE {PkJoinTM} AND t.local_update_peer_timestamp <= P_SYNC_MIN_TIMESTAMP));
  GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
  -- The tombstone made by the delete trigger is marked as a change of the scope that sent it.
  IF P_SYNC_ROW_COUNT > 0 THEN
    UPDATE {TrackingTable} t SET update_scope_local_id = (SELECT s.scope_local_id FROM {TableName} s WHERE s.sync_scope_name = P_SYNC_SCOPE_NAME)
      WHERE {PkParameterWhereT};
  END IF;
END" },
            { "InsertMetadataProcedure", @"CREATE PROCEDURE {Name} ({PkParameters}, IN P_SYNC_SCOPE_LOCAL_ID INTEGER, IN P_SYNC_ROW_IS_TOMBSTONE INTEGER, IN P_SYNC_CREATE_PEER_KEY INTEGER, IN P_SYNC_CREATE_PEER_TIMESTAMP BIGINT, IN P_SYNC_UPDATE_PEER_KEY INTEGER, IN P_SYNC_UPDATE_PEER_TIMESTAMP BIGINT, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  UPDATE {TrackingTable} t
    SET create_scope_local_id = P_SYNC_SCOPE_LOCAL_ID, scope_create_peer_key = P_SYNC_CREATE_PEER_KEY, scope_create_peer_timestamp = P_SYNC_CREATE_PEER_TIMESTAMP,
        update_scope_local_id = P_SYNC_SCOPE_LOCAL_ID, scope_update_peer_key = P_SYNC_UPDATE_PEER_KEY, scope_update_peer_timestamp = P_SYNC_UPDATE_PEER_TIMESTAMP,
        sync_row_is_tombstone = P_SYNC_ROW_IS_TOMBSTONE
    WHERE {PkParameterWhereT};
  GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
  IF P_SYNC_ROW_COUNT = 0 THEN
    INSERT INTO {TrackingTable} ({PkList}, create_scope_local_id, scope_create_peer_key, scope_create_peer_timestamp, local_create_peer_key, local_create_peer_timestamp,
        update_scope_local_id, scope_update_peer_key, scope_update_peer_timestamp, local_update_peer_key, local_update_peer_timestamp, sync_row_is_tombstone, last_change_datetime)
      VALUES ({PkParameterList}, P_SYNC_SCOPE_LOCAL_ID, P_SYNC_CREATE_PEER_KEY, P_SYNC_CREATE_PEER_TIMESTAMP, 0, {LocalCreatePeerTimestamp},
        P_SYNC_SCOPE_LOCAL_ID, P_SYNC_UPDATE_PEER_KEY, P_SYNC_UPDATE_PEER_TIMESTAMP, 0, {LocalCreatePeerTimestamp}, P_SYNC_ROW_IS_TOMBSTONE, CURRENT TIMESTAMP);
    GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
  END IF;
END" },
            { "UpdateMetadataProcedure", @"CREATE PROCEDURE {Name} ({PkParameters}, IN P_SYNC_SCOPE_LOCAL_ID INTEGER, IN P_SYNC_ROW_IS_TOMBSTONE INTEGER, IN P_SYNC_CREATE_PEER_KEY INTEGER, IN P_SYNC_CREATE_PEER_TIMESTAMP BIGINT, IN P_SYNC_UPDATE_PEER_KEY INTEGER, IN P_SYNC_UPDATE_PEER_TIMESTAMP BIGINT, IN P_SYNC_ROW_TIMESTAMP BIGINT, IN P_SYNC_CHECK_CONCURRENCY INTEGER, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  UPDATE {TrackingTable} t
    SET create_scope_local_id = P_SYNC_SCOPE_LOCAL_ID, scope_create_peer_key = P_SYNC_CREATE_PEER_KEY, scope_create_peer_timestamp = P_SYNC_CREATE_PEER_TIMESTAMP,
        update_scope_local_id = P_SYNC_SCOPE_LOCAL_ID, scope_update_peer_key = P_SYNC_UPDATE_PEER_KEY, scope_update_peer_timestamp = P_SYNC_UPDATE_PEER_TIMESTAMP,
        sync_row_is_tombstone = P_SYNC_ROW_IS_TOMBSTONE
    WHERE {PkParameterWhereT}
      AND (P_SYNC_CHECK_CONCURRENCY = 0 OR t.local_update_peer_timestamp = P_SYNC_ROW_TIMESTAMP);
  GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
END" },
            { "DeleteMetadataProcedure", @"CREATE PROCEDURE {Name} ({PkParameters}, IN P_SYNC_ROW_TIMESTAMP BIGINT, IN P_SYNC_CHECK_CONCURRENCY INTEGER, OUT P_SYNC_ROW_COUNT INTEGER)
LANGUAGE SQL
BEGIN
  DELETE FROM {TrackingTable} t
    WHERE {PkParameterWhereT}
      AND (P_SYNC_CHECK_CONCURRENCY = 0 OR t.local_update_peer_timestamp = P_SYNC_ROW_TIMESTAMP);
  GET DIAGNOSTICS P_SYNC_ROW_COUNT = ROW_COUNT;
END" },
            { "SelectMetadataProcedure", @"CREATE PROCEDURE {Name} (IN P_METADATA_AGING_IN_HOURS INTEGER)
DYNAMIC RESULT SETS 1
LANGUAGE SQL
BEGIN
  DECLARE c CURSOR WITH RETURN FOR
    SELECT {PkListT}, t.sync_row_is_tombstone, t.local_update_peer_timestamp AS sync_row_timestamp
    FROM {TrackingTable} t
    WHERE t.sync_row_is_tombstone = 1
      AND (P_METADATA_AGING_IN_HOURS = -1 OR t.last_change_datetime < CURRENT TIMESTAMP - P_METADATA_AGING_IN_HOURS HOURS);
  OPEN c;
END" },
        };

        /// <summary>
        /// The template of the given name.
        /// </summary>
        internal string GetTemplate(string templateName)
        {
            string template;
            // The dictionary uses the default ordinal, case-sensitive comparer, so "trackingtable"
            // does not find "TrackingTable". An unknown name throws ArgumentException naming the
            // template.
            if (!templates.TryGetValue(templateName, out template))
                throw new ArgumentException("No sync template " + templateName + ".", "templateName");
            // The raw text is returned with its placeholders still unfilled. Callers fill them
            // afterwards, for example with Inject.
            return template;
        }
    }
}
