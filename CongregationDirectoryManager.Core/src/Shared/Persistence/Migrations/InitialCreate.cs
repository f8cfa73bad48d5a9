/*
 * Builds and tears down the directory's whole SQLite schema in one Entity Framework Core
 * migration. Up creates every table with its primary and foreign keys, parents before children,
 * and only then adds the indexes, once every table they name exists. Down drops the same tables,
 * each child before the table it references. The declared delete rules shape deletes: removing a
 * publisher cascades to its contact rows, cards, analyses and monthly records, while a service
 * year cannot be removed while attendance, groups, analyses, assignments or cards still point at
 * it. Up and Down must list the same tables, or a rollback leaves a table behind or fails.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations;

/// <inheritdoc />
public partial class InitialCreate : Migration
{
    /// <summary>
    /// Creates the tables that Down drops, referenced tables before the tables that point at them.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Has no foreign keys, so it can be created first. Unlike every other integer key here,
        // its Id has no Sqlite:Autoincrement annotation, so the table is created without the
        // AUTOINCREMENT keyword; SQLite still uses an INTEGER primary key as the table's rowid.
        migrationBuilder.CreateTable(
            name: "CircuitOverseer",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false),
                Name = table.Column<string>(type: "TEXT", nullable: true),
                Phone = table.Column<string>(type: "TEXT", nullable: true),
                Email = table.Column<string>(type: "TEXT", nullable: true),
                Address = table.Column<string>(type: "TEXT", nullable: true),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_CircuitOverseer", x => x.Id);
            });

        // Outsiders has both a RemovalDate and the IsDeleted/DeletedAtUtc pair. The schema applies
        // no filter on IsDeleted, so a soft-deleted outsider stays in the table and its
        // OutsiderContactPeriods rows keep pointing at it. Only FullName is required among the
        // descriptive columns.
        migrationBuilder.CreateTable(
            name: "Outsiders",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                FullName = table.Column<string>(type: "TEXT", nullable: false),
                RemovalDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                Notes = table.Column<string>(type: "TEXT", nullable: true),
                ContactInfo = table.Column<string>(type: "TEXT", nullable: true),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Outsiders", x => x.Id);
            });

        // Publishers is the parent of most tables below. IdentityHash, DisplayName and Address are
        // NOT NULL while PersonName is optional, so an insert without an address fails here.
        // DateOfBirth and DateOfBaptism are declared as string columns rather than DateOnly, so
        // the text is stored as given, with no date conversion. Gender is a nullable integer.
        migrationBuilder.CreateTable(
            name: "Publishers",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PersonName = table.Column<string>(type: "TEXT", nullable: true),
                IdentityHash = table.Column<string>(type: "TEXT", nullable: false),
                DisplayName = table.Column<string>(type: "TEXT", nullable: false),
                DateOfBirth = table.Column<string>(type: "TEXT", nullable: true),
                DateOfBaptism = table.Column<string>(type: "TEXT", nullable: true),
                Gender = table.Column<int>(type: "INTEGER", nullable: true),
                Address = table.Column<string>(type: "TEXT", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Publishers", x => x.Id);
            });

        // Six tables reference ServiceYears, all with Restrict, so a year can be dropped from the
        // data only after its dependents are gone. The meeting days are nullable integers and the
        // times are text. The January columns form a second, independent day and time pair for
        // each meeting, so a year can hold two schedules. This table has CreatedAtUtc but no
        // UpdatedAtUtc.
        migrationBuilder.CreateTable(
            name: "ServiceYears",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Year = table.Column<int>(type: "INTEGER", nullable: false),
                Origin = table.Column<int>(type: "INTEGER", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                MidweekMeetingDay = table.Column<int>(type: "INTEGER", nullable: true),
                MidweekMeetingTime = table.Column<string>(type: "TEXT", nullable: true),
                WeekendMeetingDay = table.Column<int>(type: "INTEGER", nullable: true),
                WeekendMeetingTime = table.Column<string>(type: "TEXT", nullable: true),
                JanuaryMidweekMeetingDay = table.Column<int>(type: "INTEGER", nullable: true),
                JanuaryMidweekMeetingTime = table.Column<string>(type: "TEXT", nullable: true),
                JanuaryWeekendMeetingDay = table.Column<int>(type: "INTEGER", nullable: true),
                JanuaryWeekendMeetingTime = table.Column<string>(type: "TEXT", nullable: true),
                IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ServiceYears", x => x.Id);
            });

        // Settings is keyed by its string Key, not by an integer Id, so each key exists at most
        // once. Inserting the same Key twice fails on PK_Settings, and a null Value is allowed.
        migrationBuilder.CreateTable(
            name: "Settings",
            columns: table => new
            {
                Key = table.Column<string>(type: "TEXT", nullable: false),
                Value = table.Column<string>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Settings", x => x.Key);
            });

        // ContactEmails, ContactPhones and EmergencyContacts have the same shape: many rows per
        // publisher, each with a required value. They are created after Publishers so their
        // foreign keys have a table to point at.
        migrationBuilder.CreateTable(
            name: "ContactEmails",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                Value = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ContactEmails", x => x.Id);
                // Declared ON DELETE CASCADE: deleting a publisher also deletes every email row
                // with that PublisherId. Code that removes a publisher therefore doesn't have to
                // clear these rows first.
                table.ForeignKey(
                    name: "FK_ContactEmails_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        migrationBuilder.CreateTable(
            name: "ContactPhones",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                Value = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ContactPhones", x => x.Id);
                // Same cascade as the email rows: the phone rows go away together with their
                // publisher.
                table.ForeignKey(
                    name: "FK_ContactPhones_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // EmergencyContacts needs both Name and Phone (NOT NULL), so a contact with only one of
        // them cannot be stored.
        migrationBuilder.CreateTable(
            name: "EmergencyContacts",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                Name = table.Column<string>(type: "TEXT", nullable: false),
                Phone = table.Column<string>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_EmergencyContacts", x => x.Id);
                table.ForeignKey(
                    name: "FK_EmergencyContacts_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // InactiveCards later gets a unique index on PublisherId, which allows at most one
        // inactive card per publisher. OriginalYear is a plain nullable integer, not a reference
        // to ServiceYears. Appointments and FormVersion are required integers.
        migrationBuilder.CreateTable(
            name: "InactiveCards",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                OriginalYear = table.Column<int>(type: "INTEGER", nullable: true),
                Hope = table.Column<int>(type: "INTEGER", nullable: true),
                Appointments = table.Column<int>(type: "INTEGER", nullable: false),
                TotalRemarks = table.Column<string>(type: "TEXT", nullable: true),
                FormVersion = table.Column<int>(type: "INTEGER", nullable: false),
                SourcePdfPath = table.Column<string>(type: "TEXT", nullable: true),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_InactiveCards", x => x.Id);
                // Cascade from Publishers. Because InactiveMonthlyRecords in turn cascades from
                // this table, deleting a publisher with one card and twelve monthly rows removes
                // all thirteen rows.
                table.ForeignKey(
                    name: "FK_InactiveCards_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // ServiceYear here is a plain integer year with no foreign key, unlike the ServiceYearId
        // columns elsewhere, so it needs no ServiceYears row to exist. A unique index created
        // later allows one row per outsider, year and Period. DeadlineIsManual is required, while
        // Deadline itself may be null.
        migrationBuilder.CreateTable(
            name: "OutsiderContactPeriods",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                OutsiderId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceYear = table.Column<int>(type: "INTEGER", nullable: false),
                Period = table.Column<int>(type: "INTEGER", nullable: false),
                ResponsibleElderPublisherId = table.Column<int>(type: "INTEGER", nullable: true),
                ContactSucceeded = table.Column<bool>(type: "INTEGER", nullable: true),
                ContactDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                AdditionalInfo = table.Column<string>(type: "TEXT", nullable: true),
                Deadline = table.Column<DateOnly>(type: "TEXT", nullable: true),
                DeadlineIsManual = table.Column<bool>(type: "INTEGER", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_OutsiderContactPeriods", x => x.Id);
                // Cascade: deleting an outsider removes all of its contact periods.
                table.ForeignKey(
                    name: "FK_OutsiderContactPeriods_Outsiders_OutsiderId",
                    column: x => x.OutsiderId,
                    principalTable: "Outsiders",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // SetNull rather than Cascade: deleting the publisher named as responsible elder
                // keeps the contact period and sets ResponsibleElderPublisherId to null. That
                // works only because the column is nullable.
                table.ForeignKey(
                    name: "FK_OutsiderContactPeriods_Publishers_ResponsibleElderPublisherId",
                    column: x => x.ResponsibleElderPublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.SetNull);
            });

        // Holds one row per meeting held. Both counts are required integers, and IsCancelled marks
        // a meeting without turning the row into a deletion. The unique index created later keys
        // rows on year, type and date.
        migrationBuilder.CreateTable(
            name: "MeetingAttendance",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                MeetingDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                MeetingType = table.Column<int>(type: "INTEGER", nullable: false),
                OnSiteCount = table.Column<int>(type: "INTEGER", nullable: false),
                OnlineCount = table.Column<int>(type: "INTEGER", nullable: false),
                IsCancelled = table.Column<bool>(type: "INTEGER", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_MeetingAttendance", x => x.Id);
                // Restrict: a service year cannot be deleted while attendance rows still reference
                // it. They must be removed first, or the delete fails.
                table.ForeignKey(
                    name: "FK_MeetingAttendance_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Holds a month's totals (meeting count and total attendance) per year and meeting type. A
        // unique index created later allows one override per year, type and ServiceMonth.
        migrationBuilder.CreateTable(
            name: "MonthlyAttendanceOverrides",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceMonth = table.Column<int>(type: "INTEGER", nullable: false),
                MeetingType = table.Column<int>(type: "INTEGER", nullable: false),
                NumberOfMeetings = table.Column<int>(type: "INTEGER", nullable: false),
                TotalAttendance = table.Column<int>(type: "INTEGER", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_MonthlyAttendanceOverrides", x => x.Id);
                // Restrict, as with MeetingAttendance: the overrides must be removed before their
                // service year can be deleted.
                table.ForeignKey(
                    name: "FK_MonthlyAttendanceOverrides_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // One analysis per publisher per service year, enforced by a later unique index. The two
        // flags are required booleans stored as INTEGER 0 or 1. StatusOverride and the
        // help-conversation fields may be null.
        migrationBuilder.CreateTable(
            name: "PioneerAnalyses",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                SpecialConsideration = table.Column<bool>(type: "INTEGER", nullable: false),
                LimitedCircumstances = table.Column<bool>(type: "INTEGER", nullable: false),
                StatusOverride = table.Column<int>(type: "INTEGER", nullable: true),
                HelpConversationDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                HelpConversationNotes = table.Column<string>(type: "TEXT", nullable: true),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_PioneerAnalyses", x => x.Id);
                // The two foreign keys behave differently. Deleting the publisher removes that
                // publisher's analyses.
                table.ForeignKey(
                    name: "FK_PioneerAnalyses_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Deleting the service year is refused while any analysis still references it.
                table.ForeignKey(
                    name: "FK_PioneerAnalyses_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Each group belongs to one service year. Unique indexes created later make both Number
        // and SourcePath unique within that year. The overseer and assistant are optional
        // publisher references.
        migrationBuilder.CreateTable(
            name: "ServiceGroups",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                Number = table.Column<int>(type: "INTEGER", nullable: false),
                OverseerPublisherId = table.Column<int>(type: "INTEGER", nullable: true),
                AssistantPublisherId = table.Column<int>(type: "INTEGER", nullable: true),
                SourcePath = table.Column<string>(type: "TEXT", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ServiceGroups", x => x.Id);
                // SetNull: deleting the assistant's publisher row keeps the group and clears
                // AssistantPublisherId.
                table.ForeignKey(
                    name: "FK_ServiceGroups_Publishers_AssistantPublisherId",
                    column: x => x.AssistantPublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.SetNull);
                // Same SetNull behaviour for the overseer, so a group can end up with neither
                // person assigned.
                table.ForeignKey(
                    name: "FK_ServiceGroups_Publishers_OverseerPublisherId",
                    column: x => x.OverseerPublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.SetNull);
                // Restrict: groups must be removed before their service year can be deleted.
                table.ForeignKey(
                    name: "FK_ServiceGroups_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // The same monthly columns as MonthlyRecords, but the parent is an inactive card rather
        // than a service-year card. A later unique index allows one row per card and ServiceMonth.
        migrationBuilder.CreateTable(
            name: "InactiveMonthlyRecords",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                InactiveCardId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceMonth = table.Column<int>(type: "INTEGER", nullable: false),
                Participation = table.Column<int>(type: "INTEGER", nullable: false),
                BibleStudies = table.Column<string>(type: "TEXT", nullable: true),
                AuxiliaryPioneer = table.Column<bool>(type: "INTEGER", nullable: false),
                Hours = table.Column<int>(type: "INTEGER", nullable: true),
                Remarks = table.Column<string>(type: "TEXT", nullable: true),
                IllnessDays = table.Column<int>(type: "INTEGER", nullable: true),
                VacationDays = table.Column<int>(type: "INTEGER", nullable: true),
                OtherActivityHours = table.Column<int>(type: "INTEGER", nullable: true),
                OtherActivityDescription = table.Column<string>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_InactiveMonthlyRecords", x => x.Id);
                // Cascade: deleting an inactive card, directly or through its publisher's cascade,
                // removes its monthly rows.
                table.ForeignKey(
                    name: "FK_InactiveMonthlyRecords_InactiveCards_InactiveCardId",
                    column: x => x.InactiveCardId,
                    principalTable: "InactiveCards",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Created after ServiceGroups because it references it. It stores its own ServiceYearId
        // beside ServiceGroupId. These are independent columns, so the schema does not tie the
        // assignment's year to the group's year. A later unique index allows one assignment per
        // publisher per year.
        migrationBuilder.CreateTable(
            name: "InactiveGroupAssignments",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceGroupId = table.Column<int>(type: "INTEGER", nullable: false),
                CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_InactiveGroupAssignments", x => x.Id);
                // Cascade: deleting the publisher removes their assignments.
                table.ForeignKey(
                    name: "FK_InactiveGroupAssignments_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Cascade: deleting a group removes its inactive assignments. ServiceYearCards, by
                // contrast, blocks the delete of a group.
                table.ForeignKey(
                    name: "FK_InactiveGroupAssignments_ServiceGroups_ServiceGroupId",
                    column: x => x.ServiceGroupId,
                    principalTable: "ServiceGroups",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Restrict: assignments must be removed before their service year can be deleted.
                table.ForeignKey(
                    name: "FK_InactiveGroupAssignments_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // One card per publisher per service year, enforced by a later unique index.
        // ServiceGroupId is optional. The month columns are nullable integers, so a card without a
        // pioneer or service range leaves them null. This table has no CreatedAtUtc or
        // UpdatedAtUtc, unlike most others.
        migrationBuilder.CreateTable(
            name: "ServiceYearCards",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceYearId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceGroupId = table.Column<int>(type: "INTEGER", nullable: true),
                Hope = table.Column<int>(type: "INTEGER", nullable: true),
                Appointments = table.Column<int>(type: "INTEGER", nullable: false),
                TotalRemarks = table.Column<string>(type: "TEXT", nullable: true),
                PioneerServiceStartMonth = table.Column<int>(type: "INTEGER", nullable: true),
                PioneerServiceEndMonth = table.Column<int>(type: "INTEGER", nullable: true),
                ServiceStartMonth = table.Column<int>(type: "INTEGER", nullable: true),
                ServiceEndMonth = table.Column<int>(type: "INTEGER", nullable: true),
                ServiceResumeMonth = table.Column<int>(type: "INTEGER", nullable: true),
                RemovalMonth = table.Column<int>(type: "INTEGER", nullable: true),
                FormVersion = table.Column<int>(type: "INTEGER", nullable: false),
                CorrectedFromYear = table.Column<int>(type: "INTEGER", nullable: true),
                SourcePdfPath = table.Column<string>(type: "TEXT", nullable: true),
                IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ServiceYearCards", x => x.Id);
                // Cascade: deleting a publisher removes their cards, and through MonthlyRecords'
                // own cascade also each card's monthly rows.
                table.ForeignKey(
                    name: "FK_ServiceYearCards_Publishers_PublisherId",
                    column: x => x.PublisherId,
                    principalTable: "Publishers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Restrict on a nullable column: a group cannot be deleted while any card still
                // points at it. Cards with a null ServiceGroupId do not block the delete.
                table.ForeignKey(
                    name: "FK_ServiceYearCards_ServiceGroups_ServiceGroupId",
                    column: x => x.ServiceGroupId,
                    principalTable: "ServiceGroups",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                // Restrict: cards must be removed before their service year can be deleted.
                table.ForeignKey(
                    name: "FK_ServiceYearCards_ServiceYears_ServiceYearId",
                    column: x => x.ServiceYearId,
                    principalTable: "ServiceYears",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Created last because it references ServiceYearCards. Participation and AuxiliaryPioneer
        // are required; hours, day counts and descriptions are nullable. BibleStudies is stored as
        // text, not as a number.
        migrationBuilder.CreateTable(
            name: "MonthlyRecords",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ServiceYearCardId = table.Column<int>(type: "INTEGER", nullable: false),
                ServiceMonth = table.Column<int>(type: "INTEGER", nullable: false),
                Participation = table.Column<int>(type: "INTEGER", nullable: false),
                BibleStudies = table.Column<string>(type: "TEXT", nullable: true),
                AuxiliaryPioneer = table.Column<bool>(type: "INTEGER", nullable: false),
                Hours = table.Column<int>(type: "INTEGER", nullable: true),
                Remarks = table.Column<string>(type: "TEXT", nullable: true),
                IllnessDays = table.Column<int>(type: "INTEGER", nullable: true),
                VacationDays = table.Column<int>(type: "INTEGER", nullable: true),
                OtherActivityHours = table.Column<int>(type: "INTEGER", nullable: true),
                OtherActivityDescription = table.Column<string>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_MonthlyRecords", x => x.Id);
                // Cascade: deleting a card removes its monthly rows. For example, a card with
                // twelve filled months leaves no MonthlyRecords rows behind.
                table.ForeignKey(
                    name: "FK_MonthlyRecords_ServiceYearCards_ServiceYearCardId",
                    column: x => x.ServiceYearCardId,
                    principalTable: "ServiceYearCards",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Indexes are created only after all tables exist. Single-column indexes like this one
        // cover foreign key columns, so lookups by PublisherId, and the checks a cascade runs on
        // delete, don't have to scan the whole table.
        migrationBuilder.CreateIndex(
            name: "IX_ContactEmails_PublisherId",
            table: "ContactEmails",
            column: "PublisherId");

        migrationBuilder.CreateIndex(
            name: "IX_ContactPhones_PublisherId",
            table: "ContactPhones",
            column: "PublisherId");

        migrationBuilder.CreateIndex(
            name: "IX_EmergencyContacts_PublisherId",
            table: "EmergencyContacts",
            column: "PublisherId");

        // Unique: inserting a second inactive card for the same PublisherId fails. This makes the
        // publisher-to-card link at most one to one.
        migrationBuilder.CreateIndex(
            name: "IX_InactiveCards_PublisherId",
            table: "InactiveCards",
            column: "PublisherId",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_InactiveGroupAssignments_PublisherId",
            table: "InactiveGroupAssignments",
            column: "PublisherId");

        migrationBuilder.CreateIndex(
            name: "IX_InactiveGroupAssignments_ServiceGroupId",
            table: "InactiveGroupAssignments",
            column: "ServiceGroupId");

        // Unique pair: one assignment per publisher per service year. The index leads with
        // ServiceYearId, so the separate PublisherId index above still serves lookups by publisher
        // alone.
        migrationBuilder.CreateIndex(
            name: "IX_InactiveGroupAssignments_ServiceYearId_PublisherId",
            table: "InactiveGroupAssignments",
            columns: new[] { "ServiceYearId", "PublisherId" },
            unique: true);

        // Unique per card and month. A second row for card 7 in ServiceMonth 3 fails, while month
        // 4 of the same card is allowed.
        migrationBuilder.CreateIndex(
            name: "IX_InactiveMonthlyRecords_InactiveCardId_ServiceMonth",
            table: "InactiveMonthlyRecords",
            columns: new[] { "InactiveCardId", "ServiceMonth" },
            unique: true);

        // Unique per year, meeting type and date. MeetingDate is stored as TEXT, so the check
        // compares the stored text, and the same day stored with a different time of day counts as
        // a different row. Because the index leads with ServiceYearId, no separate index on that
        // foreign key is needed.
        migrationBuilder.CreateIndex(
            name: "IX_MeetingAttendance_ServiceYearId_MeetingType_MeetingDate",
            table: "MeetingAttendance",
            columns: new[] { "ServiceYearId", "MeetingType", "MeetingDate" },
            unique: true);

        // Unique per year, meeting type and month, so a given month and meeting type has at most
        // one override in a year.
        migrationBuilder.CreateIndex(
            name: "IX_MonthlyAttendanceOverrides_ServiceYearId_MeetingType_ServiceMonth",
            table: "MonthlyAttendanceOverrides",
            columns: new[] { "ServiceYearId", "MeetingType", "ServiceMonth" },
            unique: true);

        // Unique per card and month: twelve rows per card fit, one for each distinct ServiceMonth
        // value, and a repeated month is rejected.
        migrationBuilder.CreateIndex(
            name: "IX_MonthlyRecords_ServiceYearCardId_ServiceMonth",
            table: "MonthlyRecords",
            columns: new[] { "ServiceYearCardId", "ServiceMonth" },
            unique: true);

        // Unique per outsider, service year and period. OutsiderId leads, so it also serves
        // lookups and cascade checks by outsider.
        migrationBuilder.CreateIndex(
            name: "IX_OutsiderContactPeriods_OutsiderId_ServiceYear_Period",
            table: "OutsiderContactPeriods",
            columns: new[] { "OutsiderId", "ServiceYear", "Period" },
            unique: true);

        // Supports the SetNull rule: when a publisher is deleted, the rows with that
        // ResponsibleElderPublisherId are found through this index.
        migrationBuilder.CreateIndex(
            name: "IX_OutsiderContactPeriods_ResponsibleElderPublisherId",
            table: "OutsiderContactPeriods",
            column: "ResponsibleElderPublisherId");

        migrationBuilder.CreateIndex(
            name: "IX_PioneerAnalyses_PublisherId",
            table: "PioneerAnalyses",
            column: "PublisherId");

        // Unique pair, one analysis per publisher per year. It leads with ServiceYearId, which is
        // why the separate PublisherId index above exists.
        migrationBuilder.CreateIndex(
            name: "IX_PioneerAnalyses_ServiceYearId_PublisherId",
            table: "PioneerAnalyses",
            columns: new[] { "ServiceYearId", "PublisherId" },
            unique: true);

        // Unique over all rows, soft-deleted ones included, since the index has no filter. A
        // publisher with IsDeleted set still keeps its IdentityHash from being used again.
        migrationBuilder.CreateIndex(
            name: "IX_Publishers_IdentityHash",
            table: "Publishers",
            column: "IdentityHash",
            unique: true);

        // These two indexes serve the SetNull updates when an assistant or overseer publisher is
        // deleted.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceGroups_AssistantPublisherId",
            table: "ServiceGroups",
            column: "AssistantPublisherId");

        migrationBuilder.CreateIndex(
            name: "IX_ServiceGroups_OverseerPublisherId",
            table: "ServiceGroups",
            column: "OverseerPublisherId");

        // Unique per year: group Number 2 can exist once in each service year, but twice in the
        // same year fails.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceGroups_ServiceYearId_Number",
            table: "ServiceGroups",
            columns: new[] { "ServiceYearId", "Number" },
            unique: true);

        // A second uniqueness rule on the same table: within one year, each SourcePath also
        // belongs to one group. A group must satisfy this and the Number rule independently.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceGroups_ServiceYearId_SourcePath",
            table: "ServiceGroups",
            columns: new[] { "ServiceYearId", "SourcePath" },
            unique: true);

        // Unique pair with PublisherId first. It enforces one card per publisher per year and also
        // serves lookups by publisher.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceYearCards_PublisherId_ServiceYearId",
            table: "ServiceYearCards",
            columns: new[] { "PublisherId", "ServiceYearId" },
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_ServiceYearCards_ServiceGroupId",
            table: "ServiceYearCards",
            column: "ServiceGroupId");

        // Needed because the unique index above leads with PublisherId. Lookups by ServiceYearId,
        // including the Restrict check when a year is deleted, would otherwise have no index to
        // use.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceYearCards_ServiceYearId",
            table: "ServiceYearCards",
            column: "ServiceYearId");

        // Unique over all rows, soft-deleted ones included: a year value such as 5 can exist once
        // in total, even after that row is marked IsDeleted.
        migrationBuilder.CreateIndex(
            name: "IX_ServiceYears_Year",
            table: "ServiceYears",
            column: "Year",
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Tables are dropped in reverse dependency order. Tables that may hold references to
        // others go first. The card, outsider, group, publisher and service-year tables come last,
        // so no remaining table can still point at a dropped one. Keep this order when adding
        // tables.
        migrationBuilder.DropTable(
            name: "CircuitOverseer");

        // The contact tables reference only Publishers, so any position before the Publishers drop
        // is valid.
        migrationBuilder.DropTable(
            name: "ContactEmails");

        migrationBuilder.DropTable(
            name: "ContactPhones");

        migrationBuilder.DropTable(
            name: "EmergencyContacts");

        // Dropped before ServiceGroups, Publishers and ServiceYears, the three tables it
        // references.
        migrationBuilder.DropTable(
            name: "InactiveGroupAssignments");

        // Must precede InactiveCards, which it references.
        migrationBuilder.DropTable(
            name: "InactiveMonthlyRecords");

        migrationBuilder.DropTable(
            name: "MeetingAttendance");

        migrationBuilder.DropTable(
            name: "MonthlyAttendanceOverrides");

        // Must precede ServiceYearCards, which it references.
        migrationBuilder.DropTable(
            name: "MonthlyRecords");

        // Dropped before both Outsiders and Publishers, the two tables it references.
        migrationBuilder.DropTable(
            name: "OutsiderContactPeriods");

        migrationBuilder.DropTable(
            name: "PioneerAnalyses");

        // Settings has no foreign keys in either direction, so its position doesn't matter.
        migrationBuilder.DropTable(
            name: "Settings");

        // Its only child, InactiveMonthlyRecords, is already gone at this point.
        migrationBuilder.DropTable(
            name: "InactiveCards");

        // Dropped after MonthlyRecords and before ServiceGroups, because it sits between them in
        // the chain of references.
        migrationBuilder.DropTable(
            name: "ServiceYearCards");

        migrationBuilder.DropTable(
            name: "Outsiders");

        // Both tables that reference it, InactiveGroupAssignments and ServiceYearCards, are
        // already dropped.
        migrationBuilder.DropTable(
            name: "ServiceGroups");

        // Every table that references Publishers has been dropped by this point. That leaves only
        // ServiceYears, which Publishers doesn't reference.
        migrationBuilder.DropTable(
            name: "Publishers");

        // ServiceYears is dropped last because the other tables in this list may reference it.
        migrationBuilder.DropTable(
            name: "ServiceYears");
    }
}
