using Microsoft.EntityFrameworkCore.Migrations;

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations;

/// <inheritdoc />
public partial class InitialCreate : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Tables are dropped in reverse dependency order. Tables that may hold references to
        // others go first. The card, outsider, group, publisher and service-year tables come last,
        // so no remaining table can still point at a dropped one. Keep this order when adding
        // tables.
        migrationBuilder.DropTable(
            name: "CircuitOverseer");

        migrationBuilder.DropTable(
            name: "ContactEmails");

        migrationBuilder.DropTable(
            name: "ContactPhones");

        migrationBuilder.DropTable(
            name: "EmergencyContacts");

        migrationBuilder.DropTable(
            name: "InactiveGroupAssignments");

        migrationBuilder.DropTable(
            name: "InactiveMonthlyRecords");

        migrationBuilder.DropTable(
            name: "MeetingAttendance");

        migrationBuilder.DropTable(
            name: "MonthlyAttendanceOverrides");

        migrationBuilder.DropTable(
            name: "MonthlyRecords");

        migrationBuilder.DropTable(
            name: "OutsiderContactPeriods");

        migrationBuilder.DropTable(
            name: "PioneerAnalyses");

        migrationBuilder.DropTable(
            name: "Settings");

        migrationBuilder.DropTable(
            name: "InactiveCards");

        migrationBuilder.DropTable(
            name: "ServiceYearCards");

        migrationBuilder.DropTable(
            name: "Outsiders");

        migrationBuilder.DropTable(
            name: "ServiceGroups");

        migrationBuilder.DropTable(
            name: "Publishers");

        // ServiceYears is dropped last because the other tables in this list may reference it.
        migrationBuilder.DropTable(
            name: "ServiceYears");
    }
}
