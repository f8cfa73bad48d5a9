using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Desktop;

/// <summary>
/// Shows each registered view model through its view. A view the container holds is taken from it;
/// any other is created with its constructor arguments resolved from the container.
/// </summary>
public sealed class ViewLocator(IServiceProvider services) : IDataTemplate
{
    private readonly Dictionary<Type, Type> _views = [];

    public ViewLocator Register<TViewModel, TView>()
        where TView : Control
    {
        _views[typeof(TViewModel)] = typeof(TView);
        return this;
    }

    public bool Match(object? data) => data is not null && _views.ContainsKey(data.GetType());

    public Control? Build(object? param)
    {
        if (param is null || !_views.TryGetValue(param.GetType(), out var viewType))
        {
            return null;
        }

        var view = (Control)(services.GetService(viewType) ?? ActivatorUtilities.CreateInstance(services, viewType));
        view.DataContext = param;
        return view;
    }
}
