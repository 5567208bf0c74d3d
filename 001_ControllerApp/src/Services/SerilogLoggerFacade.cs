/*
 * Passes Prism log calls to Serilog, choosing the Serilog level from the Prism category and
 * keeping the priority as a structured property.
 */
using Prism.Logging;
using Serilog;

namespace ControllerApp.Services
{
    /// <summary>
    /// Writes Prism's log messages to the Serilog logger, at the level matching the category.
    /// </summary>
    public class SerilogLoggerFacade : ILoggerFacade
    {
        private readonly ILogger _logger;

        public SerilogLoggerFacade(ILogger logger)
        {
            _logger = logger;
        }

        public void Log(string message, Category category, Priority priority)
        {
            // Debug, Exception and Warn each map to their own level; any other category, such as
            // Info, falls through to Information.
            switch (category)
            {
                case Category.Debug:
                    // The message template keeps Message and Priority as named properties rather
                    // than one formatted string.
                    _logger.Debug("{Message} ({Priority})", message, priority);
                    break;
                case Category.Exception:
                    _logger.Error("{Message} ({Priority})", message, priority);
                    break;
                case Category.Warn:
                    _logger.Warning("{Message} ({Priority})", message, priority);
                    break;
                default:
                    _logger.Information("{Message} ({Priority})", message, priority);
                    break;
            }
        }
    }
}
