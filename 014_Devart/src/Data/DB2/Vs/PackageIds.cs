/*
 * Identifiers of the DB2 package: its package GUID (also the command set of its commands).
 */
using System;

namespace Devart.Data.DB2.Vs
{
  internal static class PackageIds
  {
    public static readonly Guid guidDB2DataProviderPackagePkg = new Guid(ProviderIdentifiers.ProviderId);
  }
}
