/*
 * Test helpers over SqlDb. Fresh points the static SqlDb.ConnectionString at a new file and builds
 * the schema there. It then creates a UserSession on the same connection string. Parallel runs are
 * disabled because this static connection string and the session are shared by all tests, so
 * concurrent tests would overwrite each other's database.
 */
using System;
using System.IO;
using SelsaRo.U8.HR.Performance.Web.BL;
using UFIDA.U8.HR.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    // 每个测试一个由 db/schema.sql 建成的新库；SqlDb 与登录会话都指向它
    public static class Db
    {
        public static UserSession Fresh()
        {
            // A GUID in the file name gives every call its own database under the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "pf-" + Guid.NewGuid().ToString("N") + ".db");
            string cs = "Data Source=" + file;
            SqlDb.ConnectionString = cs;
            // The connection string must be set before this call. The whole schema script is run
            // as one Exec.
            SqlDb.Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "schema.sql")));
            return new UserSession(cs);
        }

        public static void Exec(params string[] sqls)
        {
            foreach (string sql in sqls)
            {
                SqlDb.Exec(sql);
            }
        }

        /// <summary>
        /// Builds a DataList from the given items with AddRange, keeping their order.
        /// </summary>
        public static DataList List(params string[] items)
        {
            DataList list = new DataList();
            list.AddRange(items);
            return list;
        }

        public static object Scalar(string sql)
        {
            return SqlDb.GetScalar(sql);
        }
    }
}
