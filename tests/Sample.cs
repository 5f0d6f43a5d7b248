/*
 * Builds the fixture every test relies on. Seed resets the database through Db.Fresh, inserts
 * departments, people, grade modes, the plan, two tables, three indexes, check objects and read
 * powers, and returns the session. Assign loads E01's table detail and fills in evaluators and
 * weights without saving. AssignAndRelease saves and publishes that detail, and Evaluate scores
 * and submits as one evaluator. Assign needs rows from Seed, and Evaluate's submit is rejected
 * unless the check object is released, so the helpers run in that order.
 */
using System.Collections;
using System.Data;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    // 一个计划(状态2)、一张人员量表与一张部门量表、两个指标、研发部三人：张三(E01)由王经理(M01)考评并自评
    public static class Sample
    {
        /// <summary>
        /// Fixed keys let tests write SQL against known rows; only Top, I1 and I2 share a prefix,
        /// as the top index and its two children.
        /// </summary>
        public const string Plan = "11111111-0000-0000-0000-000000000001";
        public const string Table = "22222222-0000-0000-0000-000000000001";
        public const string DeptTable = "22222222-0000-0000-0000-000000000002";
        public const string Top = "33333333-0000-0000-0000-000000000000";
        public const string I1 = "33333333-0000-0000-0000-000000000001";
        public const string I2 = "33333333-0000-0000-0000-000000000002";
        public const string NumMode = "44444444-0000-0000-0000-000000000001";
        public const string LevelMode = "44444444-0000-0000-0000-000000000002";
        public const string CheckObject = "55555555-0000-0000-0000-000000000001";
        public const string DeptCheckObject = "55555555-0000-0000-0000-000000000002";
        public const string ReadSchema = "66666666-0000-0000-0000-000000000001";

        public static UserSession Seed()
        {
            // The returned session is passed to constructors such as PfPlan and PfTable in
            // PlansAndTables.
            UserSession us = Db.Fresh();
            // The grade bands meet without overlap (100–80, 79.99–60, 59.99–0), and I1 and I2
            // weigh 0.6 and 0.4 within the person table. E01's check object starts unreleased in
            // state 1, while the department object is released in state 3.
            Db.Exec(
                "insert into department (cDepCode, cDepName, cDepPerson, iDepGrade, dDepBeginDate) values ('D1', '研发部', 'M01', 1, '2020-03-04 00:00:00')",
                "insert into hr_om_job (cJobCode, vJobName, cDepCode) values ('J1', '工程师', 'D1')",
                "insert into hr_hi_person (cPsn_Num, cPsn_Name, cDept_num, cJobCode, rCheckInFlag, cPsnEmail, cPsnMobilePhone) values ('E01', '张三', 'D1', 'J1', '1', 'e01@example.com', '13900000001')",
                "insert into hr_hi_person (cPsn_Num, cPsn_Name, cDept_num, cJobCode, rCheckInFlag) values ('M01', '王经理', 'D1', 'J1', '1')",
                "insert into hr_hi_person (cPsn_Num, cPsn_Name, cDept_num, cJobCode, rCheckInFlag) values ('E02', '李四', 'D1', 'J1', '1')",
                "insert into hr_pf_GradeMode values ('" + NumMode + "', 'N', '百分制', '', '1')",
                "insert into hr_pf_NumMode (fk_PK_hr_pf_grademode, nMaxValue, nMinValue) values ('" + NumMode + "', 100, 0)",
                "insert into hr_pf_GradeMode values ('" + LevelMode + "', 'L', '等级制', '', '2')",
                "insert into hr_pf_CharMode (fk_PK_hr_pf_grademode, vRankCode, vRankName, nUpperGrade, nLowerGrade, nStandardGrade) values ('" + LevelMode + "', '1', '优', 100, 80, 90)",
                "insert into hr_pf_CharMode (fk_PK_hr_pf_grademode, vRankCode, vRankName, nUpperGrade, nLowerGrade, nStandardGrade) values ('" + LevelMode + "', '2', '良', 79.99, 60, 70)",
                "insert into hr_pf_CharMode (fk_PK_hr_pf_grademode, vRankCode, vRankName, nUpperGrade, nLowerGrade, nStandardGrade) values ('" + LevelMode + "', '3', '差', 59.99, 0, 40)",
                "insert into hr_pf_Plan values ('" + Plan + "', 'P1', '2026年度考核', '2026-01-01 00:00:00', '2026-12-31 00:00:00', '2026-01-01 00:00:00', '2026-06-30 00:00:00', '" + NumMode + "', '2', 0, 1, 1)",
                "insert into hr_pf_PfTable values ('" + Table + "', '" + Plan + "', 'T1', '员工考核表', '1', '1')",
                "insert into hr_pf_PfTable values ('" + DeptTable + "', '" + Plan + "', 'T2', '部门考核表', '2', '2')",
                "insert into hr_pf_Indexes values ('" + Top + "', '业绩', '业绩类', null, 1)",
                "insert into hr_pf_Indexes values ('" + I1 + "', '工作质量', '质量', '" + Top + "', 2)",
                "insert into hr_pf_Indexes values ('" + I2 + "', '工作目标', '目标', '" + Top + "', 2)",
                "insert into hr_pf_TableIndex (fk_PK_hr_pf_PfTable, rStandard, nStandardPower, nTopStardardPower, nSuperiorPower, nSelfPower, rGradeMode, rIndexType, bDetail, bBrowse) values ('" + Table + "', '" + I1 + "', 0.6, 1, 0.7, 0.3, '" + NumMode + "', '1', 0, 1)",
                "insert into hr_pf_TableIndex (fk_PK_hr_pf_PfTable, rStandard, nStandardPower, nTopStardardPower, nSuperiorPower, rGradeMode, rIndexType, bDetail, bBrowse) values ('" + Table + "', '" + I2 + "', 0.4, 1, 1, '" + NumMode + "', '1', 1, 1)",
                "insert into hr_pf_TableIndex (fk_PK_hr_pf_PfTable, rStandard, nStandardPower, nTopStardardPower, nSuperiorPower, rGradeMode, rIndexType, bDetail, bBrowse) values ('" + DeptTable + "', '" + I1 + "', 1, 1, 1, '" + NumMode + "', '1', 0, 1)",
                "insert into hr_pf_IndexSource values ('" + I1 + "', 'hr_pf_TotalResult0001', 'cItem01')",
                "insert into hr_pf_IndexSource values ('" + I2 + "', 'hr_pf_TotalResult0001', 'cItem02')",
                "insert into hr_pf_CheckObject (PK_hr_pf_CheckObject, fk_PK_hr_pf_PfTable, rPerson, rPrincipal, bReleaseState, bAuditState, nObjectState) values ('" + CheckObject + "', '" + Table + "', 'E01', 'M01', 0, 0, 1)",
                "insert into hr_pf_CheckObject (PK_hr_pf_CheckObject, fk_PK_hr_pf_PfTable, cDepCode, rPrincipal, rDptCheckPsn, bReleaseState, bAuditState, nObjectState) values ('" + DeptCheckObject + "', '" + DeptTable + "', 'D1', 'M01', 'M01', 1, 0, 3)",
                "insert into hr_pf_ReadPower values ('" + Plan + "', '" + ReadSchema + "', 0, 35, 0, 8, 0)",
                "insert into hr_pf_RstPower values ('" + ReadSchema + "', 2, 3, null)",
                "insert into hr_pf_GradeResult (fk_PK_hr_pf_PfTable, fk_PK_hr_pf_Indexes, cPsn_Num) values ('" + Table + "', '" + I1 + "', 'E01')",
                "insert into hr_pf_GradeResult (fk_PK_hr_pf_PfTable, fk_PK_hr_pf_Indexes, cPsn_Num) values ('" + Table + "', '" + I2 + "', 'E01')",
                "insert into hr_pf_GatherGrade (fk_PK_hr_pf_PfTable, cPsn_Num, bAuditState) values ('" + Table + "', 'E01', 0)",
                "insert into hr_pf_TotalResult0001 (fk_PK_hr_pf_PfTable, cPsn_Num) values ('" + Table + "', 'E01')");
            return us;
        }

        // 考评设置：两个指标都由王经理按直接上级考评，工作质量另由张三自评(关系权重 0.7/0.3)
        public static PFTableDetail Assign()
        {
            PFTableDetail detail = EntityBuilder.GetPFTableDetail(Table, "1", "E01");
            // Every loaded row is assigned to M01 by name; only I1 rows get a relation weight,
            // 0.7, leaving room for the self row.
            foreach (DataRow row in detail.IndexSet.Rows)
            {
                row["cPsn_Name"] = "王经理";
                if (row["fk_PK_hr_pf_Indexes"].ToString() == I1)
                {
                    row["nCheckRelationPower"] = 0.7;
                }
            }
            // Adds the I1 self-evaluation row with a fixed key, so I1's relation weights total 0.7
            // + 0.3 = 1 and its single self-evaluator has person weight 1.
            DataRow self = detail.IndexSet.NewRow();
            self["PK_hr_pf_TableDetail"] = "77777777-0000-0000-0000-000000000001";
            self["fk_PK_hr_pf_PfTable"] = Table;
            self["fk_PK_hr_pf_Indexes"] = I1;
            self["vStandardName"] = "工作质量";
            self["rPersonChecked"] = "E01";
            self["rCheckRelation"] = "4";
            self["cPsn_Name"] = "张三";
            self["nCheckRelationPower"] = 0.3;
            self["nCheckPersonPower"] = 1;
            detail.IndexSet.Rows.Add(self);
            return detail;
        }

        // 设置并发布，之后计划进入评价阶段
        public static void AssignAndRelease()
        {
            PFTableDetail detail = Assign();
            TableDtlManager manager = new TableDtlManager();
            // Save must come before Submit; Submit publishes for the listed checkee codes under
            // the given account id and year.
            manager.Save(detail);
            manager.Submit(detail, new ArrayList(new string[] { "E01" }), "001", "2026");
        }

        // 考评人打分(每个指标同一分数)并提交
        public static void Evaluate(string checker, float score)
        {
            // The same code is passed as both evaluator arguments; the evaluation is built for E01
            // on the person table.
            PFEvaluate evaluate = EntityBuilder.GetPFEvaluate(Table, "1", "E01", checker, checker, 0);
            foreach (DataRow row in evaluate.IndexSet.Rows)
            {
                // Both the numeric and the text score are set; tests later read the text value
                // back, such as "80".
                row["nStandardValue"] = score;
                row["vStandardValue"] = score.ToString();
            }
            evaluate.Score = score;
            evaluate.Text = "评语";
            EvaluateManager manager = new EvaluateManager();
            // Save persists the scores and Submit marks them submitted, which is the state
            // RuleTests expects to be cleared by a re-save.
            manager.Save(evaluate);
            manager.Submit(evaluate);
        }
    }
}
