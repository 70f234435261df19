/*
 * Holds two fixed provider identifiers, one as a Guid and one as a string constant.
 */
using System;
using System.ComponentModel.Design;

namespace Devart.Data.DB2.Vs
{
    internal static class ProviderIdentifiers
    {
        public static readonly Guid ProviderGuid = new Guid("B1F7BED7-49C5-417E-9F25-998D4365E63F");
        public const string ProviderId = "083DEC05-561E-4C73-AE3A-3304C3FB4E8E";
    }
}
