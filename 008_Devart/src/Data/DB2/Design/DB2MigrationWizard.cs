/*
 * The DB2 migration wizard: the providers it migrates from (ODBC, OLE DB, SqlClient and IBM's DB2
 * client), its welcome texts, and the converter that rewrites their type names, namespaces and
 * enum members into this provider's.
 */
using System;
using System.Collections;
using Devart.Common.Wizards;

namespace Devart.Data.DB2.Wizards
{
  /// <summary>
  /// Migration wizard for DB2; application is the IDE's DTE object.
  /// </summary>
  internal class DB2MigrationWizard : MigrationWizard
  {
    private Hashtable providerNames;

    public DB2MigrationWizard(object application)
    {
      Dte = application as EnvDTE._DTE;
      SetProvider(WizardFlags.Update);
    }

    public override string WizardTitle
    {
      get { return "dotConnect for DB2 Migration Wizard"; }
    }

    public override Hashtable ProviderNames
    {
      get
      {
        if (providerNames == null) {
          providerNames = new Hashtable();
          providerNames.Add(WizardFlags.Connection2, "ODBC .NET Data Provider");
          providerNames.Add(WizardFlags.Tables, "OLE DB .NET Data Provider");
          providerNames.Add(WizardFlags.Update, "SqlClient Data Provider");
          providerNames.Add(WizardFlags.Advanced, "IBM DB2 .NET Data Provider");
        }
        return providerNames;
      }
    }

    public override string WelcomeTitle
    {
      get { return "Welcome to dotConnect for DB2 Migration Wizard"; }
    }

    public override string WelcomeDescription
    {
      get { return "This wizard will help you to migrate your project to dotConnect for DB2 from other data providers."; }
    }

    protected override string ProviderAssemblyName
    {
      get { return "Devart.Data.DB2"; }
    }

    protected override ProviderConverterBase CreateConverter(WizardFlags provider)
    {
      return new DB2ProviderConverter(provider);
    }
  }

  /// <summary>
  /// Maps the source providers' classes to the DB2 classes of the same role; names without a
  /// counterpart stay as they are.
  /// </summary>
  internal class DB2ProviderConverter : ProviderConverterBase
  {
    private static readonly string[] roles = {
      "Connection", "Command", "Parameter", "ConnectionStringBuilder", "CommandBuilder",
      "DataAdapter", "DataReader", "Transaction"
    };

    public DB2ProviderConverter(WizardFlags option)
      : base(option)
    {
    }

    protected override string GetReplacementNamespace
    {
      get { return "Devart.Data.DB2"; }
    }

    protected override void LoadTypeMap()
    {
      foreach (string prefix in new string[] { "Odbc", "OleDb", "Sql", "DB2" })
        foreach (string role in roles)
          typeMap[prefix + role] = "DB2" + role;
      typeMap["OdbcFactory"] = "DB2ProviderFactory";
      typeMap["OleDbFactory"] = "DB2ProviderFactory";
      typeMap["SqlClientFactory"] = "DB2ProviderFactory";
      typeMap["DB2Factory"] = "DB2ProviderFactory";
      typeMap["OdbcType"] = "DB2Type";
      typeMap["OleDbType"] = "DB2Type";
      typeMap["DB2Type"] = "DB2Type";
      typeMap["SqlDbType"] = "DB2Type";
    }

    /// <summary>
    /// Type members of the source enums whose DB2 member has another name.
    /// </summary>
    protected override void LoadMemberMap()
    {
      memberMap["Int"] = "Integer";
      memberMap["Integer"] = "Integer";
      memberMap["TinyInt"] = "SmallInt";
      memberMap["Bit"] = "SmallInt";
      memberMap["Boolean"] = "SmallInt";
      memberMap["NChar"] = "Graphic";
      memberMap["NVarChar"] = "VarGraphic";
      memberMap["VarWChar"] = "VarGraphic";
      memberMap["WChar"] = "Graphic";
      memberMap["Text"] = "Clob";
      memberMap["NText"] = "DbClob";
      memberMap["Image"] = "Blob";
      memberMap["DateTime"] = "Timestamp";
      memberMap["DBTimeStamp"] = "Timestamp";
      memberMap["DBDate"] = "Date";
      memberMap["DBTime"] = "Time";
      memberMap["Single"] = "Real";
    }
  }
}
