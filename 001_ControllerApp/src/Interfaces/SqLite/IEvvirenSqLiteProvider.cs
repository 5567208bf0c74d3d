using System;
using ControllerApp.Data;

namespace ControllerApp.Interfaces.SqLite
{
    /// <summary>
    /// Connection provider of the app's own database.
    /// </summary>
    public interface IEvvirenSqLiteProvider : ISqLiteProvider<EvvirenEfCoreConnection>, IDisposable, IAsyncDisposable
    {
    }
}
