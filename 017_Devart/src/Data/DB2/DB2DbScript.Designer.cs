namespace Devart.Data.DB2
{
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;

  using System.IO;
  using System.Text;
  using global::Devart.Common;
  using global::Devart.Data.DB2.Devart.Data.Keywords;

	#region DB2Script

  [global::Devart.Common.LocalizedDescription("DbScript_Description")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.DB2.Design.DB2ScriptDesigner, Devart.Data.DB2.Design")]
  [DesignerSerializer("Devart.Data.DB2.Design.DB2ScriptSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public partial class DB2Script : DbScript
  {
		#region Initialization
		public DB2Script() : this((string)null, null) { }

		public DB2Script(string scriptText) : this(scriptText, null) { }

		public DB2Script(string scriptText, DB2Connection connection) :
		  base(new Lexer(scriptText, KeywordTable.QuoteCharTable, KeywordTable.Keywords, LexerOptions.ReplaceComments | LexerOptions.ReplaceDelimitedIdentifiers)) {
			SetDB2Connection(connection);
			SetScriptText(scriptText);
		}

		public DB2Script(Stream scriptStream) : this(scriptStream, null) {}

		public DB2Script(TextReader scriptReader) : this(scriptReader, null) {}

		public DB2Script(Stream scriptStream, DB2Connection connection) :
		  base(new Lexer(new StreamReader(scriptStream, System.Text.Encoding.Default), KeywordTable.QuoteCharTable,
			KeywordTable.Keywords, LexerOptions.ReplaceComments | LexerOptions.ReplaceDelimitedIdentifiers)) {
			SetDB2Connection(connection);
		}

		public DB2Script(TextReader scriptReader, DB2Connection connection) :
		  base(new Lexer(scriptReader, KeywordTable.QuoteCharTable, KeywordTable.Keywords, LexerOptions.ReplaceComments | LexerOptions.ReplaceDelimitedIdentifiers)) {
			SetDB2Connection(connection);
		}
		#endregion

		#region Connection

		protected override void OnConnectionChanged() {
			if (!timeoutOverridden && DB2Connection() != null) {
				DB2ConnectionStringBuilder options = DB2Connection().GetConnectionOptions() as DB2ConnectionStringBuilder;
				if (options != null) {
					SetCommandTimeout(options.GetDefaultCommandTimeout());
					timeoutOverridden = false;
				}
			}
		}

		public DB2Connection DB2Connection() {
			return (DB2Connection)Connection;
		}

		public void SetDB2Connection(DB2Connection connection) {
			SetConnection(connection);
		}

		#endregion

		#region DB2 Scripting

		public override string ScriptText {
			get { return base.ScriptText; }
		}

		public override void SetScriptText(string value) {
			base.SetScriptText(value);
		}

		protected override int DefaultCommandTimeout() {
			if (DB2Connection() != null && DB2Connection().GetConnectionOptions() != null)
				return ((DB2ConnectionStringBuilder)DB2Connection().GetConnectionOptions()).GetDefaultCommandTimeout();
			return base.DefaultCommandTimeout();
		}

		#endregion //DB2 Scripting
	}
	#endregion
}
