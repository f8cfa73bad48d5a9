using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations
{
    public partial class AddPrisonFacilities : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "DocumentFacilities");

            migrationBuilder.DropTable(
                name: "PrisonFacilityMonthlyCounts");

            migrationBuilder.DropTable(
                name: "PrisonInmates");

            migrationBuilder.DropTable(
                name: "PrisonFacilityAssignments");

            migrationBuilder.DropTable(
                name: "ExternalPublishers");

            migrationBuilder.DropTable(
                name: "PrisonFacilities");
        }
    }
}
