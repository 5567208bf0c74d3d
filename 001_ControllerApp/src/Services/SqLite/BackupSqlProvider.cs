namespace ControllerApp.Services.SqLite;

using ControllerApp.Data;

public class BackupSqlProvider : EfCoreSqLiteProvider
{
    private readonly string _databasePath;

    public BackupSqlProvider(string databasePath)
    {
        _databasePath = databasePath;
    }

    /// <summary>
    /// Unlike the base class, the current connection is reused even when closed. A new one, on the
    /// backup path, is created only when none exists.
    /// </summary>
    public override EvvirenEfCoreConnection GetConnection()
    // Либо текущее подключение, либо сразу новое - специально сделано иначе, чем в основном провайдере
    {
        return AsyncConnection ??= CreateConnection(_databasePath);
    }
}
