/*
 * Holds the SQL text formatting choices: whether names are schema-qualified, whether identifiers
 * are quoted, whether aliases are used, and whether operators and the comma separator carry
 * surrounding spaces. The constructor calls EnableAll, so a new instance starts with every flag on
 * and all operator strings in their spaced form. Operator strings have only private setters and
 * are rewritten together by SetSpacedOperators. Callers can therefore switch between spaced and
 * compact forms only through that method, EnableAll or DisableAll.
 */
namespace Devart.Common.Entity
{
  internal class SqlFormattingOptions
  {
    #region Fields

    /// <summary>
    /// These flags start false, but the constructor turns all of them on.
    /// </summary>
    private bool _spacedOperators = false;
    private bool _schemaQualified = false;
    private bool _quotedIdentifiers = false;
    private bool _aliasesEnabled = false;

    // Parameters format
    private string _paramsSeparator;

    // Operators format
    private string _assignOperator;
    private string _equalsOperator;
    private string _notEqualsOperator;
    private string _greaterThanOperator;
    private string _greaterThanOrEqualsOperator;
    private string _lessThanOperator;
    private string _lessThanOrEqualsOperator;
    private string _addOperator;
    private string _subtractOperator;
    private string _multiplyOperator;
    private string _divideOperator;
    private string _concatenateOperator;

    #endregion Fields

    #region Constructors

    public SqlFormattingOptions() {
      EnableAll();
    }

    #endregion Constructors

    #region Methods

    public bool GetSchemaQualified() {
      return _schemaQualified;
    }

    public void SetSchemaQualified(bool value) {
      _schemaQualified = value;
    }

    public bool GetSpacedOperators() {
      return _spacedOperators;
    }

    /// <summary>
    /// Rewrites every operator string and the comma separator from the flag, so none of them can be
    /// set on its own. Example: true gives " = ", " &lt;&gt; " and ", ", while false gives "=",
    /// "&lt;&gt;" and ",". Assignment uses ":=" and concatenation "||" in both forms.
    /// </summary>
    public void SetSpacedOperators(bool value) {
      _spacedOperators = value;
      SetCommaSeparator(_spacedOperators ? ", " : ",");
      SetEqualsOperator(_spacedOperators ? " = " : "=");
      SetNotEqualsOperator(_spacedOperators ? " <> " : "<>");
      SetGreaterOperator(_spacedOperators ? " > " : ">");
      SetGreaterOrEqualOperator(_spacedOperators ? " >= " : ">=");
      SetLessOperator(_spacedOperators ? " < " : "<");
      SetLessOrEqualOperator(_spacedOperators ? " <= " : "<=");
      SetPlusOperator(_spacedOperators ? " + " : "+");
      SetMinusOperator(_spacedOperators ? " - " : "-");
      SetMultiplyOperator(_spacedOperators ? " * " : "*");
      SetDivideOperator(_spacedOperators ? " / " : "/");
      SetConcatOperator(_spacedOperators ? " || " : "||");
      SetAssignOperator(_spacedOperators ? " := " : ":=");
    }

    public bool GetQuotedIdentifiers() {
      return _quotedIdentifiers;
    }

    public void SetQuotedIdentifiers(bool value) {
      _quotedIdentifiers = value;
    }

    public bool GetAliasesEnabled() {
      return _aliasesEnabled;
    }

    public void SetAliasesEnabled(bool value) {
      _aliasesEnabled = value;
    }

    /// <summary>
    /// True only when schema qualification and identifier quoting are both on.
    /// </summary>
    internal bool IsSchemaQualifiedAndQuoted()
    {
      return GetSchemaQualified() && GetQuotedIdentifiers();
    }

    internal string GetCommaSeparator() {
      return _paramsSeparator;
    }

    private void SetCommaSeparator(string value) {
      _paramsSeparator = value;
    }

    internal string GetEqualsOperator() {
      return _equalsOperator;
    }

    private void SetEqualsOperator(string value) {
      _equalsOperator = value;
    }

    internal string GetNotEqualsOperator() {
      return _notEqualsOperator;
    }

    private void SetNotEqualsOperator(string value) {
      _notEqualsOperator = value;
    }

    internal string GetGreaterOperator() {
      return _greaterThanOperator;
    }

    private void SetGreaterOperator(string value) {
      _greaterThanOperator = value;
    }

    internal string GetGreaterOrEqualOperator() {
      return _greaterThanOrEqualsOperator;
    }

    private void SetGreaterOrEqualOperator(string value) {
      _greaterThanOrEqualsOperator = value;
    }

    internal string GetLessOperator() {
      return _lessThanOperator;
    }

    private void SetLessOperator(string value) {
      _lessThanOperator = value;
    }

    internal string GetLessOrEqualOperator() {
      return _lessThanOrEqualsOperator;
    }

    private void SetLessOrEqualOperator(string value) {
      _lessThanOrEqualsOperator = value;
    }

    internal string GetPlusOperator() {
      return _addOperator;
    }

    private void SetPlusOperator(string value) {
      _addOperator = value;
    }

    internal string GetMinusOperator() {
      return _subtractOperator;
    }

    private void SetMinusOperator(string value) {
      _subtractOperator = value;
    }

    internal string GetMultiplyOperator() {
      return _multiplyOperator;
    }

    private void SetMultiplyOperator(string value) {
      _multiplyOperator = value;
    }

    internal string GetDivideOperator() {
      return _divideOperator;
    }

    private void SetDivideOperator(string value) {
      _divideOperator = value;
    }

    internal string GetConcatOperator() {
      return _concatenateOperator;
    }

    private void SetConcatOperator(string value) {
      _concatenateOperator = value;
    }

    internal string GetAssignOperator() {
      return _assignOperator;
    }

    private void SetAssignOperator(string value) {
      _assignOperator = value;
    }

    /// <summary>
    /// Turns every flag on, including spaced operators.
    /// </summary>
    public void EnableAll() {
      SetAll(true);
    }

    public void DisableAll() {
      SetAll(false);
    }

    /// <summary>
    /// Applies one value to all four flags; SetSpacedOperators also refreshes the operator strings.
    /// </summary>
    private void SetAll(bool value) {
      SetSchemaQualified(value);
      SetSpacedOperators(value);
      SetQuotedIdentifiers(value);
      SetAliasesEnabled(value);
    }

    #endregion Methods
  }
}
