// Stand-in for the Net2 client library's result views: each wraps what the site's database returned.
using System;
using System.Collections.Generic;
using System.Data;

namespace Paxton.Net2.OemClientLibrary
{
    public interface IOperators
    {
        Dictionary<int, string> UsersDictionary();
    }

    public interface IUserView
    {
        int AccessLevelId { get; }
        int DepartmentId { get; }
        bool AntiPassbackUser { get; }
        bool AlarmUser { get; }
        string FirstName { get; }
        string MiddleName { get; }
        string Surname { get; }
        string Extension { get; }
        string PIN { get; }
        DateTime ActivationDate { get; }
        bool Active { get; }
        string Fax { get; }
        DateTime ExpiryDate { get; }
    }

    internal class Operators : IOperators
    {
        private readonly Dictionary<int, string> m_Operators;

        public Operators(Dictionary<int, string> operators)
        {
            m_Operators = operators;
        }

        public Dictionary<int, string> UsersDictionary()
        {
            return m_Operators;
        }
    }

    /// <summary>
    /// One row of UsersEx.
    /// </summary>
    internal class UserView : IUserView
    {
        private readonly DataRow m_Row;

        public UserView(DataRow row)
        {
            m_Row = row;
        }

        private T Field<T>(string column)
        {
            return m_Row[column] is DBNull ? default(T) : (T)Convert.ChangeType(m_Row[column], typeof(T));
        }

        public int AccessLevelId { get { return Field<int>("AccessLevelID"); } }
        public int DepartmentId { get { return Field<int>("DepartmentID"); } }
        public bool AntiPassbackUser { get { return Field<bool>("AntiPassbackUser"); } }
        public bool AlarmUser { get { return Field<bool>("AlarmUser"); } }
        public string FirstName { get { return Field<string>("FirstName"); } }
        public string MiddleName { get { return Field<string>("MiddleName"); } }
        public string Surname { get { return Field<string>("Surname"); } }
        public string Extension { get { return Field<string>("Extension"); } }
        public string PIN { get { return Field<string>("PIN"); } }
        public DateTime ActivationDate { get { return Field<DateTime>("ActivationDate"); } }
        public bool Active { get { return Field<bool>("Active"); } }
        public string Fax { get { return Field<string>("Fax"); } }
        public DateTime ExpiryDate { get { return Field<DateTime>("ExpiryDate"); } }
    }

    public class UserRecords
    {
        private readonly Dictionary<int, IUserView> m_Users;

        internal UserRecords(Dictionary<int, IUserView> users)
        {
            m_Users = users;
        }

        public Dictionary<int, IUserView> UsersList()
        {
            return m_Users;
        }
    }

    public class DoorRecords
    {
        private readonly DataSet m_Doors;

        internal DoorRecords(DataSet doors)
        {
            m_Doors = doors;
        }

        public DataSet DoorsDataSource { get { return m_Doors; } }
    }
}
