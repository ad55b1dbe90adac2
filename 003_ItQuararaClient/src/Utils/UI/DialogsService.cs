using System.Windows;
using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Utils.UI;

/// <summary>
/// Shows the client's message boxes with the WPF MessageBox, whose values the Quarara enums share.
/// </summary>
internal class DialogsService : IDialogsService
{
    public QuararaBoxResult Show(object owner, string message, string? title = null, QuararaBoxButton? button = null, QuararaBoxImage? image = null)
        => owner is Window window
            ? (QuararaBoxResult)MessageBox.Show(window, message, title ?? string.Empty, (MessageBoxButton)(button ?? QuararaBoxButton.OK), (MessageBoxImage)(image ?? QuararaBoxImage.None))
            : Show(message, title, button, image);

    public QuararaBoxResult Show(string message, string? title = null, QuararaBoxButton? button = null, QuararaBoxImage? image = null)
        => (QuararaBoxResult)MessageBox.Show(message, title ?? string.Empty, (MessageBoxButton)(button ?? QuararaBoxButton.OK), (MessageBoxImage)(image ?? QuararaBoxImage.None));
}
