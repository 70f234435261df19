namespace Devart.Common.Entity.Migrations
{
	/// <summary>
	/// Base for the named definitions; each one starts out enabled.
	/// </summary>
	internal abstract class NamedOperationBase
	{
		private string name;

		private bool isEnabled;

		protected NamedOperationBase()
		{
			this.IsEnabled = true;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool IsEnabled
		{
			get { return this.isEnabled; }
			// The private setter means IsEnabled stays true after construction unless this class
			// changes it.
			private set { this.isEnabled = value; }
		}
	

		/// <summary>
		/// Read by the migrations builder: GetName() the name, GetIsEnabled() whether the name is the
		/// generated one.
		/// </summary>
		public string GetName()
		{
			return this.Name;
		}

		public bool GetIsEnabled()
		{
			return this.IsEnabled;
		}
	}
}
