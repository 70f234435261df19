/*
 * Holds the text of SQL operators and separators, plus four flags that shape generated SQL.
 * ApplyPrettyPrint is the only writer of the operator strings. It chooses a spaced or a compact
 * form of each one, so the strings change only together with the pretty-print flag. EnableAll and
 * DisableAll set all four flags at once through SetAll. The constructor calls EnableAll, so a new
 * instance starts enabled, with aliases, multiline statements and spaced operators. The comma
 * serves as both the argument separator and the parameter delimiter, and the concatenation
 * operator also serves as the string prefix.
 */
namespace Devart.Common.Entity
{
  internal class SqlOperatorFormat
  {
    private bool prettyPrint;
    private bool isEnabled;
    private bool useAliases;
    private bool multilineStatements;
    /// <summary>
    /// These strings have private setters and are written only by ApplyPrettyPrint. Since the
    /// constructor reaches it through EnableAll, none of them is null after construction.
    /// </summary>
    private string comma;
    private string equal;
    private string notEqual;
    private string greater;
    private string greaterOrEqual;
    private string less;
    private string lessOrEqual;
    private string plus;
    private string minus;
    private string multiply;
    private string divide;
    private string concat;
    private string assign;

    public SqlOperatorFormat()
    {
      this.EnableAll();
    }

    public bool GetIsEnabled()
    {
      return this.isEnabled;
    }

    /// <summary>
    /// Changes only the enabled flag; the operator strings, aliases and multiline settings keep
    /// their values.
    /// </summary>
    public void SetIsEnabled(bool value)
    {
      this.isEnabled = value;
    }

    public bool GetPrettyPrint()
    {
      return this.prettyPrint;
    }

    /// <summary>
    /// Rewrites every operator string from the flag. For example, true makes the equality operator
    /// " = " and false makes it "=". Outside code can change these strings only by calling this
    /// method.
    /// </summary>
    public void ApplyPrettyPrint(bool value)
    {
      this.prettyPrint = value;
      // With pretty printing on, each operator gets a space on both sides, except the comma, which
      // gets only a trailing space.
      this.SetComma(this.prettyPrint ? ", " : ",");
      this.SetEqual(this.prettyPrint ? " = " : "=");
      this.SetNotEqual(this.prettyPrint ? " <> " : "<>");
      this.SetGreater(this.prettyPrint ? " > " : ">");
      this.SetGreaterOrEqual(this.prettyPrint ? " >= " : ">=");
      this.SetLess(this.prettyPrint ? " < " : "<");
      this.SetLessOrEqual(this.prettyPrint ? " <= " : "<=");
      this.SetPlus(this.prettyPrint ? " + " : "+");
      this.SetMinus(this.prettyPrint ? " - " : "-");
      this.SetMultiply(this.prettyPrint ? " * " : "*");
      this.SetDivide(this.prettyPrint ? " / " : "/");
      this.SetConcat(this.prettyPrint ? " || " : "||");
      this.SetAssign(this.prettyPrint ? " := " : ":=");
    }

    public bool GetUseAliases()
    {
      return this.useAliases;
    }

    /// <summary>
    /// Setting aliases alone does not turn on IsFullyEnabled; the enabled flag must also be true.
    /// </summary>
    public void SetUseAliases(bool value)
    {
      this.useAliases = value;
    }

    public bool GetMultilineStatements()
    {
      return this.multilineStatements;
    }

    public void SetMultilineStatements(bool value)
    {
      this.multilineStatements = value;
    }

    /// <summary>
    /// True only when the format is enabled and aliases are on; multiline statements and pretty printing do
    /// not affect the result.
    /// </summary>
    internal bool IsFullyEnabled()
    {
      return this.GetIsEnabled() && this.GetUseAliases();
    }

    internal string GetComma()
    {
      return this.comma;
    }

    private void SetComma(string value)
    {
      this.comma = value;
    }

    internal string GetEqual()
    {
      return this.equal;
    }

    private void SetEqual(string value)
    {
      this.equal = value;
    }

    internal string GetNotEqual()
    {
      return this.notEqual;
    }

    private void SetNotEqual(string value)
    {
      this.notEqual = value;
    }

    internal string GetGreater()
    {
      return this.greater;
    }

    private void SetGreater(string value)
    {
      this.greater = value;
    }

    internal string GetGreaterOrEqual()
    {
      return this.greaterOrEqual;
    }

    private void SetGreaterOrEqual(string value)
    {
      this.greaterOrEqual = value;
    }

    internal string GetLess()
    {
      return this.less;
    }

    private void SetLess(string value)
    {
      this.less = value;
    }

    internal string GetLessOrEqual()
    {
      return this.lessOrEqual;
    }

    private void SetLessOrEqual(string value)
    {
      this.lessOrEqual = value;
    }

    internal string GetPlus()
    {
      return this.plus;
    }

    private void SetPlus(string value)
    {
      this.plus = value;
    }

    internal string GetMinus()
    {
      return this.minus;
    }

    private void SetMinus(string value)
    {
      this.minus = value;
    }

    internal string GetMultiply()
    {
      return this.multiply;
    }

    private void SetMultiply(string value)
    {
      this.multiply = value;
    }

    internal string GetDivide()
    {
      return this.divide;
    }

    private void SetDivide(string value)
    {
      this.divide = value;
    }

    internal string GetConcat()
    {
      return this.concat;
    }

    private void SetConcat(string value)
    {
      this.concat = value;
    }

    internal string GetAssign()
    {
      return this.assign;
    }

    private void SetAssign(string value)
    {
      this.assign = value;
    }

    /// <summary>
    /// Both separators return the comma string, so they follow pretty printing: ", " when it is on
    /// and "," when it is off.
    /// </summary>
    internal string ArgumentSeparator()
    {
      return this.GetComma();
    }

    internal string GetPhysicalParametersDelimiter()
    {
      return this.GetComma();
    }

    /// <summary>
    /// Joins a string literal to the expression beside it.
    /// </summary>
    internal string StringPrefix()
    {
      // Gives the concatenation operator, " || " or "||" depending on pretty printing.
      return this.GetConcat();
    }

    public void EnableAll()
    {
      this.SetAll(true);
    }

    public void DisableAll()
    {
      this.SetAll(false);
    }

    /// <summary>
    /// Besides the three plain flags, the pretty-print step resets every operator string.
    /// DisableAll therefore leaves compact forms such as "&lt;&gt;" and "||" along with all flags
    /// false.
    /// </summary>
    private void SetAll(bool value)
    {
      this.SetIsEnabled(value);
      this.ApplyPrettyPrint(value);
      this.SetUseAliases(value);
      this.SetMultilineStatements(value);
    }
  }
}
