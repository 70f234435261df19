/*
 * Base data classes for identity users and roles keyed by a generic TKey. Each parameterless
 * constructor sets Id from the abstract CreateKey, and the name-taking constructors chain to it,
 * so every new object has its key before its name is set. CreateKey runs before the derived
 * constructor body, so it must not use state that body sets. Clone uses MemberwiseClone, which
 * makes a shallow copy in which a reference-type TKey is shared.
 */
using System;
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
	#region Data Model

	public abstract class IdentityUser<TKey> : IUser<TKey>, ICloneable
	{
		#region Constructors

		public IdentityUser()
		{
			this.Id = CreateKey();
		}

		public IdentityUser(string userName) : this()
		{
			this.UserName = userName;
		}

		#endregion Constructors

		#region Abstract methods

		protected abstract TKey CreateKey();

		#endregion

		#region IUser members

		public TKey Id { get; set; }

		public string UserName { get; set; }

		public string PasswordHash { get; set; }

		public string SecurityStamp { get; set; }

		public string Email { get; set; }

		public bool EmailConfirmed { get; set; }

		public string PhoneNumber { get; set; }

		public bool PhoneNumberConfirmed { get; set; }

		public bool TwoFactorEnabled { get; set; }

		public DateTime? LockoutEndDateUtc { get; set; }

		public bool LockoutEnabled { get; set; }

		public int AccessFailedCount { get; set; }

		#endregion IUser members

		#region ICloneable members

		object ICloneable.Clone()
		{
			return this.MemberwiseClone();
		}
		#endregion ICloneable members
	}

	public abstract class IdentityRole<TKey> : IRole<TKey>, ICloneable
	{
		#region Constructors

		public IdentityRole()
		{
			this.Id = CreateKey();
		}

		public IdentityRole(string name) : this()
		{
			this.Name = name;
		}

		#endregion Constructors

		#region Abstract methods

		protected abstract TKey CreateKey();

		#endregion

		#region IRole members

		public TKey Id { get; set; }

		public string Name { get; set; }

		#endregion IRole members

		#region ICloneable members

		object ICloneable.Clone()
		{
			return this.MemberwiseClone();
		}
		#endregion ICloneable members
	}

	#endregion Data Model
}
