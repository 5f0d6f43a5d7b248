/*
 * Drives the save, submit and authorisation paths with input that must be rejected, and checks the
 * exact error messages and that nothing was written. SaveError builds a fresh assignment through
 * Sample.Assign, applies one change and returns the message that Save throws. Row picks the first
 * detail row for an index and relation. The other tests change plan and check-object flags in the
 * database between calls, so that a different guard fails each time.
 */
using System;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    // 考评设置与评价所依赖的检查
    public class RuleTests
    {
        private static string SaveError(Action<PFTableDetail> change)
        {
            PFTableDetail detail = Sample.Assign();
            change(detail);
            return Assert.Throws<Exception>(() => detail.Save()).Message;
        }

        private static DataRow Row(PFTableDetail detail, string index, string relation)
        {
            // Select returns an array, so a missing index/relation pair makes the [0] access throw
            // IndexOutOfRangeException rather than return null.
            return detail.IndexSet.Select("fk_PK_hr_pf_Indexes='" + index + "' AND rCheckRelation='" + relation + "'")[0];
        }

        [Fact]
        public void TableDetailChecks()
        {
            Sample.Seed();
            // Raising the self weight from 0.3 to 0.5 makes I1's relation weights sum to 0.7 + 0.5
            // = 1.2.
            Assert.Equal("考评指标【工作质量】各考评关系的权重和不等于1！",
                SaveError(d => Row(d, Sample.I1, "4")["nCheckRelationPower"] = 0.5));
            // I2 has a single superior evaluator, so a person weight of 0.5 leaves that group's
            // sum at 0.5.
            Assert.Equal("同一指标同一维度的各考评人员的权重和不等于1！",
                SaveError(d => Row(d, Sample.I2, "2")["nCheckPersonPower"] = 0.5));
            Assert.Equal("考评对象【张三】的自评人设置不正确!",
                SaveError(d => Row(d, Sample.I1, "4")["cPsn_Name"] = "李四"));
            Assert.Equal("指定的考评人【赵六】不存在!",
                SaveError(d => Row(d, Sample.I2, "2")["cPsn_Name"] = "赵六"));
            Assert.Equal("自评人【张三】不能出现在其他考评关系上!",
                SaveError(d => Row(d, Sample.I2, "2")["cPsn_Name"] = "张三"));
            // The copy gets a new key and a person weight of 0, so the weight sums stay at 1 and
            // only the duplicate-evaluator rule fires.
            Assert.Equal("指标【工作质量】上的考评人【王经理】重复出现! ", SaveError(d =>
            {
                DataRow twin = d.IndexSet.NewRow();
                twin.ItemArray = Row(d, Sample.I1, "2").ItemArray;
                twin["PK_hr_pf_TableDetail"] = Guid.NewGuid();
                twin["nCheckPersonPower"] = 0;
                d.IndexSet.Rows.Add(twin);
            }));
            // Every Save above threw, so no detail rows reached the database.
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_TableDetail"));
        }

        [Fact]
        public void TableDetailCanDo()
        {
            Sample.Seed();
            // State "1" fails the phase rule; state "3" passes it, so the seal rule is hit next,
            // and after unsealing the audit rule is hit.
            Db.Exec("update hr_pf_Plan set rPlanState='1'");
            Assert.Equal("只有计划在细化阶段和评价阶段才能进行量表分配操作!", SaveError(d => { }));
            Db.Exec("update hr_pf_Plan set rPlanState='3', bSeal=1");
            Assert.Equal("计划【2026年度考核】已封存，不能进行量表分配操作!", SaveError(d => { }));
            Db.Exec("update hr_pf_Plan set bSeal=0", "update hr_pf_CheckObject set bAuditState=1");
            Assert.Equal("考评对象【张三】的考评结果已审核，不能进行量表分配操作!", SaveError(d => { }));
        }

        [Fact]
        public void EvaluateCanDo()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // Built while the plan is still valid; Save and Submit run the same guards as the
            // flags change beneath the object.
            PFEvaluate evaluate = EntityBuilder.GetPFEvaluate(Sample.Table, "1", "E01", "M01", "M01", 0);
            Db.Exec("update hr_pf_Plan set rPlanState='4'");
            Assert.Equal("只有计划在细化阶段和评价阶段才能进行绩效评价操作!", Assert.Throws<Exception>(() => evaluate.Save()).Message);
            Db.Exec("update hr_pf_Plan set rPlanState='3', bSeal=1");
            Assert.Equal("计划【2026年度考核】已封存，不能进行绩效评价操作!", Assert.Throws<Exception>(() => evaluate.Submit()).Message);
            Db.Exec("update hr_pf_Plan set bSeal=0", "update hr_pf_CheckObject set bAuditState=1");
            Assert.Equal("考评对象【张三】的考评结果已审核，不能进行绩效评价操作!", Assert.Throws<Exception>(() => evaluate.Save()).Message);
            Db.Exec("update hr_pf_CheckObject set bAuditState=0, bReleaseState=0");
            Assert.Equal("考评对象【张三】的考评量表还未发布，不能进行绩效评价操作!", Assert.Throws<Exception>(() => evaluate.Submit()).Message);
            // None of the rejected submits left a submitted word-score row.
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_WordScore where bSubmitState=1"));
        }

        [Fact]
        public void SavingAgainUnreleasesAndReopensEvaluation()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            Sample.Evaluate("M01", 80);
            PFTableDetail detail = EntityBuilder.GetPFTableDetail(Sample.Table, "1", "E01");
            // Moving I2 to E02 replaces that evaluator; I1 keeps M01 under an equal but separate
            // string.
            Row(detail, Sample.I2, "2")["cPsn_Name"] = "李四";
            // 页面回传的考评人编码与原值相同(另一个字符串对象)：其已录入的分数保留
            Row(detail, Sample.I1, "2")["rCheckPerson"] = new string("M01".ToCharArray());
            new TableDtlManager().Save(detail);

            // Saving again returns the plan to state "2" and withdraws the release. E02 takes over
            // I2's grade row with an unsubmitted word score, M01's I1 score of 80 survives, and no
            // word score remains submitted.
            Assert.Equal("2", new PfPlan(Sample.Plan).rPlanState);
            Assert.False(new CheckObject(Sample.Table, "1", "E01").bReleaseState);
            Assert.Equal("E02", Db.Scalar("select rCheckPerson from hr_pf_EVGrade where fk_PK_hr_pf_Indexes='" + Sample.I2 + "'"));
            Assert.Equal("80", Db.Scalar("select vStandardValue from hr_pf_EVGrade where rCheckPerson='M01' and fk_PK_hr_pf_Indexes='" + Sample.I1 + "'"));
            Assert.Equal(1, Db.Scalar("select count(*) from hr_pf_WordScore where rCheckPerson='E02' and bSubmitState=0"));
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_WordScore where bSubmitState=1"));
        }

        [Fact]
        public void AllocateAuthNamesUnknownEvaluators()
        {
            Sample.Seed();
            string message = "";
            // The evaluator list is comma-separated; the unknown X9 is reported through the ref
            // message, while M01 is still granted.
            new SelsaRo.U8.HR.Performance.BL.PerformancePlanManager().AllocateAuth("001", "2026", null, "M01,X9", false, ref message);
            Assert.Equal("考评人【X9】不在人员档案中，不能分配权限!", message);
            Assert.Equal("M01", Db.Scalar("select cPsn_Num from hr_pf_EvaluatorAuth"));

            // 已保存的考评设置中有不在人员档案中的考评人时，批量发布拒绝并指出该考评人
            Sample.AssignAndRelease();
            // Changes the saved detail directly in the database so the check inside Submit, not
            // the one inside Save, meets the unknown evaluator.
            Db.Exec("update hr_pf_TableDetail set rCheckPerson='X9' where rCheckRelation='2' and fk_PK_hr_pf_Indexes='" + Sample.I2 + "'");
            PFTableDetail detail = EntityBuilder.GetPFTableDetail(Sample.Table, "1", "E01");
            Exception error = Assert.Throws<Exception>(() => new TableDtlManager().Submit(detail, new System.Collections.ArrayList(new string[] { "E01" }), "001", "2026"));
            Assert.Equal("指定的考评人【X9】不存在!", error.Message);
        }
    }
}
