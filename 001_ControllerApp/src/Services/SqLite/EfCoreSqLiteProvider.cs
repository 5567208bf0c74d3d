namespace ControllerApp.Services.SqLite;

using System.Data;
using ControllerApp.Data;
using Interfaces.SqLite;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Prism.Unity;

public class EfCoreSqLiteProvider: IEvvirenSqLiteProvider
{
    private const string DbCryptKey = "DB_CRYPT_KEY_PLACEHOLDER";

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        await DisposeAsync(true);
        GC.SuppressFinalize(this);
    }

    private bool _disposed;

    /// <summary>
    /// Реализация паттерна IDispose
    /// </summary>
    /// <param name="disposing">Отработать ли очистку совсем</param>
    protected virtual void Dispose(bool disposing)
    {

        // Disposal runs once. The flag is set in the finally even when there was no connection to
        // close, so later calls do nothing.
        if (_disposed)
            return;

        // A false argument neither releases anything nor marks the provider as disposed.
        if (!disposing)
            return;

        try
        {
            if (AsyncConnection == null)
                return;

            AsyncConnection.Close();
            AsyncConnection.Dispose();
            AsyncConnection = null;
        }
        finally
        {
            _disposed = true;
        }
    }

    /// <summary>
    /// Same rules as Dispose(bool), using the asynchronous close and dispose calls.
    /// </summary>
    protected virtual async ValueTask DisposeAsync(bool disposing)
    {

        if (_disposed)
            return;

        if (!disposing)
            return;

        try
        {
            if (AsyncConnection == null)
                return;

            await AsyncConnection.CloseAsync();
            await AsyncConnection.DisposeAsync();
            AsyncConnection = null;
        }
        finally
        {
            _disposed = true;
        }
    }

    /// <summary>
    /// The one cached connection: null before the first GetConnection and after a reset or
    /// disposal.
    /// </summary>
    protected EvvirenEfCoreConnection? AsyncConnection;

    /// <summary>
    /// Получить подключение к БД
    /// </summary>
    /// <returns>Подключение к БД</returns>
    public virtual EvvirenEfCoreConnection GetConnection()
    {
        // A connection that exists but is not open is not reused; a fresh one is created and
        // cached in its place.
        if (AsyncConnection == null || AsyncConnection.State != ConnectionState.Open)
        {
            return AsyncConnection = CreateConnection();
        }

        return AsyncConnection;
    }

    /// <summary>
    /// Получить подключение к БД асинхронно
    /// </summary>
    /// <returns>Подключение к БД</returns>
    public virtual ValueTask<EvvirenEfCoreConnection> GetConnectionAsync()
    {
        // Completes synchronously, so creating and opening the connection happens on the calling
        // thread.
        return new ValueTask<EvvirenEfCoreConnection>(GetConnection());
    }

    public virtual void ResetConnection()
    {
        // Only an open connection is closed, then it is disposed and the field cleared so the next
        // GetConnection builds a new one.
        if (AsyncConnection != null)
        {
            if (AsyncConnection.State == ConnectionState.Open)
                AsyncConnection.Close();
            
            AsyncConnection.Dispose();
        }

        AsyncConnection = null;
    }

    public virtual async ValueTask ResetConnectionAsync()
    {
        if (AsyncConnection != null)
        {
            if (AsyncConnection.State == ConnectionState.Open)
                await AsyncConnection.CloseAsync();
            
            await AsyncConnection.DisposeAsync();
        }

        AsyncConnection = null;
    }
    
    /// <summary>
    /// With a null path, EvvirenEfCoreConnection chooses the database location itself.
    /// </summary>
    protected static EvvirenEfCoreConnection CreateConnection(string? databasePath = null)
    {
        var connection = new EvvirenEfCoreConnection(databasePath);

        try
        {
            // First attempt: the key goes into the connection string as Password, which
            // Microsoft.Data.Sqlite applies when the connection opens.
            connection.ConnectionString = new SqliteConnectionStringBuilder(connection.ConnectionString)
            {
                Password = DbCryptKey
            }.ToString();

            connection.Open();
        }
        catch (SqliteException)
        {
            connection = new EvvirenEfCoreConnection(databasePath);
            connection.ConnectionString = new SqliteConnectionStringBuilder(connection.ConnectionString)
            {
            }.ToString();

            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"PRAGMA key = {DbCryptKey};" +
                                  $"PRAGMA cipher_migrate;";
            command.Parameters.Clear();

            command.ExecuteNonQuery();
        }

        return connection;
    }
    /// <summary>
    /// Async twin of CreateConnection with the same two-step open.
    /// </summary>
    protected static async ValueTask<EvvirenEfCoreConnection> CreateConnectionAsync(string? databasePath = null)
    {
        var connection = new EvvirenEfCoreConnection(databasePath);

        try
        {
            connection.ConnectionString = new SqliteConnectionStringBuilder(connection.ConnectionString)
            {
                Password = DbCryptKey
            }.ToString();

            await connection.OpenAsync();
        }
        catch (SqliteException)
        {
            connection = new EvvirenEfCoreConnection(databasePath);
            connection.ConnectionString = new SqliteConnectionStringBuilder(connection.ConnectionString)
            {
            }.ToString();

            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            command.CommandText = $"PRAGMA key = {DbCryptKey};" +
                                  $"PRAGMA cipher_migrate;";
            command.Parameters.Clear();

            await command.ExecuteNonQueryAsync();
        }

        return connection;
    }
}
