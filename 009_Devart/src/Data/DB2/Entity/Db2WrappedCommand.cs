/*
 * Wraps an inner database command, reached through o(), and adjusts its parameters around each
 * execution. Before a run, PrepareParameters writes a literal into the command text for each
 * parameter it inlines and removes that parameter. It then hands any remaining parameters to
 * DB2ParameterCollector.rf.a. After the run, CompleteParameters hands the remaining ones to rf.b.
 * The scalar and non-query paths do this second step in a finally block, while the reader path
 * does it once the base reader call returns. Clone copies the inner command, refills its
 * parameters from clones, and gives the copy the same Context.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2WrappedCommand : BatchCommand, System.ICloneable
  {
    #region .ctor

    public Db2WrappedCommand(Devart.Common.DbCommandBase dbComm, CommandDefinition namedParameters,
      List<FunctionParameter2> parameters, StatementBuilder cs)
      : base(dbComm, namedParameters, parameters)
    {
      this.a(cs);
    }

    #endregion

    #region Overriden and new

    protected override EntityReaderBase ExecuteReaderCore(System.Data.CommandBehavior behavior)
    {
      // The count is taken on the inner command, so a run with no parameters skips preparation
      // entirely.
      if (this.o().Parameters.Count > 0)
      {
        this.PrepareParameters();
      }
      // The behavior argument is passed through, so the inner command runs with the requested
      // CommandBehavior.
      DbDataReader cm = this.o().ExecuteReader(behavior);
      // Callers receive a Db2DataReader built around the inner reader with t(), not the inner
      // reader itself.
      return new Db2DataReader(cm, this.t());
    }

    protected override System.Data.Common.DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
    {
      // Goes through the base class and then completes the parameters. Unlike ExecuteScalar and
      // ExecuteNonQuery there is no finally block, so CompleteParameters runs only when the base
      // call returns normally.
      System.Data.Common.DbDataReader cm = base.ExecuteDbDataReader(behavior);
      if (this.o().Parameters.Count > 0)
      {
        this.CompleteParameters();
      }
      return cm;
    }

    public Db2DataReader ExecuteReader2()
    {
      // The cast throws InvalidCastException if the reader returned is not a Db2DataReader.
      return (Db2DataReader)ExecuteDbDataReader(System.Data.CommandBehavior.Default);
    }

    public override object ExecuteScalar()
    {
      if (this.o().Parameters.Count > 0)
      {
        this.PrepareParameters();
      }
      // Parameters are completed in finally, so rf.b runs even when execution throws. If
      // PrepareParameters inlined every parameter, the count is 0 and this step is skipped. For
      // example, two replaceable parameters both become literals, and neither reaches rf.a or
      // rf.b.
      try
      {
        return base.ExecuteScalar();
      }
      finally
      {
        if (this.o().Parameters.Count > 0)
        {
          this.CompleteParameters();
        }
      }
    }

    public override int ExecuteNonQuery()
    {
      if (this.o().Parameters.Count > 0)
      {
        this.PrepareParameters();
      }
      try
      {
        return base.ExecuteNonQuery();
      }
      finally
      {
        if (this.o().Parameters.Count > 0)
        {
          this.CompleteParameters();
        }
      }
    }

    private void PrepareParameters()
    {
      // Runs backwards because matching parameters are removed inside the loop; a forward index
      // would skip the element after each removal.
      for (int i = this.o().Parameters.Count - 1; i >= 0; i--)
      {
        // The cast throws InvalidCastException for any parameter that is not an
        // EntityDb2Parameter, the type that CreateDbParameter produces.
        EntityDb2Parameter cm = (EntityDb2Parameter)this.o().Parameters[i];
        // When the flag from CommandBuilder().g() is set, every parameter is inlined; otherwise
        // only those marked IsReplaceable are.
        if (ProviderServices.CommandBuilder().g() || cm.IsReplaceable)
        {
          // The name is replaced whole, so a name that is a prefix of another name (for example
          // "p1" and "p10") leaves the longer marker intact.
          string text = string.Concat("@", cm.ParameterName);
          // This call is made on Context, so Context must be assigned before execution whenever a
          // parameter is inlined.
          string cn = Context.a(cm.Value, cm.PrimitiveTypeKind, (int)cm.DB2EntityDbType);
          // Escaping stops characters in the name from acting as pattern syntax. The evaluator
          // lambda inserts the literal as is, so a "$" in it is not read as a substitution
          // reference, as it would be in a replacement string.
          this.o().CommandText = Regex.Replace(this.o().CommandText, Regex.Escape(text) + @"(?!\w)", m => cn);
          this.o().Parameters.Remove(cm);
        }
      }
      if (this.o().Parameters.Count > 0)
      {
        // Only parameters left after inlining reach rf.a, together with vj, the same value that
        // GetSessionInfo returns.
        DB2ParameterCollector.rf.a(this.o().Parameters.Cast<DbParameter>(), vj);
      }
    }

    private void CompleteParameters()
    {
      if (this.o().Parameters.Count > 0)
      {
        DB2ParameterCollector.rf.b(this.o().Parameters.Cast<DbParameter>(), vj);
      }
    }

    #endregion

    #region ICloneable Members

    public override object Clone()
    {
      System.ICloneable cm = this.o() as System.ICloneable;
      if (cm == null)
      {
        // Cloning needs an ICloneable inner command; otherwise this throws before anything is
        // copied.
        throw new System.InvalidOperationException("Clonable command waiting.");
      }
      // The wrapper's parameters are collected before the inner command is cloned. This list, not
      // the clone's own parameters, supplies the copy's parameters.
      List<EntityDb2Parameter> cn = Parameters.Cast<EntityDb2Parameter>().ToList<EntityDb2Parameter>();
      Devart.Common.DbCommandBase co = (Devart.Common.DbCommandBase)cm.Clone();
      if (co is DB2Command)
      {
        DB2Command cp = (DB2Command)co;
        // For a DB2Command, the clone's parameters are cleared and refilled with Clone() of each
        // listed parameter. Other command types keep whatever parameters their own Clone produced.
        cp.Parameters.Clear();
        foreach (EntityDb2Parameter cq in cn)
        {
          cp.Parameters.Add(cq.Clone());
        }
      }
      Db2WrappedCommand cr = new Db2WrappedCommand(co, this.n(), this.t(), this.q());
      // The copy receives the same Context value, so inlining on either command goes through that
      // formatter.
      cr.Context = Context;
      return cr;
    }

    object System.ICloneable.Clone()
    {
      // The explicit interface member forwards to the public Clone, so both routes return the same
      // kind of copy.
      return Clone();
    }

    #endregion

    protected override DbParameter CreateDbParameter()
    {
      // Returns an EntityDb2Parameter, so the casts in PrepareParameters and Clone hold for
      // parameters created through this command.
      return new EntityDb2Parameter();
    }

    protected override SqlDialect GetStatementBuilder()
    {
      return ae.sx;
    }

    public override ServerVersionBase GetSessionInfo()
    {
      return vj;
    }

    internal DB2ParameterFormatter Context { get; set; }
  }
}
