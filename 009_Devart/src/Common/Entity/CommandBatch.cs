/*
 * Queues BatchCommand items and executes them in groups whose size comes from the BatchUpdates
 * configuration, read once in the constructor. Append adds a command, and when the group is full
 * it runs the group immediately or, in asynchronous mode, starts it on a delegate's BeginInvoke so
 * work can overlap with further Appends. The executor is made by the subclass's CreateBatch. At
 * most one background task exists at a time, held in the task field; Join waits for it, and
 * FlushPending joins any task before running the leftover commands synchronously.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Handles an execution of insert and update commands for a value set.
  /// </summary>
  internal abstract class CommandBatch : IConnectionCommandBuilder
  {
    /// <summary>
    /// Zero or less turns off size-triggered execution, so commands pile up until FlushPending or
    /// Build runs them.
    /// </summary>
    int mBatchSize;
    BatchController mController;

    IAsyncResult task;
    BatchExecutor asyncCaller;

    protected abstract BatchCommandExecutor CreateBatch(DbConnectionBase connection, List<BatchCommand> commands);

    List<BatchCommand> mPairs = new List<BatchCommand>();

    private CommandBatch() { }

    public CommandBatch(BatchController controller)
    {
      if (controller == null)
      {
        throw new ArgumentNullException("controller");
      }

      mController = controller;
      mBatchSize = EntityProviderConfig.DmlOptions.BatchUpdates.BatchSize;
    }

    /// <summary>
    /// Adds a command to the batch command execution queue.
    /// </summary>
    /// <param name="pair"></param>
    public void Append(BatchCommand pair)
    {
      mPairs.Add(pair);
      // With a batch size of 3, the third Append triggers execution of all three queued commands.
      if ((mBatchSize > 0) && (mPairs.Count >= mBatchSize))
      {
        if (!EntityProviderConfig.DmlOptions.BatchUpdates.Asynchronous)
        {
          FlushPending();
          return;
        }

        // Prepare runs on the calling thread; only ExecuteCommand runs in the background.
        BatchCommandExecutor batch = CreateBatch(mController.Connection, mPairs);
        batch.Prepare();
        // mPairs is given a new list instead of being cleared, so later Appends never touch the
        // list handed to the executor.
        mPairs = new List<BatchCommand>();

        // Waits for the previous background batch and checks its row count before starting the
        // next, which keeps batches in order and surfaces their errors here.
        if (task != null)
        {
          Join();
        }

        StartTask(batch);
      }
    }

    /// <summary>
    /// Executes commands queued, but not executed.
    /// </summary>
    public void FlushPending()
    {
      // Joining first makes a background batch finish before the leftover commands run.
      if (task != null)
      {
        Join();
      }

      if (this.PendingCount == 0)
      {
        return;
      }

      try
      {
        CreateBatch(mController.Connection, mPairs).ExecuteBatch();
      }
      finally
      {
        // The queue is emptied even when execution throws, so failed commands are not retried by a
        // later flush.
        mPairs.Clear();
      }
    }

    void ICommandBuilder.Build()
    {
      FlushPending();
    }

    void StartTask(BatchCommandExecutor batch)
    {
      if (task != null)
      {
        throw new InvalidOperationException();
      }
      if (asyncCaller == null)
      {
        asyncCaller = new BatchExecutor(TaskExecution);
      }

      task = asyncCaller.BeginInvoke(batch, null, null);
    }

    void Join()
    {
      if (task == null)
      {
        throw new InvalidOperationException();
      }

      try
      {
        // EndInvoke blocks until TaskExecution ends and rethrows any exception it raised; the
        // row-count check then runs on the caller's thread.
        asyncCaller.EndInvoke(task).VerifyRowCount();
      }
      finally
      {
        // Clearing task even on failure lets StartTask accept a new batch afterwards.
        task = null;
      }
    }

    BatchCommandExecutor TaskExecution(BatchCommandExecutor batch)
    {
      batch.ExecuteCommand();
      return batch;
    }

    public ICommandBuilder ForConnection(DbConnectionBase connection)
    {
      return mController.CreateCommandBatch(connection);
    }

    public int PendingCount
    {
      get { return mPairs.Count; }
    }

    private delegate BatchCommandExecutor BatchExecutor(BatchCommandExecutor batch);
  }
}
