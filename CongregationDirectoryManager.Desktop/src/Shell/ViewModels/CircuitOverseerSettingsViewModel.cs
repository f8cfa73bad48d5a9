/*
 * Loads the circuit overseer contact from the service into four bindable text properties when
 * constructed, and writes them back through an async save command that then raises ContactSaved.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed partial class CircuitOverseerSettingsViewModel : ObservableObject
{
    private readonly ICircuitOverseerService _service;

    public CircuitOverseerSettingsViewModel(ICircuitOverseerService service)
    {
        ArgumentNullException.ThrowIfNull(service);
        _service = service;
        Load();
    }

    [ObservableProperty]
    private string _name = "";

    [ObservableProperty]
    private string _phone = "";

    [ObservableProperty]
    private string _email = "";

    [ObservableProperty]
    private string _address = "";

    public event EventHandler? ContactSaved;

    private void Load()
    {
        var c = _service.Get();
        // Missing fields become empty strings, so bound text boxes never receive null.
        Name = c.Name ?? "";
        Phone = PhoneNumberFormatting.Normalize(c.Phone);
        Email = c.Email ?? "";
        Address = c.Address ?? "";
    }

    /// <summary>
    /// The toolkit generates a SaveCommand from this method for the view to bind.
    /// </summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        await _service.SetAsync(new CircuitOverseerContact(Name, Phone, Email, Address));
        // Raised only after SetAsync completes; if it throws, listeners are not notified.
        ContactSaved?.Invoke(this, EventArgs.Empty);
    }
}
