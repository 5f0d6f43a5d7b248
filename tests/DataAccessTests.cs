/*
 * Exercises the SqlDb data-access helpers on a seeded database: exec, reader, scalar, dataset
 * table naming, schema, batch updates, quoting and value checks, plus DataList and
 * CheckerIndexCollection. The error test checks the wrapped exception messages. It also checks
 * that a failed batch update leaves both the database and the DataTable as they were.
 */
using System;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void DataAccess()
        {
            Sample.Seed();
            SqlDb.Exec("update hr_hi_person set cPsnOSeat='A1' where cPsn_Num='E01'");
            var reader = SqlDb.GetDataReader("select cPsnOSeat, count(*) as n from hr_hi_person where cPsn_Num='E01'");
            Assert.True(reader.Read());
            // The column is looked up in lower case, so the test expects reader names to ignore
            // case.
            Assert.Equal("A1", reader["cpsnoseat"]);
            // Assert.Equal compares boxed values, so the count must come back as an Int32, not a
            // long. The same applies to GetScalar below.
            Assert.Equal(1, reader[1]);
            reader.Close();
            Assert.Equal(3, SqlDb.GetScalar("select count(*) from hr_hi_person"));
            // GetDataSet names its single table "t".
            Assert.Equal("t", SqlDb.GetDataSet("select * from department").Tables[0].TableName);
            Assert.Equal("cDepName", SqlDb.GetTableSchema("select cDepName from department").Rows[0]["ColumnName"]);

            DataTable people = SqlDb.GetDataTable("select * from hr_hi_person order by cPsn_Num");
            people.Rows[0]["cPsn_Name"] = "张三丰";
            // Ordered by cPsn_Num, the third row is M01, which is why M01 is gone afterwards and
            // Person("M01").Code is null.
            people.Rows[2].Delete();
            SqlDb.BatchUpdate(people, "hr_hi_person");
            // After the update the changes are accepted, so the edited row reads Unchanged.
            Assert.Equal(DataRowState.Unchanged, people.Rows[0].RowState);
            Assert.Equal("张三丰", new Person("E01").Name);
            Assert.Null(new Person("M01").Code);

            DataSet ds = SqlDb.GetDataSet("select * from department");
            ds.Tables[0].Rows[0]["cDepName"] = "产品部";
            // This overload takes the select statement instead of a table name.
            SqlDb.BatchUpdate(ds, "select * from department");
            Assert.Equal("产品部", new Department("D1").Name);

            Assert.Equal("'O''Brien'", SqlDb.QuotedStr("O'Brien"));
            Assert.Equal("''", SqlDb.QuotedStr(null));
            Assert.Equal("", SqlDb.ToStr(null));
            Assert.True(SqlDb.IsNum("1.5"));
            Assert.False(SqlDb.IsNum("abc"));
            Assert.True(SqlDb.IsBool(true));
            Assert.False(SqlDb.IsBool("yes"));

            DataList list = new DataList();
            // An empty list still renders as one empty quoted literal, not as nothing.
            Assert.Equal("''", list.ToStringForSql());
            // The repeated value is dropped, and the embedded quote is doubled in the output.
            list.AddUnique("a'b");
            list.AddUnique("a'b");
            list.AddUnique("c");
            Assert.Equal("'a''b','c'", list.ToStringForSql());

            CheckerIndexCollection cic = new CheckerIndexCollection();
            // A repeated checker–index pair is stored once. The indexes keep insertion order,
            // CheckerList counts distinct checkers (2), and an unknown checker gives null.
            cic.Add("M01", "I1");
            cic.Add("M01", "I1");
            cic.Add("M01", "I2");
            cic.Add("E02", "I1");
            Assert.Equal(new string[] { "I1", "I2" }, new System.Collections.ArrayList(cic["M01"]).ToArray());
            Assert.Equal(2, cic.CheckerList.Count);
            Assert.Null(cic["X"]);
        }

        [Fact]
        public void DataAccessErrors()
        {
            Sample.Seed();
            Assert.StartsWith("执行语句update nothing set", Assert.Throws<Exception>(() => SqlDb.Exec("update nothing set a=1")).Message);
            Assert.StartsWith("执行语句（select * from nothing）时出错", Assert.Throws<Exception>(() => SqlDb.GetDataTable("select * from nothing")).Message);

            // The table is read before another write changes the same row. The later edit
            // therefore fails the concurrency check and surfaces as the refresh message.
            DataTable stale = SqlDb.GetDataTable("select * from department");
            SqlDb.Exec("update department set cDepName='产品部'");
            stale.Rows[0]["cDepName"] = "市场部";
            Assert.Equal("在您操作时可能有其他人可变了数据，请刷新后重新操作!", Assert.Throws<Exception>(() => SqlDb.BatchUpdate(stale, "department")).Message);

            DataTable people = SqlDb.GetDataTable("select * from hr_hi_person");
            DataRow twin = people.NewRow();
            twin["cPsn_Num"] = "E01";
            // The added row duplicates E01's key, so the update fails.
            people.Rows.Add(twin);
            Assert.StartsWith("批更新数据时出错", Assert.Throws<Exception>(() => SqlDb.BatchUpdate(people, "hr_hi_person")).Message);
            // The failed update also rolls back the DataTable: the added row is removed, leaving
            // the original 3.
            Assert.Equal(3, people.Rows.Count);
            Assert.Equal(3, SqlDb.GetScalar("select count(*) from hr_hi_person"));
        }
    }
}
