/*
 * Tests the view managers behind the review screens: process progress per table, work reports,
 * evaluation views and result cards. Each test reseeds through Sample.Seed and inserts extra rows
 * with Db.Exec to reach the state it checks. Assertions compare exact display strings and
 * exception messages.
 */
using System;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class ViewTests
    {
        [Fact]
        public void ProcessView()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            Sample.Evaluate("M01", 80);
            // Makes M01 principal of both checked objects and adds a table T3 with no check
            // objects, so that all three process view types occur.
            Db.Exec("insert into hr_pf_Principal values ('" + Sample.CheckObject + "', '" + Sample.Table + "', 'M01', 1, 1, 1, 1)",
                "insert into hr_pf_Principal values ('" + Sample.DeptCheckObject + "', '" + Sample.DeptTable + "', 'M01', 1, 1, 1, 1)",
                "insert into hr_pf_PfTable values ('" + Guid.NewGuid() + "', '" + Sample.Plan + "', 'T3', '空表', '1', '1')");
            ProcessViewManager manager = new ProcessViewManager();
            // The person table reports type "1", the department table "2" and the empty table "0";
            // an unknown table key throws.
            Assert.Equal("1", manager.GetTableProcessViewType(Sample.Table));
            Assert.Equal("2", manager.GetTableProcessViewType(Sample.DeptTable));
            Assert.Equal("0", manager.GetTableProcessViewType(Db.Scalar("select PK_hr_pf_PfTable from hr_pf_PfTable where vMeasureTableCode='T3'").ToString()));
            Assert.Equal("数据错误，没找到相应的量表，请刷新功能树！", Assert.Throws<Exception>(() => manager.GetTableProcessViewType(Guid.NewGuid().ToString())).Message);

            // Every view type returns the same basic person and department columns, and the
            // department begin date is formatted yyyy-MM-dd.
            foreach (string type in new string[] { "0", "1", "2" })
            {
                DataRow person = manager.GetProcessView(Sample.Table, "1", type, "M01").Rows[0];
                Assert.Equal("张三", person["cPsn_name"]);
                Assert.Equal("工程师", person["vjobname"]);
                Assert.Equal("未开始", person["rResultStateValue"]);
                DataRow dept = manager.GetProcessView(Sample.DeptTable, "2", type, "M01").Rows[0];
                Assert.Equal("2020-03-04", dept["DptBeginDate"]);
            }
            DataRow steps = manager.GetProcessView(Sample.Table, "1", "1", "M01").Rows[0];
            // In view type 1 the detail step shows as done after M01's evaluation.
            Assert.Equal("已完成", steps["rTableDetailStateValue"]);
            // E02 sees no rows.
            Assert.Empty(manager.GetProcessView(Sample.Table, "1", "1", "E02").Rows);
            // Expects {2, 1} after only M01 has evaluated.
            Assert.Equal(new int[] { 2, 1 }, manager.GetEvaluateRate("1", Sample.CheckObject));
        }

        [Fact]
        public void WorkReport()
        {
            Sample.Seed();
            PFWorkReportManger report = new PFWorkReportManger(Sample.Table, "1", "E01");
            // Save keeps a draft: the content can be read but IsSubmit stays false. Submmit
            // replaces the content and marks it submitted.
            report.Save("上半年总结");
            Assert.Equal("上半年总结", report.GetReportContent());
            Assert.False(report.IsSubmit());
            report.Submmit("全年总结");
            Assert.True(report.IsSubmit());
            Assert.Equal("全年总结", report.GetReportContent());
            Assert.Equal(Sample.CheckObject, report.GetPKRecord());
            // A checkee with no report gets an empty string back.
            Assert.Equal("", new PFWorkReportManger(Sample.Table, "1", "E02").GetReportContent());
        }

        [Fact]
        public void EvaluationView()
        {
            Sample.Seed();
            EvaluateViewManager manager = new EvaluateViewManager();
            Assert.Equal("E01", manager.GetCheckObjects("1", Sample.CheckObject).Rows[0]["rPerson"]);
            // An empty key yields no rows; type "2" returns department names.
            Assert.Empty(manager.GetCheckObjects("1", "").Rows);
            Assert.Equal("研发部", manager.GetCheckObjects("2", Db.List(Sample.DeptCheckObject)).Rows[0]["cDepName"]);

            string msg = "";
            // msg collects name(code) of checkees not yet released. Before release the returned
            // list is empty and E01 is named; after release one entry comes back and msg stays
            // empty.
            Assert.Empty(manager.CheckReleaseCheckee(Sample.Table, "1", Db.List(Sample.CheckObject), ref msg));
            Assert.Equal("张三(E01)", msg);
            Sample.AssignAndRelease();
            msg = "";
            Assert.Single(manager.CheckReleaseCheckee(Sample.Table, "1", Db.List(Sample.CheckObject), ref msg));
            Assert.Equal("", msg);

            DataTable view = manager.GetEvaluateView(Sample.Table, "1", "E01");
            // E01 has two evaluation rows, and the first is not yet submitted.
            Assert.Equal(2, view.Rows.Count);
            Assert.Equal("否", view.Rows[0]["bSubmitStateDesc"]);
            Assert.Equal(2, manager.GetEvaluateView(Sample.Table, "1", Db.List(Sample.CheckObject)).Rows.Count);
            // An empty DataList returns no rows.
            Assert.Empty(manager.GetEvaluateView(Sample.Table, "1", new DataList()).Rows);
        }

        [Fact]
        public void ResultCards()
        {
            Sample.Seed();
            // Two cards driven by different tables, only card 1 granted to auth id R1, and card
            // codes "1,2" set for the person table.
            Db.Exec("insert into hr_bd_rpt values (1, '考核结果卡', 2, 'hr_pf_TotalResult0001')",
                "insert into hr_bd_rpt values (2, '部门结果卡', 2, 'hr_pf_GatherGrade')",
                "insert into hr_bd_rpt_auth values (1, 'R1')",
                "insert into hr_sys_setdict_base values ('hr_pf_TotalResult0001', 'vGatherGrade')",
                "insert into hr_pf_PfTableInfo (fk_PK_hr_pf_PfTable, vResultCardCode) values ('" + Sample.Table + "', '1,2')",
                "insert into hr_pf_GatherGrade (fk_PK_hr_pf_PfTable, cDepCode, vGatherGrade) values ('" + Sample.DeptTable + "', 'D1', '良')",
                "update hr_pf_TotalResult0001 set vGatherGrade='优'");
            PFCardManager cards = new PFCardManager();
            Assert.Equal("考核结果卡", cards.GetCardByAuthId("R1").Rows[0]["vRptName"]);
            Assert.Equal("没有相应的卡片！", Assert.Throws<Exception>(() => cards.GetCardByAuthId("R2")).Message);
            // The person table lists both configured cards; the department table has none
            // configured and throws.
            Assert.Equal(2, cards.GetResultCardByTableId(Sample.Table).Rows.Count);
            Assert.Equal("没有对应的卡片", Assert.Throws<Exception>(() => cards.GetResultCardByTableId(Sample.DeptTable)).Message);
            // Card codes are split from the comma list in order.
            Assert.Equal(new string[] { "1", "2" }, new System.Collections.ArrayList(cards.GetTableCardCodes(Sample.Table)).ToArray());

            // The drive table and key column come from card 1's definition; the same key column is
            // reused with the gather table in the department queries.
            string drive = cards.GetDriveTableByCardCode("1");
            string key = cards.GetDriveTableKeyByCardCode("1");
            Assert.Equal("优", cards.GetResultCardData(drive, key, Sample.Table, "1", "E01").Rows[0]["vGatherGrade"]);
            // The overloads take either a DataList of person codes or a quoted SQL list.
            Assert.Equal("张三", cards.GetResultCardDataByCheckeeInfo(drive, key, Sample.Table, "1", Db.List("E01")).Rows[0]["cPsn_name"]);
            Assert.Equal("良", cards.GetResultCardDataByCheckeeInfo("hr_pf_GatherGrade", key, Sample.DeptTable, "2", "'D1'").Rows[0]["vGatherGrade"]);
            Assert.Equal("研发部", cards.GetResultCardData("hr_pf_GatherGrade", key, Sample.DeptTable, "2", "M01").Rows[0]["cDepName"]);
        }
    }
}
