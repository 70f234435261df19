/*
 * What a data provider's package needs from its add-in: being started with the package as service
 * provider, the menu command service and the command set the add-in's commands belong to.
 */
using System;
using System.ComponentModel.Design;

namespace Devart.Common.Addin
{
  public abstract class AddinBase
  {
    public abstract void Initialize(IServiceProvider serviceProvider, IMenuCommandService commandService, Guid commandSet);
  }
}
