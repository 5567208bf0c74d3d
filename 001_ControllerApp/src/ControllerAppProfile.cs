/*
 * AutoMapper profile that sets how entities, view models and export models convert into each
 * other. Most entity/view-model pairs map both ways, and many hand the source entity to the view
 * model through SetEntity once the members are copied. Report data flows from ControllerEvent to
 * Report, then to ReportVm, then to ReportExportModel. Display names, date and time text, and key
 * strings are filled in along that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Converters.Reports;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.MarkupExtensions;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Models.ExternalExports;

namespace ControllerApp
{
	public class ControllerAppProfile : Profile
	{
		#region -- Public AND Internal methods --

		public ControllerAppProfile()
		{	
			CreateMap<User, UserVm>()
				.ReverseMap();

			// AfterMap runs after member copying, so SetEntity sees a filled view model. It
			// applies only in the entity-to-view-model direction; the reverse map only copies
			// members.
			CreateMap<Location, LocationVm>()
				.AfterMap((entity, vm) =>
					{
						vm.SetEntity(entity);
					})
				.ReverseMap();

			CreateMap<Department, DepartmentVm>()
				.AfterMap((entity, vm) =>
					{
						vm.SetEntity(entity);
					})
				.ReverseMap();

			CreateMap<KeyUser, KeyUserVm>()
				.AfterMap((entity, vm) =>
					{
						vm.SetEntity(entity);
					})
				.ReverseMap();

			CreateMap<KeyUserAccessRights, KeyUserAccessRightsVm>()
				.AfterMap((entity, vm) =>
					{
						vm.SetEntity(entity);
					})
				.ReverseMap();

			CreateMap<KeyType, KeyTypeVm>()
				.ReverseMap();

			CreateMap<KeyAccessBindControlPoint, KeyAccessBindControlPointVm>()
				.ReverseMap();

			// KeyAccessSchedule is mapped on its own, so it uses the KeyAccessSchedule to
			// KeyAccessScheduleVm map below.
			CreateMap<ControlPoint, ControlPointVm>()
				.ForMember(d => d.KeyAccessSchedule, expression =>
				{
					expression.MapFrom(c => c.KeyAccessSchedule);
				})
				.AfterMap((entity, vm) =>
				{
					vm.SetEntity(entity);
				})
				.ReverseMap();

			CreateMap<KeyAccessSchedule, KeyAccessScheduleVm>()
				.AfterMap((entity, vm) =>
				{
					vm.SetEntity(entity);
				})
				.ReverseMap();

			// ConvertUsing builds the view model through its constructor and skips
			// member-by-member mapping.
			CreateMap<KeyType, KeyTypeVm>()
				.ConvertUsing(x => new KeyTypeVm(x));

			CreateMap<WorkMode, WorkModeVm>()
				.ConvertUsing(x => new WorkModeVm(x));

			CreateMap<RelayMode, RelayVm>()
				.ConvertUsing(x => new RelayVm(x));

			CreateMap<ReportSettings, ReportSettingsVm>()
				.AfterMap((entity, vm) =>
				{
					vm.SetEntity(entity);
				})
				.ReverseMap();

			CreateMap<EventType, EventTypeVm>()
				.ConvertUsing(x => new EventTypeVm(x));

			// One-way map that matches members by name; ControllerSettings cannot be mapped back
			// to ControlPointVm.
			CreateMap<ControlPointVm, ControllerSettings>();

			CreateMap<ControllerEvent, ReportVm>()
				.ReverseMap();

			CreateMap<ControllerEvent, Report>()
				.ReverseMap();

			// These names come from navigation properties, so they are set only when User or
			// ControlPoint is loaded.
			CreateMap<Report, ReportVm>()
				.AfterMap((report, vm) =>
				{
					vm.Photo = report.User?.Photo;
					vm.ControllerName = report?.ControlPoint?.Name;
					vm.LocationName = report?.ControlPoint?.Location?.Name;
					// With a null User, both parts become empty strings, so UserName is a single
					// space " ".
					vm.UserName = report?.User?.Name + " " + report?.User?.Surname;
				})
				.ReverseMap();

			// Date and Time both come from EventTime. The DateType paired with it tells
			// ReportAutomapperFormatConverter which part to format.
			CreateMap<ReportVm, ReportExportModel>()
				.ForMember(model => model.ControlPointName,
						   expression => expression.MapFrom(vm => vm.ControllerName))
				.ForMember(model => model.Date,
						   expression => expression.ConvertUsing<ReportAutomapperFormatConverter, KeyValuePair<DateTimeOffset, DateType>>(
																 vm => new KeyValuePair<DateTimeOffset, DateType>(
																		vm.EventTime,
																		DateType.Date)))
				.ForMember(model => model.Time,
						   expression => expression.ConvertUsing<ReportAutomapperFormatConverter, KeyValuePair<DateTimeOffset, DateType>>(
									   							 vm => new KeyValuePair<DateTimeOffset, DateType>(
									   									vm.EventTime,
									   									DateType.Time)))
				.ForMember(model => model.EventType,
						   expression => expression.MapFrom(vm => vm.Event.GetEventText()))
				.ForMember(model => model.Name,
				           expression => expression.MapFrom(vm => vm.UserName));

			// A null DateEnd shows as "unlim". Blocked is the negation of IsActive as text, so an
			// active user gives "False".
			CreateMap<KeyUser, KeyUserExportModel>()
				.ForMember(model => model.ExpireDate,
						   expression => expression.MapFrom(vm => vm.DateEnd != null ? vm.DateEnd.ToString() : "unlim"))
				.ForMember(model => model.AccessRightsName,
						   expression => expression.MapFrom(vm => vm.KeyUserAccessRights != null ? vm.KeyUserAccessRights.Name : null))
				.ForMember(model => model.DepartmentName,
						   expression => expression.MapFrom(vm => vm.Department != null ? vm.Department.Name : null))
				.ForMember(model => model.Blocked,
						   expression => expression.MapFrom(vm => (!vm.IsActive).ToString()))
				.ForMember(model => model.Key1,
						   expression => expression.MapFrom(vm => vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key1) != null
																      ? vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key1).ToString()
																	  : null))
				.ForMember(model => model.Key2,
						   expression => expression.MapFrom(vm => vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key2) != null
																	  ? vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key2).ToString()
																	  : null))
				.ForMember(model => model.Key3,
						   expression => expression.MapFrom(vm => vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key3) != null
																	  ? vm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key3).ToString()
																	  : null))
				;
				
			// Maps both ways by member name only, with no extra steps.
			CreateMap<UserKey, KeyVm>().ReverseMap();
		}

		#endregion
    }
}
