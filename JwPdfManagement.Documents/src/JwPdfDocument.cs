using JwPdfManagement.Pdf;

namespace JwPdfManagement.Documents;

/// <summary>
/// Base type for typed form documents. Inherit from this and add typed
/// property wrappers that map each detected field onto a semantic name,
/// keeping all raw-field logic hidden.
/// </summary>
public abstract class JwPdfDocument : IDisposable
{
    /// <summary>
    /// Owned by this document and disposed with it; every field read and write goes through it.
    /// </summary>
    private readonly IPdfFieldAccessor _accessor;
    private bool _disposed;

    protected JwPdfDocument(IPdfFieldAccessor accessor)
    {
        // A null accessor is rejected here, so no member ever needs its own null check.
        ArgumentNullException.ThrowIfNull(accessor);
        _accessor = accessor;
    }

    /// <summary>Gets a raw wrapped text field value, or null if the field has no value.</summary>
    internal string? GetText(string fieldName) => _accessor.GetTextField(fieldName);

    /// <summary>Sets a raw wrapped text field value. A null or empty value removes the field's value.</summary>
    internal void SetText(string fieldName, string? value) => _accessor.SetTextField(fieldName, value);

    /// <summary>Gets the state of a raw wrapped binary checkbox field.</summary>
    internal bool GetCheckBox(string fieldName) => _accessor.GetCheckBox(fieldName);

    /// <summary>Sets the state of a raw wrapped binary checkbox field.</summary>
    internal void SetCheckBox(string fieldName, bool value) => _accessor.SetCheckBox(fieldName, value);

    /// <summary>Reads a raw wrapped text field as a whole number, or null if the field has no value or is not a whole number.</summary>
    internal int? GetInt(string fieldName) =>
        int.TryParse(_accessor.GetTextField(fieldName), out var value) ? value : null;

    /// <summary>Writes a nullable value to a wrapped text field. A null value clears the field.</summary>
    internal void SetInt(string fieldName, int? value) =>
        _accessor.SetTextField(fieldName, value?.ToString());

    /// <summary>Persists the current field values to the file this document was opened from.</summary>
    public void Save()
    {
        // Saving after Dispose throws ObjectDisposedException instead of reaching an accessor that
        // has already been released.
        ThrowIfDisposed();
        _accessor.Save();
    }

    /// <summary>Persists the current field values to <paramref name="filePath"/>.</summary>
    public void SaveAs(string filePath)
    {
        ThrowIfDisposed();
        _accessor.SaveAs(filePath);
    }

    /// <summary>Persists the current field values to <paramref name="stream"/>.</summary>
    public void SaveAs(Stream stream)
    {
        ThrowIfDisposed();
        _accessor.SaveAs(stream);
    }

    private void ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }

    /// <summary>
    /// Safe to call more than once: the flag makes the second call a no-op. The accessor is
    /// released only on the disposing path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _accessor.Dispose();
            }

            _disposed = true;
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(disposing: true);
        // There is no finalizer here, but a derived type might add one, so it is suppressed.
        GC.SuppressFinalize(this);
    }
}
