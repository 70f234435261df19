/*
 * Holds two script-generation switches, quoting names and emitting schema names, each exposed
 * through a getter and setter pair.
 */
namespace Devart.Common.Entity
{
	internal class GeneratorOptions
	{
		private bool quoteNames;
		private bool emitSchemaNames;

		/// <summary>
		/// Both switches start on, so a new instance quotes names and emits schema names until a
		/// setter turns them off.
		/// </summary>
		public GeneratorOptions()
		{
			this.SetQuoteNames(true);
			this.SetEmitSchemaNames(true);
		}

		public bool GetQuoteNames()
		{
			return this.quoteNames;
		}

		public void SetQuoteNames(bool value)
		{
			this.quoteNames = value;
		}

		public bool GetEmitSchemaNames()
		{
			return this.emitSchemaNames;
		}

		public void SetEmitSchemaNames(bool value)
		{
			this.emitSchemaNames = value;
		}
	}
}
