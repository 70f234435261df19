/*
 * Holds the switches for SQL text formatting: name qualification, schema qualification, line
 * breaks and spacing around operators. Operator and separator tokens are strings kept in step with
 * the spacing flag by SetOperatorSpacing, the only writer of those tokens. A new instance starts
 * with every option enabled.
 */
namespace Devart.Common.Entity
{
  internal class SqlFormatSettings
  {
    private bool operatorSpacing;
    private bool qualifyNames;
    private bool qualifyWithSchema;
    private bool useLineBreaks;

    public SqlFormatSettings()
    {
      EnableAll();
    }

    public bool QualifyNames
    {
      get { return qualifyNames; }
      set { qualifyNames = value; }
    }

    /// <summary>
    /// OperatorSpacing has no setter, so changes go through SetOperatorSpacing and the token
    /// strings cannot drift from the flag.
    /// </summary>
    public bool OperatorSpacing
    {
      get { return operatorSpacing; }
    }

    /// <summary>
    /// Example: passing true turns ListSeparator into ", " and EqualsOperator into " = ", while
    /// false gives "," and "=".
    /// </summary>
    public void SetOperatorSpacing(bool value)
    {
      operatorSpacing = value;
      ListSeparator = operatorSpacing ? ", " : ",";
      EqualsOperator = operatorSpacing ? " = " : "=";
      NotEqualsOperator = operatorSpacing ? " <> " : "<>";
      GreaterOperator = operatorSpacing ? " > " : ">";
      GreaterOrEqualOperator = operatorSpacing ? " >= " : ">=";
      LessOperator = operatorSpacing ? " < " : "<";
      LessOrEqualOperator = operatorSpacing ? " <= " : "<=";
      PlusOperator = operatorSpacing ? " + " : "+";
      MinusOperator = operatorSpacing ? " - " : "-";
      MultiplyOperator = operatorSpacing ? " * " : "*";
      DivideOperator = operatorSpacing ? " / " : "/";
      ConcatOperator = operatorSpacing ? " || " : "||";
      AssignOperator = operatorSpacing ? " := " : ":=";
    }

    public bool QualifyWithSchema
    {
      get { return qualifyWithSchema; }
      set { qualifyWithSchema = value; }
    }

    public bool UseLineBreaks
    {
      get { return useLineBreaks; }
      set { useLineBreaks = value; }
    }

    internal bool IsFullyQualified
    {
      // True only when both name qualification and schema qualification are on.
      get { return QualifyNames && QualifyWithSchema; }
    }

    internal string ListSeparator { get; private set; }

    internal string EqualsOperator { get; private set; }

    internal string NotEqualsOperator { get; private set; }

    internal string GreaterOperator { get; private set; }

    internal string GreaterOrEqualOperator { get; private set; }

    internal string LessOperator { get; private set; }

    internal string LessOrEqualOperator { get; private set; }

    internal string PlusOperator { get; private set; }

    internal string MinusOperator { get; private set; }

    internal string MultiplyOperator { get; private set; }

    internal string DivideOperator { get; private set; }

    internal string ConcatOperator { get; private set; }

    internal string AssignOperator { get; private set; }

    public void EnableAll()
    {
      SetAll(true);
    }

    public void DisableAll()
    {
      SetAll(false);
    }

    /// <summary>
    /// One value sets all four options, including every operator token.
    /// </summary>
    private void SetAll(bool value)
    {
      QualifyNames = value;
      SetOperatorSpacing(value);
      QualifyWithSchema = value;
      UseLineBreaks = value;
    }
  }
}
