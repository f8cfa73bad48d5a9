/*
 * Groups counted in the ministry report: publishers, auxiliary pioneers and regular pioneers.
 */
namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

public enum MinistryCategory
{
    Publishers,
    AuxiliaryPioneers,
    RegularPioneers,
}
