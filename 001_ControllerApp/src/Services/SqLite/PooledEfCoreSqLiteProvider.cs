/*
 * Replaces the base provider's single cached connection with an object pool of connections to one
 * database path. GetConnection takes a connection from the pool, and Release hands it back. The
 * pool policy keeps only connections that are still open, so closed ones are dropped and the next
 * request opens a new one through CreateConnection. Resetting swaps in a fresh pool, and disposal
 * disposes the pool if it is disposable.
 */
namespace ControllerApp.Services.SqLite;

using System.Data;
using ControllerApp.Data;
using Interfaces.SqLite;
using Microsoft.Extensions.ObjectPool;

public class PooledEfCoreSqLiteProvider : EfCoreSqLiteProvider, IPooledSqLiteProvider<EvvirenEfCoreConnection>
{
    private bool _poolDisposed;

    /// <summary>
    /// A null path lets the connection choose its own database location.
    /// </summary>
    public PooledEfCoreSqLiteProvider() : this(null)
    {
    }

    public PooledEfCoreSqLiteProvider(string databasePath)
    {
        _databasePath = databasePath;
        ConnectionsPool = new DefaultObjectPoolProvider().Create(new SqLiteObjectPoolPolicy(databasePath));
    }

    protected ObjectPool<EvvirenEfCoreConnection> ConnectionsPool;

    public override EvvirenEfCoreConnection GetConnection()
    {
        return ConnectionsPool.Get();
    }

    public override ValueTask<EvvirenEfCoreConnection> GetConnectionAsync()
    {
        return new ValueTask<EvvirenEfCoreConnection>(GetConnection());
    }

    /// <summary>
    /// Every connection obtained from GetConnection should come back here so the pool can reuse it.
    /// </summary>
    public void Release(EvvirenEfCoreConnection sqliteConnection)
    {
        ConnectionsPool.Return(sqliteConnection);
    }

    public override void ResetConnection()
    {
        ClearConnnections();
    }

    public override ValueTask ResetConnectionAsync()
    {
        ClearConnnections();
        return new ValueTask();
    }

    private readonly string _databasePath;


    private void ClearConnnections()
    {
        // After disposal the pool is null and stays null, so a reset then does nothing.
        if (ConnectionsPool == null)
            return;

        if (ConnectionsPool is IDisposable disposable)
        {
            disposable.Dispose();
            ConnectionsPool = null;
        }

        // Connections still checked out during the swap go into this new pool when released.
        ConnectionsPool = new DefaultObjectPoolProvider().Create(new SqLiteObjectPoolPolicy(_databasePath));
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // base.Dispose runs first. This flag limits the pool cleanup to one run and is set even
        // when the pool is not disposable.
        if (_poolDisposed)
            return;

        if (!disposing)
            return;

        try
        {
            if (!(ConnectionsPool is IDisposable disposable))
                return;

            disposable.Dispose();
            ConnectionsPool = null;
        }
        finally
        {
            _poolDisposed = true;
        }

    }

    protected override ValueTask DisposeAsync(bool disposing)
    {
        Dispose(disposing);
        return new ValueTask();
    }

    private protected class SqLiteObjectPoolPolicy : IPooledObjectPolicy<EvvirenEfCoreConnection>
    {
        private readonly string _databasePath;

        public SqLiteObjectPoolPolicy(string databasePath)
        {
            _databasePath = databasePath;
        }

        public EvvirenEfCoreConnection Create()
        {
            return CreateConnection(_databasePath);
        }

        public bool Return(EvvirenEfCoreConnection obj)
        {
            // Returning false tells the pool to drop the connection instead of keeping it for
            // reuse.
            if (obj == null)
                return false;

            return obj.State == ConnectionState.Open;
        }
    }

}
