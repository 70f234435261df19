/*
 * Flag bits for wizard steps that can be combined; each member is a distinct power of two.
 */
using System;

namespace Devart.Common.Wizards
{
	[Flags]
	internal enum WizardFlags
	{
		Connection2 = 1,
		Tables = 2,
		Columns = 4,
		Keys = 8,
		Preview = 16,
		Update = 32,
		Advanced = 64
	}
}
