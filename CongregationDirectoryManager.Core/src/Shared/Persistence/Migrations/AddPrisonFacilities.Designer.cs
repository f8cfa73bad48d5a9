using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace CongregationDirectoryManager.Core.Shared.Persistence.Migrations
{
    [DbContext(typeof(CdmDbContext))]
    [Migration("20261028152213_AddPrisonFacilities")]
    public partial class AddPrisonFacilities : Migration
    {
        /// <summary>
        /// Creates the tables that came after InitialCreate: prison ministry, documents and tags,
        /// transfers, the publisher cache and the monthly supplements.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Documents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Title = table.Column<string>(type: "TEXT", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    OriginalFileName = table.Column<string>(type: "TEXT", nullable: false),
                    Extension = table.Column<string>(type: "TEXT", nullable: false),
                    HasOriginal = table.Column<bool>(type: "INTEGER", nullable: false),
                    FileSizeBytes = table.Column<long>(type: "INTEGER", nullable: false),
                    Sha256 = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    PageCount = table.Column<int>(type: "INTEGER", nullable: false),
                    DocumentDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    ProcessingError = table.Column<string>(type: "TEXT", nullable: true),
                    OcrMeanConfidence = table.Column<int>(type: "INTEGER", nullable: true),
                    ForceOcr = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProcessedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Documents", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ExternalPublishers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LastName = table.Column<string>(type: "TEXT", nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", nullable: false),
                    HomeCongregation = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalPublishers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "MonthlyServiceSupplements",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IdentityHash = table.Column<string>(type: "TEXT", nullable: false),
                    ServiceYear = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceMonth = table.Column<int>(type: "INTEGER", nullable: false),
                    NotSubmitted = table.Column<bool>(type: "INTEGER", nullable: false),
                    FullTimeService = table.Column<bool>(type: "INTEGER", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MonthlyServiceSupplements", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PrisonFacilities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Street = table.Column<string>(type: "TEXT", nullable: true),
                    PostalCode = table.Column<string>(type: "TEXT", nullable: true),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    DirectorName = table.Column<string>(type: "TEXT", nullable: true),
                    DirectorTitle = table.Column<string>(type: "TEXT", nullable: true),
                    DirectorPhone = table.Column<string>(type: "TEXT", nullable: true),
                    DirectorEmail = table.Column<string>(type: "TEXT", nullable: true),
                    ContactName = table.Column<string>(type: "TEXT", nullable: true),
                    ContactTitle = table.Column<string>(type: "TEXT", nullable: true),
                    ContactPhone = table.Column<string>(type: "TEXT", nullable: true),
                    ContactEmail = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrisonFacilities", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PublisherCache",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PdfPathLower = table.Column<string>(type: "TEXT", nullable: false),
                    PdfPath = table.Column<string>(type: "TEXT", nullable: false),
                    IdentityHash = table.Column<string>(type: "TEXT", nullable: false),
                    FileSize = table.Column<long>(type: "INTEGER", nullable: false),
                    LastWriteTimeUtcTicks = table.Column<long>(type: "INTEGER", nullable: false),
                    ContentHash = table.Column<string>(type: "TEXT", nullable: false),
                    SchemaVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: false),
                    RelativeGroupPath = table.Column<string>(type: "TEXT", nullable: false),
                    DetailsJson = table.Column<string>(type: "TEXT", nullable: false),
                    CachedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PublisherCache", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Tags",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    FoldedName = table.Column<string>(type: "TEXT", nullable: false),
                    Color = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tags", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DocumentPages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    PageNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", nullable: true),
                    Text = table.Column<string>(type: "TEXT", nullable: false),
                    Source = table.Column<int>(type: "INTEGER", nullable: false),
                    Confidence = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentPages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DocumentPages_Documents_DocumentId",
                        column: x => x.DocumentId,
                        principalTable: "Documents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DocumentOutsiders",
                columns: table => new
                {
                    DocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    OutsiderId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentOutsiders", x => new { x.DocumentId, x.OutsiderId });
                    table.ForeignKey(
                        name: "FK_DocumentOutsiders_Documents_DocumentId",
                        column: x => x.DocumentId,
                        principalTable: "Documents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DocumentOutsiders_Outsiders_OutsiderId",
                        column: x => x.OutsiderId,
                        principalTable: "Outsiders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DocumentFacilities",
                columns: table => new
                {
                    DocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    FacilityId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentFacilities", x => new { x.DocumentId, x.FacilityId });
                    table.ForeignKey(
                        name: "FK_DocumentFacilities_Documents_DocumentId",
                        column: x => x.DocumentId,
                        principalTable: "Documents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DocumentFacilities_PrisonFacilities_FacilityId",
                        column: x => x.FacilityId,
                        principalTable: "PrisonFacilities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PrisonFacilityMonthlyCounts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FacilityId = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceYear = table.Column<int>(type: "INTEGER", nullable: false),
                    MonthOrdinal = table.Column<int>(type: "INTEGER", nullable: false),
                    Interested = table.Column<int>(type: "INTEGER", nullable: false),
                    Publishers = table.Column<int>(type: "INTEGER", nullable: false),
                    Baptized = table.Column<int>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrisonFacilityMonthlyCounts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PrisonFacilityMonthlyCounts_PrisonFacilities_FacilityId",
                        column: x => x.FacilityId,
                        principalTable: "PrisonFacilities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DocumentPublishers",
                columns: table => new
                {
                    DocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    PublisherId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentPublishers", x => new { x.DocumentId, x.PublisherId });
                    table.ForeignKey(
                        name: "FK_DocumentPublishers_Documents_DocumentId",
                        column: x => x.DocumentId,
                        principalTable: "Documents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DocumentPublishers_Publishers_PublisherId",
                        column: x => x.PublisherId,
                        principalTable: "Publishers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PrisonFacilityAssignments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FacilityId = table.Column<int>(type: "INTEGER", nullable: false),
                    PublisherId = table.Column<int>(type: "INTEGER", nullable: true),
                    ExternalPublisherId = table.Column<int>(type: "INTEGER", nullable: true),
                    PermitValidUntil = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    IsCoordinator = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrisonFacilityAssignments", x => x.Id);
                    table.CheckConstraint("CK_PrisonFacilityAssignments_OnePerson", "(\"PublisherId\" IS NULL) <> (\"ExternalPublisherId\" IS NULL)");
                    table.ForeignKey(
                        name: "FK_PrisonFacilityAssignments_ExternalPublishers_ExternalPublisherId",
                        column: x => x.ExternalPublisherId,
                        principalTable: "ExternalPublishers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrisonFacilityAssignments_PrisonFacilities_FacilityId",
                        column: x => x.FacilityId,
                        principalTable: "PrisonFacilities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrisonFacilityAssignments_Publishers_PublisherId",
                        column: x => x.PublisherId,
                        principalTable: "Publishers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PublisherTransfers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PublisherId = table.Column<int>(type: "INTEGER", nullable: false),
                    TransferDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    LastServiceYear = table.Column<int>(type: "INTEGER", nullable: false),
                    LastServiceMonth = table.Column<int>(type: "INTEGER", nullable: false),
                    DestinationCongregation = table.Column<string>(type: "TEXT", nullable: false),
                    SecretaryContact = table.Column<string>(type: "TEXT", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: false),
                    DocumentsSentDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    WasInactive = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReturnDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    ReturnServiceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    ReturnServiceMonth = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PublisherTransfers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PublisherTransfers_Publishers_PublisherId",
                        column: x => x.PublisherId,
                        principalTable: "Publishers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DocumentTags",
                columns: table => new
                {
                    DocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    TagId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DocumentTags", x => new { x.DocumentId, x.TagId });
                    table.ForeignKey(
                        name: "FK_DocumentTags_Documents_DocumentId",
                        column: x => x.DocumentId,
                        principalTable: "Documents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DocumentTags_Tags_TagId",
                        column: x => x.TagId,
                        principalTable: "Tags",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PrisonInmates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FacilityId = table.Column<int>(type: "INTEGER", nullable: false),
                    LastName = table.Column<string>(type: "TEXT", nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<int>(type: "INTEGER", nullable: true),
                    Ward = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    StateDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    StudyConductorAssignmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAtUtc = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrisonInmates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PrisonInmates_PrisonFacilities_FacilityId",
                        column: x => x.FacilityId,
                        principalTable: "PrisonFacilities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrisonInmates_PrisonFacilityAssignments_StudyConductorAssignmentId",
                        column: x => x.StudyConductorAssignmentId,
                        principalTable: "PrisonFacilityAssignments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            migrationBuilder.CreateIndex(
                name: "IX_DocumentFacilities_FacilityId",
                table: "DocumentFacilities",
                column: "FacilityId");

            migrationBuilder.CreateIndex(
                name: "IX_DocumentOutsiders_OutsiderId",
                table: "DocumentOutsiders",
                column: "OutsiderId");

            migrationBuilder.CreateIndex(
                name: "IX_DocumentPages_DocumentId_PageNumber",
                table: "DocumentPages",
                columns: new[] { "DocumentId", "PageNumber" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DocumentPublishers_PublisherId",
                table: "DocumentPublishers",
                column: "PublisherId");

            migrationBuilder.CreateIndex(
                name: "IX_Documents_DocumentDate",
                table: "Documents",
                column: "DocumentDate");

            migrationBuilder.CreateIndex(
                name: "IX_Documents_Sha256",
                table: "Documents",
                column: "Sha256");

            migrationBuilder.CreateIndex(
                name: "IX_DocumentTags_TagId",
                table: "DocumentTags",
                column: "TagId");

            migrationBuilder.CreateIndex(
                name: "IX_MonthlyServiceSupplements_IdentityHash_ServiceYear_ServiceMonth",
                table: "MonthlyServiceSupplements",
                columns: new[] { "IdentityHash", "ServiceYear", "ServiceMonth" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityAssignments_ExternalPublisherId",
                table: "PrisonFacilityAssignments",
                column: "ExternalPublisherId");

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityAssignments_FacilityId_Coordinator",
                table: "PrisonFacilityAssignments",
                column: "FacilityId",
                unique: true,
                filter: "\"IsCoordinator\" = 1");

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityAssignments_FacilityId_ExternalPublisherId",
                table: "PrisonFacilityAssignments",
                columns: new[] { "FacilityId", "ExternalPublisherId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityAssignments_FacilityId_PublisherId",
                table: "PrisonFacilityAssignments",
                columns: new[] { "FacilityId", "PublisherId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityAssignments_PublisherId",
                table: "PrisonFacilityAssignments",
                column: "PublisherId");

            migrationBuilder.CreateIndex(
                name: "IX_PrisonFacilityMonthlyCounts_FacilityId_ServiceYear_MonthOrdinal",
                table: "PrisonFacilityMonthlyCounts",
                columns: new[] { "FacilityId", "ServiceYear", "MonthOrdinal" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrisonInmates_FacilityId",
                table: "PrisonInmates",
                column: "FacilityId");

            migrationBuilder.CreateIndex(
                name: "IX_PrisonInmates_StudyConductorAssignmentId",
                table: "PrisonInmates",
                column: "StudyConductorAssignmentId");

            migrationBuilder.CreateIndex(
                name: "IX_PublisherCache_IdentityHash",
                table: "PublisherCache",
                column: "IdentityHash");

            migrationBuilder.CreateIndex(
                name: "IX_PublisherCache_PdfPathLower",
                table: "PublisherCache",
                column: "PdfPathLower",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PublisherTransfers_PublisherId",
                table: "PublisherTransfers",
                column: "PublisherId");

            migrationBuilder.CreateIndex(
                name: "IX_Tags_FoldedName",
                table: "Tags",
                column: "FoldedName",
                unique: true);
        
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "DocumentPages");

            migrationBuilder.DropTable(
                name: "DocumentOutsiders");

            migrationBuilder.DropTable(
                name: "DocumentPublishers");

            migrationBuilder.DropTable(
                name: "DocumentTags");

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

            migrationBuilder.DropTable(
                name: "Documents");
            migrationBuilder.DropTable(
                name: "Tags");
            migrationBuilder.DropTable(
                name: "PublisherTransfers");
            migrationBuilder.DropTable(
                name: "PublisherCache");
            migrationBuilder.DropTable(
                name: "MonthlyServiceSupplements");
        }
    }
}
