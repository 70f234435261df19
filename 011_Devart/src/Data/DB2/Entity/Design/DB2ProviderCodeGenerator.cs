using System;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace Devart.Data.DB2.Entity.Design {
	internal class DB2ProviderCodeGenerator : IScaffoldingProviderCodeGenerator {
		/// <summary>
		/// Only C# gets a call; other languages get null.
		/// </summary>
		public string GenerateUseProvider( string connectionString, string language ) {
			if (language == "CSharp") {
				// Quotes are doubled for a verbatim string literal, but no '@' is emitted, so the
				// text relies on the connection string holding no quotes.
				return ".UseDB2(\"" + connectionString.Replace("\"", "\"\"") + "\")";
			}
			return null;
		}
	}
}
