/*
 * Defines a flat, text-only CSV row for key users and the TinyCsvParser mapping that fills it by
 * column position: expiry date, name, surname, phone, email, three keys, department, access rights
 * and blocked flag, in columns 0 to 10.
 */
using ControllerApp.Helpers;
using ControllerApp.Models.ExternalExports;
using TinyCsvParser.Mapping;

namespace ControllerApp.Models.ExternalExports
{
    public class KeyUserExportModel
    {
        private string _name;
        private string _surname;

        public string ExpireDate { get; set; }
        /// <summary>
        /// Empty strings read back as null, so an empty CSV cell gives a null name or surname; the
        /// other fields keep empty strings as they are.
        /// </summary>
        public string Name { get => string.IsNullOrEmpty(_name) ? null : _name; set => _name = value; }
        public string Surname { get => string.IsNullOrEmpty(_surname) ? null : _surname; set => _surname = value; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Key1 { get; set; }
        public string Key2 { get; set; }
        public string Key3 { get; set; }
        public string DepartmentName { get; set; }
        public string AccessRightsName { get; set; }
        public string Blocked { get; set; }
    }
}

namespace ControllerApp.Helpers
{
    public class CsvKeyUserMapping : CsvMapping<KeyUserExportModel>
    {
        /// <summary>
        /// Indexes are zero-based column positions; changing one shifts which CSV value lands in
        /// which property.
        /// </summary>
        public CsvKeyUserMapping()
            : base()
        {
            MapProperty(0, x => x.ExpireDate);
            MapProperty(1, x => x.Name);
            MapProperty(2, x => x.Surname);
            MapProperty(3, x => x.Phone);
            MapProperty(4, x => x.Email);
            MapProperty(5, x => x.Key1);
            MapProperty(6, x => x.Key2);
            MapProperty(7, x => x.Key3);
            MapProperty(8, x => x.DepartmentName);
            MapProperty(9, x => x.AccessRightsName);
            MapProperty(10, x => x.Blocked);
        }
    }
}
