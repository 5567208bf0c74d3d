/*
 * Creates EvvirenDbContext instances that share the injected SQLite and limits providers. Every
 * call returns a new context, which the caller must dispose. When the limits provider is the API
 * variant, the constructor hands it this factory so that provider can open contexts itself.
 */
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Services.SqLite
{
  public class EvvirenDbContextFactory: IEvvirenDbContextFactory, IDbContextFactory<EvvirenDbContext>
  {
    private readonly IEvvirenSqLiteProvider _evvirenSqLiteProvider;
    private readonly IEvvirenLimitsProvider _limitsProvider;

    public EvvirenDbContextFactory(IEvvirenSqLiteProvider evvirenSqLiteProvider, IEvvirenLimitsProvider limitsProvider)
    {
      _evvirenSqLiteProvider = evvirenSqLiteProvider;
      _limitsProvider = limitsProvider;

      if (_limitsProvider is IApiEvvirenLimitsProvider apiLimitsProvider)
        apiLimitsProvider.SetContextFactory(this);
    }

    public EvvirenDbContext CreateDbContext()
    {
      return new EvvirenDbContext(_evvirenSqLiteProvider, _limitsProvider);
    }

    public IDataContext CreateEvvirenDbContext()
    {
      return CreateDbContext();
    }
  }
}
