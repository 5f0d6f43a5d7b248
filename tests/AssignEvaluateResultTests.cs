/*
 * End-to-end tests of the plan lifecycle, each starting with Sample.Seed. Assigning evaluators and
 * releasing every check object moves the plan from "2" to "3". Submitting all evaluations,
 * including the self evaluation, moves it to "4". Summing results then yields weighted scores with
 * two decimals that can be overwritten by hand.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class AssignEvaluateResultTests
    {
        [Fact]
        public void AssignEvaluators()
        {
            Sample.Seed();
            // A second, unreleased check object for E02 keeps the plan at "2" after only E01 is
            // released. The plan reaches "3" only once E02's detail is submitted as well.
            Db.Exec("insert into hr_pf_CheckObject (PK_hr_pf_CheckObject, fk_PK_hr_pf_PfTable, rPerson, bReleaseState, bAuditState, nObjectState) values ('55555555-0000-0000-0000-000000000003', '" + Sample.Table + "', 'E02', 0, 0, 1)");
            PFTableDetail detail = Sample.Assign();
            new TableDtlManager().Save(detail);

            Assert.Equal(3, Db.Scalar("select count(*) from hr_pf_TableDetail where rPersonChecked='E01'"));
            Assert.Equal(3, Db.Scalar("select count(*) from hr_pf_EVGrade where rPersonChecked='E01'"));
            Assert.Equal(2, Db.Scalar("select count(*) from hr_pf_WordScore where cPsn_Num='E01'"));
            Assert.Equal("2", new PfPlan(Sample.Plan).rPlanState);

            // This submits for account "001" and year "2026". The rights counted at the end for
            // that account and year come from these submits.
            new TableDtlManager().Submit(detail, new ArrayList(new string[] { "E01" }), "001", "2026");
            Assert.True(new CheckObject(Sample.Table, "1", "E01").bReleaseState);
            Assert.Equal("2", new PfPlan(Sample.Plan).rPlanState);
            EntityBuilder.GetPFTableDetail(Sample.Table, "1", "E02").Submit();
            Assert.Equal("3", new PfPlan(Sample.Plan).rPlanState);
            Assert.Equal(2, Db.Scalar("select count(*) from hr_pf_EvaluatorAuth where cAcc_Id='001' and iYear='2026'"));
        }

        [Fact]
        public void Evaluate()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // M01's two grades at 80 are submitted, but the plan stays "3" because E01's self
            // evaluation is still open. It reaches "4" only after E01 evaluates.
            Sample.Evaluate("M01", 80);

            Assert.Equal(2, Db.Scalar("select count(*) from hr_pf_EVGrade where rCheckPerson='M01' and nStandardValue=80 and bSubmitState=1"));
            Assert.Equal(80.0, Db.Scalar("select nCalScore from hr_pf_WordScore where rCheckPerson='M01'"));
            Assert.Equal("3", new PfPlan(Sample.Plan).rPlanState);

            PFEvaluate self = EntityBuilder.GetPFEvaluate(Sample.Table, "1", "E01", "E01", "E01", 0);
            Assert.True(self.IsSelfEva);
            Assert.False(EntityBuilder.GetPFEvaluate(Sample.Table, "1", "E01", "M01", "M01", 0).IsSelfEva);
            // 直接上级的阅读权限不含本人关系，看不到张三的自评
            Assert.True(EntityBuilder.GetPFEvaluate(Sample.Table, "1", "E01", "E01", "M01", 0).IsEmpty);
            // Clear empties the loaded evaluation's index rows and text in memory. The later self
            // evaluation still completes the plan.
            self.Clear();
            Assert.Empty(self.IndexSet.Rows);
            Assert.Equal("", self.Text);
            Sample.Evaluate("E01", 90);
            Assert.Equal("4", new PfPlan(Sample.Plan).rPlanState);
        }

        [Fact]
        public void Results()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            Sample.Evaluate("M01", 80);
            Sample.Evaluate("E01", 90);

            PFResult result = EntityBuilder.GetPFResult(Sample.Table, "1", "M01");
            new ResultManager().Sum(result, "E01");

            // 工作质量 0.7*80+0.3*90=83，工作目标 80；总分 0.6*83+0.4*80=81.8
            Assert.Equal("83.00", Db.Scalar("select vGradeResult from hr_pf_GradeResult where fk_PK_hr_pf_Indexes='" + Sample.I1 + "'"));
            Assert.Equal("83.00", Db.Scalar("select cItem01 from hr_pf_TotalResult0001"));
            // GetSore returns the stored gather grade as text, formatted to two decimals after
            // Sum.
            Assert.Equal("81.80", PFResultSum.GetSore(Sample.Table, "1", "E01"));
            Assert.Equal("81.80", Db.Scalar("select vGatherGrade from hr_pf_TotalResult0001"));

            PFResultSum sum = new PFResultSum(Sample.Table, "1");
            // A text grade saved over the numeric total is returned as stored, not recomputed.
            sum.ScoreSet.Rows[0]["vGatherGrade"] = "良";
            sum.Save();
            Assert.Equal("良", PFResultSum.GetSore(Sample.Table, "1", "E01"));
        }
    }
}
