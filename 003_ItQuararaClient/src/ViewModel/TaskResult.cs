/*
 * An immutable outcome of an operation, built only through three factories: success, failure with
 * a message, or silent failure with an empty message.
 */
namespace It.Quarara.Client.ViewModel;

internal class TaskResult
{
    internal bool IsSuccess { get; }

    internal bool IsFailing => !IsSuccess;
    
    /// <summary>
    /// Only FailSilently sets this, and it always pairs it with a failed result.
    /// </summary>
    internal bool IsFailingSilently { get; }
    
    internal string ErrorMessage { get; }

    private TaskResult(bool isSuccess, bool isFailingSilently, string errorMessage)
    {
        IsSuccess = isSuccess;
        IsFailingSilently = isFailingSilently;
        ErrorMessage = errorMessage;
    }

    internal static TaskResult Ok() => new TaskResult(true, false, string.Empty);
    
    internal static TaskResult Fail(string errorMessage) => new TaskResult(false, false, errorMessage);
    
    internal static TaskResult FailSilently() => new TaskResult(false, true, string.Empty);
}
