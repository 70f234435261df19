/*
 * The public face of the SELECT parser: parses a statement, lets the caller replace its ORDER BY
 * list and gives the statement text back with the change, patched into the original text by
 * SelectParser.
 */
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// A parsed DB2 SELECT statement whose ORDER BY list can be changed.
  /// </summary>
  public sealed class DB2SelectStatement
  {
    private readonly SelectParser parser;
    private readonly OrderByList orderBy;

    private DB2SelectStatement(SelectParser parser)
    {
      this.parser = parser;
      orderBy = new OrderByList(parser);
    }

    /// <summary>
    /// Parses a SELECT statement; a text that is no SELECT statement throws.
    /// </summary>
    public static DB2SelectStatement Parse(string text, ParserBehavior behavior)
    {
      return new DB2SelectStatement(SelectParser.Parse(text, SqlSource.Select));
    }

    /// <summary>
    /// The ORDER BY list of the statement.
    /// </summary>
    public OrderByList OrderBy
    {
      get { return orderBy; }
    }

    /// <summary>
    /// The statement text with the changes made to it.
    /// </summary>
    public override string ToString()
    {
      return parser.ToString();
    }

    /// <summary>
    /// The items of an ORDER BY list.
    /// </summary>
    public sealed class OrderByList
    {
      private readonly SelectParser parser;

      internal OrderByList(SelectParser parser)
      {
        this.parser = parser;
      }

      public void Clear()
      {
        parser.GetOrderBy().Clear();
      }

      /// <summary>
      /// Adds a sort expression, which may carry its own ASC or DESC; descending appends DESC.
      /// </summary>
      public void Add(string expression, bool descending)
      {
        SelectItem item = new SelectItem();
        item.Expression = descending ? expression + " DESC" : expression;
        parser.GetOrderBy().Add(item);
      }
    }
  }
}
