// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// DeriveParameters reads a routine's arguments from PostgreSQL's catalog (pg_proc); RoutineInfo
// is the same catalog read, used to call procedures (CALL) and functions (SELECT * FROM).
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace IBM.Data.DB2
{
  public sealed class DB2CommandBuilder
  {
    /// <summary>
    /// With its only constructor private, this stub cannot be created and offers just
    /// DeriveParameters, unlike IBM's DB2CommandBuilder, which has public constructors and builds
    /// insert, update and delete commands for a data adapter.
    /// </summary>
    private DB2CommandBuilder()
    {
    }

    /// <summary>
    /// Fills the parameters of a stored procedure command from the catalog: one parameter per
    /// argument with its direction and type, plus a return value for a function with a result.
    /// </summary>
    public static void DeriveParameters(DB2Command command)
    {
      if (command == null)
        throw new ArgumentNullException("command");
      if (command.CommandType != CommandType.StoredProcedure)
        throw new InvalidOperationException("DeriveParameters needs a command of type StoredProcedure.");
      if (command.Connection == null)
        throw new InvalidOperationException("The command has no connection.");
      command.Connection.CheckOpen();
      RoutineInfo routine = RoutineInfo.Find(command.Connection, command.CommandText, -1);
      if (routine == null)
        throw new DB2Exception("ERROR [42884] No routine named \"" + command.CommandText + "\" was found.", "42884", -440, null);
      command.Parameters.Clear();
      if (!routine.IsProcedure && routine.ReturnType != null)
      {
        DB2Parameter ret = new DB2Parameter("RETURN_VALUE", TypeMap.FromPgName(routine.ReturnType));
        ret.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(ret);
      }
      foreach (RoutineArgument arg in routine.Arguments)
      {
        DB2Parameter p = new DB2Parameter(arg.Name, TypeMap.FromPgName(arg.TypeName));
        p.Direction = arg.Direction;
        p.IsNullable = true;
        command.Parameters.Add(p);
      }
    }
  }

  internal sealed class RoutineArgument
  {
    internal string Name;
    internal string TypeName;
    internal ParameterDirection Direction;
  }

  internal sealed class RoutineInfo
  {
    internal string Schema;
    internal string Name;
    internal bool IsProcedure;
    /// <summary>
    /// The scalar result type of a function without OUT arguments; null otherwise.
    /// </summary>
    internal string ReturnType;
    internal readonly List<RoutineArgument> Arguments = new List<RoutineArgument>();

    internal int InputCount
    {
      get
      {
        int n = 0;
        foreach (RoutineArgument a in Arguments)
          if (a.Direction != ParameterDirection.Output)
            n++;
        return n;
      }
    }

    private const string Query =
@"SELECT p.oid, n.nspname, p.proname, p.prokind, p.proretset,
       format_type(p.prorettype, NULL) AS rettype,
       a.ord, a.mode, a.name, format_type(a.typ, NULL) AS argtype
  FROM pg_catalog.pg_proc p
  JOIN pg_catalog.pg_namespace n ON n.oid = p.pronamespace
  LEFT JOIN LATERAL unnest(COALESCE(p.proallargtypes, p.proargtypes::oid[]), p.proargmodes::text[], p.proargnames)
       WITH ORDINALITY AS a(typ, mode, name, ord) ON true
 WHERE p.proname = @name AND p.prokind IN ('f', 'p')
   AND (n.nspname = @schema OR (@schema IS NULL AND pg_catalog.pg_function_is_visible(p.oid)))
 ORDER BY p.prokind DESC, p.oid, a.ord";

    /// <summary>
    /// The routine of that name (schema-qualified or found on the search path); among overloads the
    /// one whose argument count fits argumentCount (-1: any), procedures first.
    /// </summary>
    internal static RoutineInfo Find(DB2Connection connection, string text, int argumentCount)
    {
      string schema, name;
      SqlTranslator.SplitName(text, out schema, out name);
      Dictionary<uint, RoutineInfo> found = new Dictionary<uint, RoutineInfo>();
      List<RoutineInfo> order = new List<RoutineInfo>();
      try
      {
        using (NpgsqlCommand cmd = new NpgsqlCommand(Query, connection.Inner))
        {
          cmd.Parameters.AddWithValue("name", name);
          cmd.Parameters.AddWithValue("schema", NpgsqlTypes.NpgsqlDbType.Name, (object)schema ?? DBNull.Value);
          using (NpgsqlDataReader r = cmd.ExecuteReader())
          {
            while (r.Read())
            {
              uint oid = (uint)r.GetValue(0);
              RoutineInfo info;
              if (!found.TryGetValue(oid, out info))
              {
                info = new RoutineInfo();
                info.Schema = r.GetString(1);
                info.Name = r.GetString(2);
                info.IsProcedure = Convert.ToChar(r.GetValue(3)) == 'p';
                if (!info.IsProcedure && !r.GetBoolean(4) && r.GetString(5) != "void" && r.GetString(5) != "record")
                  info.ReturnType = r.GetString(5);
                found.Add(oid, info);
                order.Add(info);
              }
              if (r.IsDBNull(6) || r.IsDBNull(9))
                continue;
              string mode = r.IsDBNull(7) ? "i" : r.GetString(7);
              if (mode == "t")
                continue;
              RoutineArgument arg = new RoutineArgument();
              arg.Name = r.IsDBNull(8) || r.GetString(8).Length == 0 ? "PARAM" + r.GetInt64(6) : r.GetString(8);
              arg.TypeName = r.GetString(9);
              arg.Direction = mode == "o" ? ParameterDirection.Output : mode == "b" ? ParameterDirection.InputOutput : ParameterDirection.Input;
              info.Arguments.Add(arg);
            }
          }
        }
      }
      catch (Exception e)
      {
        Exception c = DB2Exception.From(e);
        if (c == e)
          throw;
        throw c;
      }
      foreach (RoutineInfo info in order)
      {
        if (info.Arguments.Exists(a => a.Direction != ParameterDirection.Input))
          info.ReturnType = null;
        if (argumentCount < 0 || (info.IsProcedure ? info.Arguments.Count : info.InputCount) == argumentCount
          || info.Arguments.Count == argumentCount)
          return info;
      }
      return order.Count > 0 ? order[0] : null;
    }
  }
}
