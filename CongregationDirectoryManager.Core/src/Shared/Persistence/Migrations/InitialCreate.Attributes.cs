/*
 * Attributes bind this migration to CdmDbContext and give it the identifier EF Core uses for
 * ordering and history.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations;

[DbContext(typeof(CdmDbContext))]
[Migration("20260623160014_InitialCreate")]
public partial class InitialCreate : Migration
{
    /// <summary>
    /// EF Core instantiates migrations through this parameterless constructor.
    /// </summary>
    public InitialCreate()
    {
    }
}
