/*
 * Declares a six-level logging contract; the compiler fills callerName with the calling member's
 * name unless a caller passes one.
 */
using System.Runtime.CompilerServices;

namespace It.Quarara.Client.Services.Interfaces 
{ 
    public interface ILogger
    {
        void Verbose(string what, [CallerMemberName] string? callerName = null);
        void Debug(string what, [CallerMemberName] string? callerName = null);
        void Info(string what, [CallerMemberName] string? callerName = null);
        /// <summary>
        /// Pass exception by name here, since the optional callerName comes before it.
        /// </summary>
        void Warning(string what, [CallerMemberName] string? callerName = null, Exception? exception = null);
        void Error(string what, [CallerMemberName] string? callerName = null, Exception? exception = null);
        void Fatal(string what, [CallerMemberName] string? callerName = null, Exception? exception = null);
    }
}
