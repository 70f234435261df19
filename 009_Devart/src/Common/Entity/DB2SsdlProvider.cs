/*
 * Declares ValueMode, whose zero member Always is its default, and IEntityDescriptor, which adds
 * name, key, hidden and comment members to IEntityProperties.
 */
using System.Data.Metadata.Edm;
using System.Data.SqlTypes;
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal enum ValueMode
  {
    Always = 0,
    Never = 1,
    OnDemand = 2,
    EditingOnly = 3,
  }

  internal interface IEntityDescriptor : IEntityProperties
  {
    string Name { get; set; }

    string Key { get; set; }

    bool IsHidden { get; set; }

    string Comment { get; set; }
  }
}
