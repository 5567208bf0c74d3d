/*
 * Awaits a task and routes any exception to a handler registered for the exception's exact runtime
 * type in ExceptionsActions, or otherwise to default handling. The non-generic overload shows
 * unregistered exceptions on the view model whatever displayError says. The generic overload shows
 * them only when displayError is true, logs them, and returns null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using XamBasePacket.Bases;

namespace ControllerApp.Extensions
{
    public static class TaskExceptionWrapper
    {
        public static Dictionary<Type, Action<Exception, ViewModelBase, bool>> ExceptionsActions { get; } = new Dictionary<Type, Action<Exception, ViewModelBase, bool>>();

        public static async Task WrapTaskWithExceptionHandling(this Task task, ViewModelBase viewModel, bool displayError = false)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                // The lookup uses the exact type, so an entry for a base exception type does not
                // catch derived types, and a null registered action swallows the exception
                // silently.
                if (ExceptionsActions.ContainsKey(ex.GetType()))
                {
                    ExceptionsActions[ex.GetType()]?.Invoke(ex, viewModel, displayError);
                }
                else
                {
                    viewModel.DisplayError(ex, ex.ToString(), true);
                }
            }
        }

        public static async Task<T> WrapTaskWithExceptionHandling<T>(this Task<T> task, ViewModelBase viewModel, bool displayError = false) where T : class
        {
            try
            {
                return await task;
            }
            catch (Exception ex)
            {
                if (ExceptionsActions.ContainsKey(ex.GetType()))
                {
                    ExceptionsActions[ex.GetType()]?.Invoke(ex, viewModel, displayError);
                }
                else
                {
                    if (displayError)
                    {
                        viewModel.DisplayError(ex, ex.ToString(), true);
                    }

                    // The view model's type name serves as the log message, and a null view model
                    // gives a null message.
                    Log.Logger.Error(ex, viewModel?.GetType().Name);
                }
               
                return null;
            }
        }
    }
}
