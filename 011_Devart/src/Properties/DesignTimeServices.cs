/* Names the provider's design-time services for the EF Core tools. */
using Microsoft.EntityFrameworkCore.Design;

[assembly: DesignTimeProviderServices("Devart.Data.DB2.Entity.Design.DB2DesignTimeServices")]
