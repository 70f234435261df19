/*
 * Turns a command tree into a BatchCommand. It first chooses between a real provider command and a
 * NullCommand placeholder, then dispatches on the tree kind. Subclasses supply the command, the
 * SQL writer, the query translation and the result wrapper. The shared insert, update, delete and
 * function paths call CreateSqlWriter, then Write or WriteBatch, then CreateResult. A NullCommand
 * is the only signal of batch mode: Translate creates it once, and each Translate* method tests
 * for it, so the writer is attached to the result only in batch mode.
 */
using System;
using System.Data.Common.CommandTrees;

namespace Devart.Common.Entity
{
    internal abstract class CommandTreeTranslator
    {
        /// <summary>
        /// Set once by the constructor, which rejects null; Translate reads its Kind to pick a
        /// path.
        /// </summary>
        protected CommandTree commandTree;

        protected abstract BatchCommand CreateQueryCommand(QueryCommandTree tree, DbCommandBase command);

        protected abstract DbCommandBase CreateCommand();

        protected abstract CommandResult CreateSqlWriter();

        protected abstract BatchCommand CreateResult(CommandTree tree, DbCommandBase command, CommandResult writer);

        public CommandTreeTranslator(CommandTree tree)
        {
            if (tree == null)
                throw new ArgumentNullException("tree");

            commandTree = tree;
        }

        public BatchCommand Translate()
        {
            DbCommandBase command;
            // Batch mode needs both the global BatchUpdates switch and
            // BatchCommandExecutor.CanBatch to agree; otherwise the subclass builds a real
            // command.
            if (EntityProviderConfig.DmlOptions.BatchUpdates.Enabled && BatchCommandExecutor.CanBatch(commandTree))
                command = new NullCommand();
            else
                command = CreateCommand();

            switch (commandTree.Kind)
            {
                case DbCommandTreeKind.Query:
                    return CreateQueryCommand((QueryCommandTree)commandTree, command);
                case DbCommandTreeKind.Insert:
                    return TranslateInsert((InsertCommand)commandTree, command);
                case DbCommandTreeKind.Update:
                    return TranslateUpdate((UpdateCommand)commandTree, command);
                case DbCommandTreeKind.Delete:
                    return TranslateDelete((DbModificationCommand)commandTree, command);
                case DbCommandTreeKind.Function:
                    return TranslateFunction((FunctionCommandTree)commandTree, command);
                default:
                    // Any kind other than the five handled ones raises the error built by
                    // BatchErrorFactory.NotSupported.
                    throw BatchErrorFactory.NotSupported(commandTree.Kind);
            }
        }

        protected virtual BatchCommand TranslateInsert(InsertCommand tree, DbCommandBase command)
        {
            CommandResult writer = CreateSqlWriter();
            // The NullCommand type test is how the batch decision made in Translate reaches this
            // method; the update, delete and function paths repeat the same test.
            bool batched = command is NullCommand;
            if (batched)
                writer.WriteBatch((ModificationCommandTree)tree, command);
            else
                writer.Write(tree, command);

            BatchCommand result = CreateResult(tree, command, writer);
            if (batched)
                result.AttachWriter(writer);
            return result;
        }

        protected virtual BatchCommand TranslateUpdate(UpdateCommand tree, DbCommandBase command)
        {
            CommandResult writer = CreateSqlWriter();
            bool batched = command is NullCommand;
            if (batched)
                writer.WriteBatch((ModificationCommandTree)tree, command);
            else
                writer.Write(tree, command);

            BatchCommand result = CreateResult(tree, command, writer);
            if (batched)
                result.AttachWriter(writer);
            return result;
        }

        protected virtual BatchCommand TranslateDelete(DbModificationCommand tree, DbCommandBase command)
        {
            CommandResult writer = CreateSqlWriter();
            bool batched = command is NullCommand;
            if (batched)
                writer.WriteBatch((ModificationCommandTree)tree, command);
            else
                writer.Write(tree, command);

            BatchCommand result = CreateResult(tree, command, writer);
            if (batched)
                result.AttachWriter(writer);
            return result;
        }

        protected virtual BatchCommand TranslateFunction(FunctionCommandTree tree, DbCommandBase command)
        {
            CommandResult writer = CreateSqlWriter();
            bool batched = command is NullCommand;
            if (batched)
                writer.WriteBatch(tree, command);
            else
                writer.Write(tree, command);

            BatchCommand result = CreateResult(tree, command, writer);
            if (batched)
                result.AttachWriter(writer);
            return result;
        }
    }
}
