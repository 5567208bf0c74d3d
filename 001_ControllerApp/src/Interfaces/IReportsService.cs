/*
 * Declares Report storage: reading by controller id or by ReportSettings, saving lists, deleting
 * all, and reading a controller's latest report date as a nullable DateTimeOffset. Saving and the
 * date lookup also have overloads that take a caller-supplied IDataContext.
 */
using System;
using System.Collections.Generic;
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IReportsService
    {
        Task<List<Report>> GetReportByController(int controllerId);
        Task SaveReports(List<Report> listModels);
        Task SaveReports (IDataContext context, List<Report> listModels);
        Task<List<Report>> GetReportsBySettings(ReportSettings settings);
        Task<DateTimeOffset?> GetLatestReportDateForController(int controllerId);
        Task<DateTimeOffset?> GetLatestReportDateForController(IDataContext context, int controllerId);
        Task DeleteAllReports ();
    }
}
