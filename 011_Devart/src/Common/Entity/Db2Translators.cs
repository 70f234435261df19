/*
 * The method and member translators of the query pipeline: .NET string, date and math members
 * become canonical "Edm" routines, which the SQL rewriter and EdmFunctionGenerator write
 * as DB2 SQL; a method marked with the ServerFunction attribute (DB2Functions) becomes a call of the server
 * function it names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;

namespace Devart.Common.Entity
{
  internal static class EdmCalls
  {
    internal const string Schema = "Edm";

    /// <summary>
    /// A canonical routine of the given result type over the arguments.
    /// </summary>
    internal static Expression Call(string name, Type returnType, params Expression[] arguments)
    {
      RoutineExpression routine = RoutineExpression.Create(Schema, name, ClrTypeHelpers.GetPrimitiveTypeKind(ClrTypeHelpers.GetNonNullableType(returnType)), returnType);
      routine.SetClrType(returnType);
      routine.Expressions().AddRange(arguments);
      return routine;
    }
  }

  /// <summary>
  /// The method translators of the provider.
  /// </summary>
  internal class Db2MethodTranslatorImpl : List<IMethodCallTranslator>
  {
    public Db2MethodTranslatorImpl(EntityTypeMapper2 typeMapper)
    {
      this.TypeMapper = typeMapper;
      this.Add(new ServerFunctionTranslator());
      this.Add(new CanonicalMethodTranslator());
    }

    public EntityTypeMapper2 TypeMapper { get; private set; }

    /// <summary>
    /// A call of a method that carries the ServerFunction attribute becomes a call of the server function it
    /// names, e.g. DB2Functions.Acos(x) gives ACOS(x).
    /// </summary>
    private sealed class ServerFunctionTranslator : IMethodCallTranslator
    {
      public Expression Translate(MethodCallExpression methodCallExpression)
      {
        ServerFunctionAttribute function = methodCallExpression.Method.GetCustomAttribute<ServerFunctionAttribute>();
        if (function == null)
          return null;
        return new SqlFunctionExpression(function.FunctionName, methodCallExpression.Type, methodCallExpression.Arguments);
      }
    }

    private sealed class CanonicalMethodTranslator : IMethodCallTranslator
    {
      private static readonly Dictionary<string, string> dateAdds = new Dictionary<string, string>
      {
        { "AddYears", "AddYears" }, { "AddMonths", "AddMonths" }, { "AddDays", "AddDays" }, { "AddHours", "AddHours" },
        { "AddMinutes", "AddMinutes" }, { "AddSeconds", "AddSeconds" }, { "AddMilliseconds", "AddMilliseconds" }
      };

      public Expression Translate(MethodCallExpression call)
      {
        MethodInfo method = call.Method;
        Type type = method.DeclaringType;
        Expression instance = call.Object;
        List<Expression> args = call.Arguments.ToList();
        if (type == typeof(string))
        {
          if (instance != null && args.Count == 1 && args[0].Type == typeof(string))
          {
            switch (method.Name)
            {
              case "Contains":
              case "StartsWith":
              case "EndsWith":
                return EdmCalls.Call(method.Name, typeof(bool), instance, args[0]);
            }
          }
          if (instance != null && args.Count == 0)
          {
            switch (method.Name)
            {
              case "ToLower":
              case "ToUpper":
              case "Trim":
                return EdmCalls.Call(method.Name, typeof(string), instance);
            }
          }
          // The start stays zero-based here: the SQL rewriter shifts it to the one-based position.
          if (instance != null && method.Name == "Substring" && args.Count == 2)
            return EdmCalls.Call("Substring", typeof(string), instance, args[0], args[1]);
          if (instance == null && method.Name == "Concat" && args.Count == 2 && args.All(a => a.Type == typeof(string)))
            return EdmCalls.Call("Concat", typeof(string), args[0], args[1]);
          return null;
        }
        if ((type == typeof(Math) || type == typeof(decimal)) && args.Count == 1)
        {
          switch (method.Name)
          {
            case "Ceiling":
            case "Round":
            case "Truncate":
              return EdmCalls.Call(method.Name, call.Type, args[0]);
          }
          return null;
        }
        if ((type == typeof(DateTime) || type == typeof(DateTimeOffset)) && instance != null && args.Count == 1 && dateAdds.ContainsKey(method.Name))
          return EdmCalls.Call(dateAdds[method.Name], call.Type, instance, args[0]);
        if (type == typeof(Guid) && method.Name == "NewGuid" && args.Count == 0)
          return EdmCalls.Call("NewGuid", typeof(Guid));
        return null;
      }
    }
  }

  /// <summary>
  /// string.Length, DateTime.Now, UtcNow, Date and the date parts become canonical calls.
  /// </summary>
  internal class Db2MemberTranslatorImpl : IMemberTranslator
  {
    public Expression Translate(MemberExpression memberExpression)
    {
      MemberInfo member = memberExpression.Member;
      Type type = member.DeclaringType;
      Expression instance = memberExpression.Expression;
      if (type == typeof(string) && member.Name == "Length" && instance != null)
        return EdmCalls.Call("Length", typeof(int), instance);
      if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
      {
        if (instance == null)
        {
          switch (member.Name)
          {
            case "Now":
              return EdmCalls.Call(type == typeof(DateTime) ? "CurrentDateTime" : "CurrentDateTimeOffset", memberExpression.Type);
            case "UtcNow":
              return EdmCalls.Call("CurrentUtcDateTime", memberExpression.Type);
          }
          return null;
        }
        switch (member.Name)
        {
          case "Year":
          case "Month":
          case "Day":
          case "Hour":
          case "Minute":
          case "Second":
          case "Millisecond":
          case "DayOfYear":
            return EdmCalls.Call(member.Name, typeof(int), instance);
          case "Date":
            return EdmCalls.Call("TruncateTime", memberExpression.Type, instance);
        }
      }
      return null;
    }
  }
}
