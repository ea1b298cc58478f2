using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The location lists of the screens: every location, and the locations a user may reach. In a list for a
    /// drop-down, Name holds the text the kind asks for and Arabic_Name the Arabic name as stored.
    /// </summary>
    public partial class LocationRepository
    {
        public LocationModel GetById(int locationCode)
        {
            return Query("WHERE LocationCode = @locationCode", new { locationCode }, DropDownTextKinds.None).FirstOrDefault();
        }

        /// <summary>Every location, named in the repository's language.</summary>
        public List<LocationModel> GetLocations()
        {
            return Query(string.Empty, null, DropDownTextKinds.Name);
        }

        /// <summary>The locations with these codes: the locations the user may reach.</summary>
        public List<LocationModel> GetLocationsAccess(List<int> locationCodes, DropDownTextKinds textKind = DropDownTextKinds.Name)
        {
            return Query("WHERE LocationCode IN @locationCodes", new { locationCodes = locationCodes ?? new List<int>() }, textKind);
        }

        private List<LocationModel> Query(string where, object parameters, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var locations = connection.Query<LocationModel>("SELECT LocationCode, Name, Arabic_Name FROM Location " + where + " ORDER BY LocationCode", parameters).ToList();
                if (textKind != DropDownTextKinds.None)
                    locations.ForEach(p => p.Name = DropDownText.Of(p.LocationCode.ToString(), p.Name, p.Arabic_Name, LanguageId, textKind));
                return locations;
            }
        }
    }
}
