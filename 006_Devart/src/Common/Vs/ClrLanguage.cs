/*
 * Identifies a CLR source language; Undefined (0) is the default value.
 */
namespace Devart.Common.Vs
{
	public enum ClrLanguage
	{
		Undefined = 0,
		CSharp = 1,
		Vb = 2
	}
}
