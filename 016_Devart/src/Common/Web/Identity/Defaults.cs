#if !LIGHTSWITCH_VS || EntityFramework
#pragma warning disable 1591

namespace Devart.Common.Web.Identity
{
	// default versions for string keys only
	public class IdentityUser : IdentityUser<string>
	{
		public IdentityUser() { }

		public IdentityUser(string userName) : base(userName)
		{ }

		protected override string CreateKey()
		{
			return System.Guid.NewGuid().ToString();
		}
	}

	public class IdentityRole : IdentityRole<string>
	{
		public IdentityRole()
		{ }

		public IdentityRole(string name) : base(name)
		{ }

		protected override string CreateKey()
		{
			return System.Guid.NewGuid().ToString();
		}
	}
}

#pragma warning restore 1591
#endif
