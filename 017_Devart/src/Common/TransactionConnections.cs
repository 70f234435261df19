/*
 * Tracks the internal connections enlisted in each System.Transactions transaction, so that a
 * later open inside the same transaction can reuse one. A static map holds one registry per
 * transaction. The registry is created on the first AddConnection and removed when the
 * transaction's TransactionCompleted event fires. Each registry groups its connections by
 * ConnectionKey, and GetConnection hands out the first connection in the key's list whose IsAvailable() is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Transactions;

namespace Devart.Common
{
  internal class TransactionConnections
  {
    private static readonly Dictionary<Transaction, TransactionConnections> registries = new Dictionary<Transaction, TransactionConnections>();
    private Dictionary<ConnectionKey, List<InternalConnection>> m_dicOwnedConnections = new Dictionary<ConnectionKey, List<InternalConnection>>();

    public static bool HasEnlistedConnections(Transaction transaction)
    {
      TransactionConnections registry = TransactionConnections.FindRegistry(transaction);
      return registry != null && registry.HasConnections();
    }

    public static InternalConnection GetConnection(Transaction transaction, ConnectionKey key)
    {
      TransactionConnections registry = TransactionConnections.FindRegistry(transaction);
      return registry != null ? registry.TakeAvailable(key) : (InternalConnection) null;
    }

    public static void AddConnection(Transaction transaction, InternalConnection connection) => TransactionConnections.GetOrCreateRegistry(transaction).Register(connection);

    public static TransactionConnections FindRegistry(Transaction transaction)
    {
      lock (TransactionConnections.registries)
      {
        TransactionConnections registry;
        TransactionConnections.registries.TryGetValue(transaction, out registry);
        return registry;
      }
    }

    /// <summary>
    /// The completion handler is attached only when the registry is created, so it is subscribed
    /// once per transaction.
    /// </summary>
    public static TransactionConnections GetOrCreateRegistry(Transaction transaction)
    {
      lock (TransactionConnections.registries)
      {
        TransactionConnections registry;
        if (!TransactionConnections.registries.TryGetValue(transaction, out registry))
        {
          registry = new TransactionConnections();
          TransactionConnections.registries.Add(transaction, registry);
          transaction.TransactionCompleted += new TransactionCompletedEventHandler(TransactionConnections.OnTransactionCompleted);
        }
        return registry;
      }
    }

    private static void OnTransactionCompleted(object sender, TransactionEventArgs e)
    {
      TransactionConnections.RemoveRegistry(e.Transaction);
    }

    private static void RemoveRegistry(Transaction transaction)
    {
      lock (TransactionConnections.registries)
      {
        TransactionConnections.registries.Remove(transaction);
      }
    }

    public void Register(InternalConnection connection)
    {
      lock (this.m_dicOwnedConnections)
      {
        // The key is read from the connection's own options. Registering the same connection twice
        // lists it twice.
        ConnectionKey key = ((ConnectionOptions) connection.GetOwner()).GetKey();
        List<InternalConnection> connectionList;
        if (!this.m_dicOwnedConnections.TryGetValue(key, out connectionList))
        {
          connectionList = new List<InternalConnection>();
          this.m_dicOwnedConnections.Add(key, connectionList);
        }
        connectionList.Add(connection);
      }
    }

    public bool HasConnections() => this.m_dicOwnedConnections.Count > 0;

    /// <summary>
    /// Returns null when nothing matches, except when key.IsTransactionScopeLocal() is true. In that case, an unseen key
    /// while other keys are registered, or a known key with no connection passing IsAvailable(), throws
    /// NotSupportedException.
    /// </summary>
    public InternalConnection TakeAvailable(ConnectionKey key)
    {
      lock (this.m_dicOwnedConnections)
      {
        List<InternalConnection> connectionList;
        if (!this.m_dicOwnedConnections.TryGetValue(key, out connectionList))
        {
          if (key.IsTransactionScopeLocal() && this.m_dicOwnedConnections.Count > 0)
            throw new NotSupportedException("Connections with different connection strings inside the same local transaction are not currently supported.");
          return (InternalConnection) null;
        }
        foreach (InternalConnection connection in connectionList)
        {
          // The connection is locked while IsAvailable() is checked and SetAvailable(false) is called, so the two
          // steps cannot interleave with another holder of that lock.
          lock (connection)
          {
            if (connection.IsAvailable())
            {
              connection.SetAvailable(false);
              InternalConnection available = connection;
              return available;
            }
          }
        }
        if (key.IsTransactionScopeLocal())
          throw new NotSupportedException("Multiple simultaneous connections inside the same local transaction are not currently supported.");
        return (InternalConnection) null;
      }
    }
  }
}
