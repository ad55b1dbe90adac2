using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Services;

/// <summary>
/// The services shared across the client; the program's start sets them before anything is built.
/// </summary>
public static class ServicesProvider
{
    public static ILoggerBuilder LoggerBuilder { get; set; } = null!;

    public static IDialogsService DialogsService { get; set; } = null!;
}
