namespace It.Quarara.Client.Services.Interfaces;

/// <summary>
/// Shows modal message boxes for the client and returns which button the user chose. Button, result
/// and image values line up with the standard Windows message box values, so they can be cast
/// straight across.
/// </summary>
public interface IDialogsService
{
    /// <summary>
    /// Displays a message box that has a message, title bar caption, button, icon and help button; and returns a result.
    /// The owner is an object that implements the <see cref="System.Windows.Forms.IWin32Window"/> interface, which represents the top-level
    /// window that owns the message window.
    /// </summary>
    /// <param name="owner">Owner to use as reference to button option.</param>
    /// <param name="message">Message to display.</param>
    /// <param name="title">Text to display to window title.</param>
    /// <param name="button">One of the values that indicates which button or buttons to display.</param>
    /// <param name="image">One of the values that indicates the icon to display.</param>
    /// <returns>One of the <see cref="QuararaBoxResult"/> values.</returns>
    QuararaBoxResult Show(object owner, string message, string? title = null, QuararaBoxButton? button = null, QuararaBoxImage? image = null);

    /// <summary>
    /// Displays a message box that has a message, title bar caption, button, icon and help button; and returns a result.
    /// </summary>
    /// <param name="message">Message to display.</param>
    /// <param name="title">Text to display to window title.</param>
    /// <param name="button">One of the values that indicates which button or buttons to display.</param>
    /// <param name="image">One of the values that indicates the icon to display.</param>
    /// <returns>One of the <see cref="QuararaBoxResult"/> values.</returns>
    QuararaBoxResult Show(string message, string? title = null, QuararaBoxButton? button = null, QuararaBoxImage? image = null);
}

/// <summary>
/// Specifies the buttons that are displayed on a message box.
/// </summary>
public enum QuararaBoxButton
{
    /// <summary>
    /// One OK button is displayed.
    /// </summary>
    OK,

    /// <summary>
    /// Both OK and Cancel buttons are displayed.
    /// </summary>
    OKCancel,

    /// <summary>
    /// Yes, No, and Cancel buttons are displayed.
    /// </summary>
    YesNoCancel = 3,

    /// <summary>
    /// Yes and No buttons are displayed.
    /// </summary>
    YesNo,
}


/// <summary>
/// Specifies one of the values that indicates which button was selected by a user on a message box.
/// </summary>
public enum QuararaBoxResult
{
    /// <summary>
    /// Nothing is returned from the dialog box, which means that the modal dialog continues running.
    /// </summary>
    None,

    /// <summary>
    /// The dialog box return value is OK (usually sent from a button labeled OK).
    /// </summary>
    OK,

    /// <summary>
    /// The dialog box return value is Cancel (usually sent from a button labeled Cancel).
    /// </summary>
    Cancel,

    /// <summary>
    /// The dialog box return value is Yes (usually sent from a button labeled Yes).
    /// </summary>
    Yes = 6,

    /// <summary>
    /// The dialog box return value is No (usually sent from a button labeled No).
    /// </summary>
    No,
}

/// <summary>
/// Specifies the icon shown on a message box. The gaps in the numbering are deliberate: each value
/// equals the matching Windows message box icon code, so renumbering breaks a direct cast.
/// </summary>
public enum QuararaBoxImage
{
    /// <summary>
    /// No icon is shown; this stays zero so a default value means no image.
    /// </summary>
    None,
    /// <summary>
    /// Error, Question, Warning and Information step by sixteen; keep these exact numbers when
    /// adding or reordering members.
    /// </summary>
    Error = 16,
    Question = 32,
    Warning = 48,
    Information = 64,
}
