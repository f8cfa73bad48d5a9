/*
 * An Entity Framework Core migration that adds prison records to the schema: it renames
 * TerritorySet to Territory, gives each territory a PropertyType, and creates a Prison table under
 * Territory and a PrisonPament table under Prison. It also seeds the permission category and code
 * for editing them. Down undoes every step in reverse order, so each table is dropped only after
 * anything that references it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations;

[DbContext(typeof(CdmDbContext))]
[Migration("20261028152213_AddPrisonFacilities")]
public partial class AddPrisonFacilities : Migration
{
    /// <summary>
    /// Runs the rename before any other step, because the later PropertyType column and the Prison
    /// foreign key both name the table as Territory.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.RenameTable(
            name: "TerritorySet",
            newName: "Territory");

        // The column is non-nullable, so existing territory rows are filled with "Generic" when
        // the column is added.
        migrationBuilder.AddColumn<string>(
            name: "PropertyType",
            table: "Territory",
            type: "TEXT",
            maxLength: 50,
            nullable: false,
            defaultValue: "Generic");

        // The Sqlite:Autoincrement annotation on Id emits SQLite AUTOINCREMENT, so Ids of deleted
        // prisons are not handed out again.
        migrationBuilder.CreateTable(
            name: "Prison",
            columns: table => new
            {
                Id = table.Column<long>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                TerritoryId = table.Column<long>(type: "INTEGER", nullable: false),
                Code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                OfficerContactName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                OfficerPhone = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                OfficerEmail = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                Website = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                Social = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                CoverageAreaCardId = table.Column<long>(type: "INTEGER", nullable: true),
                AccessNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                ParkingNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                Storage = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                Approach = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                Traffic = table.Column<string>(type: "TEXT"),
                NextVisit = table.Column<string>(type: "TEXT"),
                Recordkeeping = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                OerForeignNotes = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                PreacherPanelNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                BaptismRequirementsNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                Gender = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Prison", x => x.Id);
                // Restrict stops a Card row from being deleted while any prison still points at it
                // through CoverageAreaCardId. A prison with a null CoverageAreaCardId has no link
                // to check.
                table.ForeignKey(
                    name: "FK_Prison_CoverageArea_CoverageAreaCardId",
                    column: x => x.CoverageAreaCardId,
                    principalTable: "Card",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                // Cascade means deleting a territory also deletes its prisons, and through the
                // PrisonPament foreign key their PrisonPament rows too.
                table.ForeignKey(
                    name: "FK_Prison_Territory_TerritoryId",
                    column: x => x.TerritoryId,
                    principalTable: "Territory",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Created after Prison because its PrisonId foreign key points at Prison.Id.
        migrationBuilder.CreateTable(
            name: "PrisonPament",
            columns: table => new
            {
                Id = table.Column<long>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PrisonId = table.Column<long>(type: "INTEGER", nullable: false),
                VisitIntervalWeeksMin = table.Column<int>(type: "INTEGER", nullable: true),
                VisitIntervalWeeksMax = table.Column<int>(type: "INTEGER", nullable: true),
                PreferredPublishers = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                DayOfWeek = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                Times = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                EntryProcessNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                SecurityNotes = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_PrisonPament", x => x.Id);
                // Cascade removes the PrisonPament row together with its prison.
                table.ForeignKey(
                    name: "FK_PrisonPament_Prison_PrisonId",
                    column: x => x.PrisonId,
                    principalTable: "Prison",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // The category row goes in before the permission code row that names it through
        // CategoryCode.
        migrationBuilder.InsertData(
            table: "PermissionCategory",
            columns: new[] { "Code", "DisplayName" },
            values: new object[,]
            {
                { "PrisonPament", "Prison / Pament" }
            });

        // Id 108 is given explicitly rather than generated, so Down can delete this row by that
        // key.
        migrationBuilder.InsertData(
            table: "PermissionCode",
            columns: new[] { "Id", "Code", "CategoryCode", "Criticality", "Description", "DisplayName", "Environment" },
            values: new object[,]
            {
                { 108, "prison_pament.edit", "PrisonPament", 1, "Create, rename, delete, and modify prisons and visit schedule.", "Edit Prison / Pament", null }
            });

        migrationBuilder.CreateIndex(
            name: "IX_Prison_CoverageAreaCardId",
            table: "Prison",
            column: "CoverageAreaCardId");

        // Not unique, so one territory can hold many prisons.
        migrationBuilder.CreateIndex(
            name: "IX_Prison_TerritoryId",
            table: "Prison",
            column: "TerritoryId");

        // Marked unique, so each prison has at most one PrisonPament row; inserting a second row
        // with the same PrisonId fails.
        migrationBuilder.CreateIndex(
            name: "IX_PrisonPament_PrisonId",
            table: "PrisonPament",
            column: "PrisonId",
            unique: true);
    }

    /// <summary>
    /// Reverses Up step by step in the opposite order: seeded rows first, then the tables, then the
    /// Territory changes.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Deleted before the category it names, mirroring the insert order in Up.
        migrationBuilder.DeleteData(
            table: "PermissionCode",
            keyColumn: "Id",
            keyValue: 108);

        migrationBuilder.DeleteData(
            table: "PermissionCategory",
            keyColumn: "Code",
            keyValue: "PrisonPament");

        // Dropped before Prison because its foreign key refers to Prison.
        migrationBuilder.DropTable(
            name: "PrisonPament");

        // Dropped before the Territory changes are undone, since its TerritoryId foreign key names
        // the Territory table.
        migrationBuilder.DropTable(
            name: "Prison");

        // Every territory's PropertyType value is lost here; running Up again resets all rows to
        // "Generic".
        migrationBuilder.DropColumn(
            name: "PropertyType",
            table: "Territory");

        // Runs last, restoring the old table name only after nothing left in this migration refers
        // to Territory.
        migrationBuilder.RenameTable(
            name: "Territory",
            newName: "TerritorySet");
    }
}
