namespace Models.Common
{
    /// <summary>
    /// A schema, table or column of the database as the SQL interface screen lists it: its id and name.
    /// </summary>
    public class SqlInterfaceTabelNameModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
