namespace It.Quarara.Client.ViewModel;

/// <summary>
/// An item that a filter shows or hides.
/// </summary>
public interface IFilterable
{
    bool IsVisible { get; set; }
}
