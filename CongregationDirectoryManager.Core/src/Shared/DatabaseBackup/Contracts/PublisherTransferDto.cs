namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// Un registro de traslado de salida, tal y como viaja dentro de una copia de
/// seguridad de la base de datos.
/// </summary>
public sealed record PublisherTransferDto
{
    /// <summary>Fecha del traslado.</summary>
    public required DateOnly TransferDate { get; init; }
    /// <summary>Año de servicio del último informe completado.</summary>
    public int LastServiceYear { get; init; }
    /// <summary>Mes del último informe completado.</summary>
    public int LastServiceMonth { get; init; }
    /// <summary>Congregación a la que se trasladó.</summary>
    public string DestinationCongregation { get; init; } = "";
    /// <summary>Datos de contacto del secretario/a.</summary>
    public string SecretaryContact { get; init; } = "";
    /// <summary>Notas adicionales.</summary>
    public string Notes { get; init; } = "";
    /// <summary>Fecha de envío de documentación a la nueva congregación.</summary>
    public DateOnly? DocumentsSentDate { get; init; }
    /// <summary>Si estaba inactivo/a en el momento del traslado.</summary>
    public bool WasInactive { get; init; }
    /// <summary>Fecha de devolución.</summary>
    public DateOnly? ReturnDate { get; init; }
    /// <summary>Año de servicio en que se reincorporó.</summary>
    public int? ReturnServiceYear { get; init; }
    /// <summary>Mes de servicio en que se reincorporó.</summary>
    public int? ReturnServiceMonth { get; init; }
    /// <summary>Fecha/hora (UTC) de creación.</summary>
    public System.DateTime CreatedAtUtc { get; init; }
    /// <summary>Última fecha/hora de modificación.</summary>
    public System.DateTime UpdatedAtUtc { get; init; }
}
