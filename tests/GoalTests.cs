/*
 * Tests work goals and progress reports for E01 under index I2 of the sample table. Goals reloads
 * the set from the database on each call, so every reload sees only saved data. Goal tests cover
 * saving, auditing, weight reset, a stale update that fails, and the validation messages raised by
 * Save and Audit. Progress-report tests show that reports can be saved and submitted only when
 * valid, that submitting needs an audited goal, and that a failed call rolls the rows back.
 */
using System;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class GoalTests
    {
        // 工作目标页：第一次打开时按“工作目标”指标建好一个目标
        private static PFWorkGoal Goals()
        {
            return new PFWorkGoalManger().GetWorkGoalSet(Sample.Table, "1", "E01");
        }

        /// <summary>
        /// Adds an unaudited goal row with code "2" and the given weight under I2. It stays in
        /// memory until a manager call saves it.
        /// </summary>
        private static DataRow AddGoal(PFWorkGoal goals, string name, double power)
        {
            DataRow row = goals.UIGridSet.NewRow();
            row["PK_hr_pf_WorkGoal"] = Guid.NewGuid();
            row["fk_PK_hr_pf_PfTable"] = Sample.Table;
            row["fk_PK_hr_pf_TableIndex"] = Sample.I2;
            row["fk_PK_hr_pf_CheckObject"] = Sample.CheckObject;
            row["vGoalCode"] = "2";
            row["vGoalName"] = name;
            row["nPower"] = power;
            row["bAudit"] = false;
            goals.UIGridSet.Rows.Add(row);
            return row;
        }

        // 合格的目标(名称、权重 100%)改动一处后保存的错误
        private static string SaveError(Action<PFWorkGoal, DataRow> change)
        {
            PFWorkGoal goals = Goals();
            DataRow goal = goals.UIGridSet.Rows[0];
            // The goal created on first load is valid once it has a name, because its weight
            // already makes 100%. Each change then breaks exactly one rule.
            goal["vGoalName"] = "上线新系统";
            change(goals, goal);
            return Assert.Throws<Exception>(() => new PFWorkGoalManger().Save(goals)).Message;
        }

        [Fact]
        public void WorkGoals()
        {
            Sample.Seed();
            PFWorkGoalManger manager = new PFWorkGoalManger();
            PFWorkGoal goals = Goals();
            // A second load still returns one row, so the goal is created only once.
            Assert.Single(Goals().UIGridSet.Rows);
            DataRow first = goals.UIGridSet.Rows[0];
            first["vGoalName"] = "上线新系统";
            first["nPower"] = 0.6;
            AddGoal(goals, "培训新人", 0.4);
            manager.Save(goals);
            // Saving the unchanged set again adds no rows.
            manager.Save(goals);
            Assert.Equal(2, Goals().UIGridSet.Rows.Count);

            string pk = first["PK_hr_pf_WorkGoal"].ToString();
            Assert.Equal("上线新系统", manager.GetWorkGoalByPK(pk).vGoalName);
            Assert.Null(manager.GetWorkGoalByPK(Guid.NewGuid().ToString()));
            // Filtered by index I2, the set holds both goals.
            Assert.Equal(2, manager.GetWorkGoalSet(Sample.Table, "1", Sample.I2, "E01").UIGridSet.Rows.Count);

            first["bAudit"] = true;
            manager.Audit(goals);
            goals = Goals();
            goals.UIGridSet.Select("vGoalName='培训新人'")[0]["nPower"] = 0.1;
            AddGoal(goals, "写文档", 0.1);
            manager.ResetPower(goals, Sample.I2);
            // Both sides are converted to float so the check does not depend on how the weight
            // column is read back.
            Assert.Equal(0.2f, Convert.ToSingle(goals.UIGridSet.Select("vGoalName='培训新人'")[0]["nPower"]));
            manager.SaveEvGoal(goals);
            Assert.Equal(3, Db.Scalar("select count(*) from hr_pf_WorkGoal"));

            Db.Exec("insert into hr_pf_ProgressReport (fk_PK_hr_pf_PfTable, fk_PK_hr_pf_WorkGoal) values ('" + Sample.Table + "', '" + pk + "')");
            // 目标已被他人改动，更新失败：已删目标的进度报告仍在
            goals = Goals();
            goals.UIGridSet.Select("vGoalName='上线新系统'")[0].Delete();
            goals.UIGridSet.Select("vGoalName='写文档'")[0]["vGoalCode"] = "3";
            // This changes the row behind the loaded set, making the pending edit stale so that
            // Update throws. The goal deleted in the same call keeps its progress report, so that
            // delete did not take effect.
            Db.Exec("update hr_pf_WorkGoal set vGoalCode='9' where vGoalName='写文档'");
            Assert.ThrowsAny<Exception>(() => manager.Update(goals));
            Assert.Equal(1, Db.Scalar("select count(*) from hr_pf_ProgressReport"));
            goals = Goals();
            goals.UIGridSet.Select("vGoalName='写文档'")[0].Delete();
            goals.UIGridSet.Select("vGoalName='上线新系统'")[0].Delete();
            // From a fresh load, deleting both goals succeeds. It also removes the progress report
            // of the goal that had one.
            manager.Update(goals);
            Assert.Equal(1, Db.Scalar("select count(*) from hr_pf_WorkGoal"));
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_ProgressReport"));
            // Table type "1" resolves the checkee to a person and "2" to a department.
            Assert.Equal("张三", ((Person)manager.GetCheckee("1", "E01")).Name);
            Assert.Equal("研发部", ((Department)manager.GetCheckee("2", "D1")).Name);
        }

        [Fact]
        public void WorkGoalRules()
        {
            Sample.Seed();
            Assert.Equal("目标权重应该为0%到100%之间的数值，请重输！", SaveError((g, r) => r["nPower"] = 1.5));
            Assert.Equal("序号含有非法字符@#$%^&*", SaveError((g, r) => r["vGoalCode"] = "1@"));
            Assert.Equal("目标名称含有非法字符@#$%^&*", SaveError((g, r) => r["vGoalName"] = "上线#系统"));
            Assert.Equal("请输入序号!", SaveError((g, r) => r["vGoalCode"] = ""));
            // A name of only spaces counts as missing.
            Assert.Equal("请输入目标名称!", SaveError((g, r) => r["vGoalName"] = " "));
            Assert.Equal("请输入权重!", SaveError((g, r) => r["nPower"] = DBNull.Value));
            Assert.Equal("预计完成时间应该晚于预计开始时间！", SaveError((g, r) =>
            {
                r["dPlanBeginDate"] = new DateTime(2026, 5, 1);
                r["dPlanEndDate"] = new DateTime(2026, 4, 1);
            }));
            Assert.Equal("本系统的日期范围要求在1900-1-1到2999-12-31之间！", SaveError((g, r) => r["dPlanBeginDate"] = new DateTime(1800, 5, 1)));
            // A single goal at 0.5 sums to 50%, not 100%.
            Assert.Equal("同一指标下的工作目标的权重和不等于100%！", SaveError((g, r) => r["nPower"] = 0.5));
            Assert.Equal("目标名称不允许重复！", SaveError((g, r) =>
            {
                r["nPower"] = 0.5;
                // Two goals at 0.5 each pass the weight rule, so the duplicate name is what fails.
                AddGoal(g, "上线新系统", 0.5);
            }));

            PFWorkGoal goals = Goals();
            goals.UIGridSet.Rows[0]["vGoalName"] = "上线新系统";
            AddGoal(goals, "写文档", 0.5);
            // The default goal's full weight plus 0.5 exceeds 100%.
            Assert.Equal("同一指标下的工作目标的权重和不等于100%！", Assert.Throws<Exception>(() => new PFWorkGoalManger().Audit(goals)).Message);
            // The failed Audit rolls the set back: the added goal is gone, and the name is null
            // both in memory and in the table.
            Assert.Single(goals.UIGridSet.Rows);
            Assert.Equal(DBNull.Value, goals.UIGridSet.Rows[0]["vGoalName"]);
            Assert.Equal(DBNull.Value, Db.Scalar("select vGoalName from hr_pf_WorkGoal"));
        }

        [Fact]
        public void ProgressReports()
        {
            Sample.Seed();
            PFWorkGoal goals = Goals();
            goals.UIGridSet.Rows[0]["vGoalName"] = "上线新系统";
            goals.UIGridSet.Rows[0]["bAudit"] = true;
            // The goal is audited first because Submit rejects reports whose goal is unaudited.
            new PFWorkGoalManger().Audit(goals);
            string goal = goals.UIGridSet.Rows[0]["PK_hr_pf_WorkGoal"].ToString();

            PFProgressReportManger manager = new PFProgressReportManger();
            PFProgressReport reports = manager.GetProgressReportSet(Sample.Table, "1", "E01");
            // Reloading still gives one report for the single goal.
            Assert.Single(manager.GetProgressReportSet(Sample.Table, "1", "E01").UIGridSet.Rows);
            DataRow report = reports.UIGridSet.Rows[0];
            Assert.Equal("上线新系统", report["vGoalName"]);
            Assert.Equal("工作目标", report["vStandardName"]);
            report["nDegree"] = 50;
            report["dRealBeginDate"] = new DateTime(2026, 3, 1);
            manager.Save(reports);
            report["bSubmitState"] = true;
            manager.Submit(reports);
            report["bAudit"] = true;
            manager.Audit(reports);
            DataTable byGoal = manager.GetProgressReportDataByGoal(goal);
            // The degree reads back as a double.
            Assert.Equal(50.0, byGoal.Rows[0]["nDegree"]);
            Assert.Equal(true, byGoal.Rows[0]["bAudit"]);
            Assert.Equal("张三", ((Person)manager.GetCheckee("1", "E01")).Name);
        }

        [Fact]
        public void ProgressReportRules()
        {
            Sample.Seed();
            // Called only so the default, unaudited goal exists for the report set.
            Goals();
            PFProgressReportManger manager = new PFProgressReportManger();
            PFProgressReport reports = manager.GetProgressReportSet(Sample.Table, "1", "E01");
            DataRow report = reports.UIGridSet.Rows[0];
            report["dRealBeginDate"] = new DateTime(2026, 3, 1);
            Assert.Equal("请输入待审核的进展报告的完成程度!", Assert.Throws<Exception>(() => manager.Save(reports)).Message);
            report["nDegree"] = 120;
            Assert.Equal("完成程度应该为0到100之间的数值，请重输!", Assert.Throws<Exception>(() => manager.Save(reports)).Message);
            report["nDegree"] = 50;
            report["dRealBeginDate"] = new DateTime(2026, 5, 1);
            report["dRealEndDate"] = new DateTime(2026, 4, 1);
            // Report dates reuse the goal's date messages.
            Assert.Equal("预计完成时间应该晚于预计开始时间！", Assert.Throws<Exception>(() => manager.Save(reports)).Message);
            report["dRealEndDate"] = new DateTime(3000, 1, 1);
            Assert.Equal("本系统的日期范围要求在1900-1-1到2999-12-31之间！", Assert.Throws<Exception>(() => manager.Save(reports)).Message);
            report["dRealEndDate"] = DBNull.Value;
            Assert.Equal("进展报告对应的工作目标还没有被审核,请先审核对应的工作目标!", Assert.Throws<Exception>(() => manager.Submit(reports)).Message);
            // The failed Submit rolls the row back, so the degree is null again.
            Assert.Equal(DBNull.Value, report["nDegree"]);
        }
    }
}
