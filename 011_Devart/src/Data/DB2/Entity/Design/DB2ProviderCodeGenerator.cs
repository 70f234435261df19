using System;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace Devart.Data.DB2.Entity.Design {
	internal class DB2ProviderCodeGenerator : IScaffoldingProviderCodeGenerator {
		/// <summary>
		/// Only C# gets a call; other languages get null.
		/// </summary>
		public string GenerateUseProvider( string connectionString, string language ) {
			if (language == "CSharp") {
				// Backslashes and quotes are escaped for a regular string literal.
				return ".UseDB2(\"" + connectionString.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
			}
			return null;
		}
	}
}
