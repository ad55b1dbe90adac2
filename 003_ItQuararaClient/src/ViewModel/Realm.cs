/*
 * Wraps an API model realm for binding. It exposes the realm's id and name read-only and adds an
 * IsVisible flag that filtering code can toggle.
 */
using System.ComponentModel;
using It.Quarara.Client.Services.Providers.ApiClient.Model;

namespace It.Quarara.Client.ViewModel;

public class Realm : INotifyPropertyChanged, IFilterable
{
    private readonly Services.Providers.ApiClient.Model.Realm _modelRealm;

    internal Realm(Services.Providers.ApiClient.Model.Realm modelRealm)
    {
        _modelRealm = modelRealm;
    }

    public int Id => _modelRealm.Id;
    public string Name => _modelRealm.Name;

    #region Filterable
    private bool _isVisible = true;
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            // PropertyChanged is raised only on a real change, so assigning the same value
            // notifies no one.
            if (_isVisible == value) return;
            _isVisible = value;
            OnPropertyChanged();
        }
    }
    #endregion
    
    #region INotifier
    public event PropertyChangedEventHandler? PropertyChanged;
	
    /// <summary>
    /// CallerMemberName supplies the calling property's name, here IsVisible.
    /// </summary>
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
