/*
 * Person is an employee read from hr_v_personInfo by person code: name, department, job,
 * department-person code, email and mobile. The static helpers cover other lookups: GetPerson
 * finds one person by code or name, Query runs a LIKE search, and GetPage returns one page of a
 * LIKE search. When no row matches a code, the constructor leaves every field null.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    [Serializable]
    public class Person
    {
        public Person()
        {
        }

        public Person(string code)
        {
            String cmdText = "SELECT * FROM hr_v_personInfo WHERE cPsn_Num=" +  SqlDb.QuotedStr(code);
            SqlDataReader dreader = SqlDb.GetDataReader(cmdText);
            if (dreader.Read())
            {
                _Code = dreader["cPsn_Num"].ToString();
                _Name = dreader["cPsn_Name"].ToString();
                _DepCode = dreader["cDept_Num"].ToString();
                _DepName = dreader["cDepName"].ToString();
                _JobCode = dreader["cjobcode"].ToString();
                _JobName = dreader["vjobName"].ToString();
                _ParentCode = dreader["cDepPerson"].ToString();
                _Email = dreader["cPsnEmail"].ToString();
                _Mobile = dreader["cPsnMobilePhone"].ToString();
            }

            dreader.Close();
        }

        /// <summary>
        /// The session argument is not read; this overload only delegates to the code constructor.
        /// </summary>
        public Person(string code, UFIDA.U8.HR.Framework.UserSession us) : this(code)
        {
        }

        public static Person GetPerson(string idOrName)
        {
            // The value is matched against both code and name, and the first row read wins when
            // several match. That row's code is then loaded again through the constructor, a
            // second query.
            string cmdText = String.Format("SELECT * FROM hr_v_personInfo WHERE cPsn_Num={0} OR cPsn_Name={1}", SqlDb.QuotedStr(idOrName), SqlDb.QuotedStr(idOrName));
            SqlDataReader dreader = SqlDb.GetDataReader(cmdText);
            if (dreader.Read())
            {
                string value = dreader["cPsn_Num"].ToString();
                Person person = new Person(value);
                dreader.Close();
                return person;
            }

            dreader.Close();
            return null;
        }

        public static System.Data.DataTable Query(string id)
        {
            // Single quotes are doubled so the value fits inside the '%...%' literal. Null becomes
            // empty, and '%%' matches every code, so the search returns all rows that pass the
            // rCheckInFlag filter.
            string safeId = id == null ? "" : id.Replace("'", "''");
            string sql = string.Format("SELECT DISTINCT cPsn_Num, cPsn_Name, cDept_Num, cDepName FROM hr_v_personInfo WHERE (cPsn_Num LIKE '%{0}%' OR cPsn_Name LIKE '%{1}%') AND rCheckInFlag='1' ORDER BY cDept_Num, cPsn_Num", safeId, safeId);
            return SqlDb.GetDataTable(sql);
        }

        public static System.Data.DataTable GetPage(string id, int pageSize, int pageIndex)
        {
            // Paging skips the first pageSize*(pageIndex-1) codes in sort order and takes the next
            // pageSize. For example, pageSize 20 and pageIndex 3 give recordNum 40: the inner
            // query picks the first 40 matching codes and the outer query returns the next 20.
            // pageIndex 1 gives TOP 0, so nothing is skipped.
            string sql = "select top @pageSize * from hr_v_personInfo where cPsn_Num not in (select top @recordNum cPsn_Num from hr_v_personInfo @where @sort)@and @sort";

            string safeId = id == null ? "" : id.Replace("'", "''");
            string where = string.Format("WHERE (cPsn_Num LIKE '%{0}%' OR cPsn_Name LIKE '%{1}%')", safeId, safeId);
            string and = string.Format(" AND (cPsn_Num LIKE '%{0}%' OR cPsn_Name LIKE '%{1}%')", safeId, safeId);
            string sort = "ORDER BY cDept_Num, cPsn_Num";
            int recordNum = pageSize * (pageIndex - 1);

            // Placeholders are replaced as plain text. string.Replace changes every occurrence, so
            // both @sort markers get the ORDER BY.
            sql = sql.Replace("@pageSize", pageSize.ToString());
            sql = sql.Replace("@recordNum", recordNum.ToString());
            sql = sql.Replace("@where", where);
            sql = sql.Replace("@and", and);
            sql = sql.Replace("@sort", sort);

            return SqlDb.GetDataTable(sql);
        }

        #region Property

        private string _Code;

        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Email;

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        private string _Mobile;

        public string Mobile
        {
            get { return _Mobile; }
            set { _Mobile = value; }
        }

        private string _DepCode;

        public string DepCode
        {
            get { return _DepCode; }
            set { _DepCode = value; }
        }

        private string _DepName;

        public string DepName
        {
            get { return _DepName; }
            set { _DepName = value; }
        }

        private string _JobCode;

        public string JobCode
        {
            get { return _JobCode; }
            set { _JobCode = value; }
        }

        private string _JobName;

        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }

        private string _ParentCode;

        public string ParentCode
        {
            get { return _ParentCode; }
            set { _ParentCode = value; }
        }

        private Person _Parent;

        public Person Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        private Person _Brothers;

        public Person[] Brothers
        {
            get { return null; }
        }

        private Person _Childs;

        public Person[] Childs
        {
            get { return null; }
        }

        #endregion
    }
}
