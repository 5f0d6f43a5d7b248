/*
 * Exercises the review scoring layer against a seeded database: saving and auditing results,
 * weighted score arithmetic, grade modes and their conversions, result detail and index views, and
 * the SQL text builders. Most tests start from Sample.Seed. Evaluated adds checker assignment,
 * release and two submitted evaluations, which the summing calls need. Tests compare returned
 * values or exact exception messages, so any change to message text or number formatting breaks
 * them. Db.Exec writes straight to tables to force edge states such as a null weight or a missing
 * grade mode.
 */
using System;
using System.Data;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class ScoreAndResultTests
    {
        /// <summary>
        /// Builds the evaluated state in order: seed, assign and release checkers, then submissions
        /// from M01 (80) and from E01 on itself (90).
        /// </summary>
        private static void Evaluated()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            Sample.Evaluate("M01", 80);
            Sample.Evaluate("E01", 90);
        }

        [Fact]
        public void SavedResultsAndAudit()
        {
            Evaluated();
            // Object type "1" is used for the person table throughout; the department table uses
            // "2". Sum totals the loaded result for checkee E01 before any edit.
            PFResult result = EntityBuilder.GetPFResult(Sample.Table, "1", "M01");
            new ResultManager().Sum(result, "E01");
            // Edits the first score row by hand, so Save must persist both the edited grade text
            // and the total passed as "75". The three assertions check the gather table (as number
            // 75.0), the per-table total result column and the grade row.
            result.ScoreSet.Rows[0]["vGradeResult"] = "70.00";
            new ResultManager().Save(result, "E01", "75");
            Assert.Equal(75.0, Db.Scalar("select nGatherGrade from hr_pf_GatherGrade"));
            Assert.Equal("75", Db.Scalar("select vGatherGrade from hr_pf_TotalResult0001"));
            Assert.Equal(1, Db.Scalar("select count(*) from hr_pf_GradeResult where vGradeResult='70.00'"));

            PFResultSum sum = new PFResultSum(Sample.Table, "1");
            Assert.Equal("张三", sum.ScoreSet.Rows[0]["cPsn_Name"]);
            // Without a value, UpdateScore recomputes the total from the evaluations, replacing
            // the 75 saved above with 81.80. GetSore returns it as a two-decimal string.
            PFResultSum.UpdateScore(Sample.Table, "1", "E01");
            Assert.Equal("81.80", PFResultSum.GetSore(Sample.Table, "1", "E01"));
            // An explicit float overrides the computed total and is formatted the same way.
            PFResultSum.UpdateScore(Sample.Table, "1", "E01", 60f);
            Assert.Equal("60.00", PFResultSum.GetSore(Sample.Table, "1", "E01"));
            // A checkee with no result record throws rather than returning an empty value.
            Assert.Equal("没有找到指定的记录!", Assert.Throws<Exception>(() => PFResultSum.GetSore(Sample.Table, "1", "E02")).Message);

            // Once the result is checked (audited), any later Save for that checkee throws the
            // audited message.
            result.Check("E01");
            Assert.Equal("考评对象【张三】的考评结果已审核，不能进行修改!", Assert.Throws<Exception>(() => result.Save("E01", "80")).Message);
        }

        [Fact]
        public void ScoreArithmetic()
        {
            Evaluated();
            // 83 matches M01's 80 at relation power 0.7 plus E01's 90 at the remaining 0.3: 56 +
            // 27 = 83.
            Assert.Equal(83f, Score.GetIndexScore(Sample.Table, "1", Sample.I1, "E01"));
            // I1 contributes 0.6 × 83 = 49.8 of the 81.8 total; the rest comes from the other
            // index.
            Assert.Equal(81.8f, Score.GetCheckeeScore(Sample.Table, "1", "E01"));
            // The instance method used from VB must agree with the static one.
            Assert.Equal(81.8f, new Score().GetCheckeeScoreForVB(Sample.Table, "1", "E01"));
            Power power = Score.GetPower(Sample.Table, "1", Sample.I1, "E01", "2", "M01");
            Assert.Equal(0.6f, power.indexPower);
            Assert.Equal(0.7f, power.relationPower);
            // When every precondition holds CanSum returns normally; failures surface only as
            // exceptions (see ScoreErrors).
            Score.CanSum(Sample.Table, "1", "E01");

            TopIndexPowerInfo top = new TopIndexPowerInfo();
            // An empty top index reports negative infinity rather than zero.
            Assert.Equal(float.NegativeInfinity, top.TopIndexScore);
            IndexPowerInfo child = new IndexPowerInfo();
            child.IndexPower = 0.3f;
            child.IndexScore = 80;
            top.ChildIndexList.Add(child);
            top.TotalIndexPower = 0.6f;
            // One child at power 0.3 scoring 80 under total power 0.6 gives 0.3 × 80 / 0.6 = 40,
            // so child scores are divided by the total power.
            Assert.Equal(40f, top.TopIndexScore);

            RelationPowerInfo relation = new RelationPowerInfo();
            Assert.Equal(float.NegativeInfinity, relation.RelationScore);
            CheckPersonInfo checker = new CheckPersonInfo();
            checker.CheckPersonPower = 0.5f;
            checker.CheckScore = 90;
            relation.CheckpersonInfoList.Add(checker);
            relation.TotalCheckerPower = 0.5f;
            // 0.5 × 90 / 0.5 = 90: checker scores are likewise divided by the total checker power.
            Assert.Equal(90f, relation.RelationScore);
        }

        [Fact]
        public void ScoreErrors()
        {
            Sample.Seed();
            // CanSum failures are staged in order: no checker assigned, then a checker still
            // unsubmitted (E01 on itself, after only M01 has evaluated), then an audited result.
            Assert.Equal("还没有为考评对象【张三】指定考评人", Assert.Throws<Exception>(() => Score.CanSum(Sample.Table, "1", "E01")).Message);
            Sample.AssignAndRelease();
            Sample.Evaluate("M01", 80);
            Assert.Equal("考评对象【张三】的考评人【张三】还没有提交考评结果", Assert.Throws<Exception>(() => Score.CanSum(Sample.Table, "1", "E01")).Message);
            Sample.Evaluate("E01", 90);
            // Sets audit state 1 directly, so CanSum fails on audit even though every evaluation
            // is in.
            CheckObject.SetAuditState(Sample.Table, "1", "E01", 1);
            Assert.Equal("考评对象【张三】的考评结果已审核!", Assert.Throws<Exception>(() => Score.CanSum(Sample.Table, "1", "E01")).Message);
            // Asking for the power of the top-level index throws; only the message prefix is
            // checked.
            Assert.StartsWith("在量表[", Assert.Throws<Exception>(() => Score.GetPower(Sample.Table, "1", Sample.Top, "E01", "2", "M01")).Message);
            // With I1's standard power set to null, GetIndexScore reports an invalid weight
            // instead of treating it as zero.
            Db.Exec("update hr_pf_TableIndex set nStandardPower=null where rStandard='" + Sample.I1 + "'");
            Assert.EndsWith("的权重定义不合法!", Assert.Throws<Exception>(() => Score.GetIndexScore(Sample.Table, "1", Sample.I1, "E01")).Message);
        }

        [Fact]
        public void GradeModesSqlDb()
        {
            Sample.Seed();
            // The numeric mode formats 81.8 with two decimals.
            Assert.Equal("81.80", new NumMode(Sample.NumMode).ToActualScore(81.8f));
            LevelMode level = new LevelMode(Sample.LevelMode);
            // The level mode tops out at 100; 85 maps to the best rank and 10 to the worst, so the
            // ranks also cover low scores.
            Assert.Equal(100f, level.Max);
            Assert.Equal("优", level.ToActualScore(85));
            Assert.Equal("差", level.ToActualScore(10));
            // Seeding creates two grade modes, the numeric one and the level one.
            Assert.Equal(2, ScoreMode.GetAllGradeMode().Rows.Count);
            Assert.Equal("优", LevelMode.GetLevelDataTable(Sample.LevelMode).Rows[0]["vRankName"]);
            // Level lists are ordered best first: index 0 is 优 and index 2 is 差.
            Assert.Equal("差", ((LevelRank)LevelMode.GetLevelList(Sample.LevelMode)[2]).Name);
            Assert.Equal("优", ((LevelRank)level.GetLevelRankList()[0]).Name);
            // On the 0–100 numeric mode a score of 75 is already 75 percent; the level rank 良
            // converts to 70.
            Assert.Equal(75f, new NumRank(Sample.NumMode, "75").ToPercentScore());
            Assert.Equal(70f, new LevelRank(Sample.LevelMode, "良").ToPercentScore());

            // The factories pick the concrete class from the stored mode; the plan's mode is
            // numeric, whether looked up by table alone or by table, type, index and checkee.
            Assert.IsType<LevelMode>(ScoreModeFactory.GetScoreModeByMode(Sample.LevelMode));
            Assert.IsType<NumMode>(ScoreModeFactory.GetScoreMode(Sample.Table));
            Assert.IsType<NumMode>(ScoreModeFactory.GetScoreMode(Sample.Table, "1", Sample.I1, "E01"));
            Assert.IsType<LevelRank>(ScoreRankFactory.GetScoreRankByMode(Sample.LevelMode, "优"));
            Assert.Equal(60f, ScoreRankFactory.GetScoreRank(Sample.Table, "60").StandardScore);
            Assert.Equal(60f, ScoreRankFactory.GetScoreRank(Sample.Table, "1", Sample.I1, "E01", "60").ToPercentScore());
        }

        [Fact]
        public void GradeModeErrors()
        {
            Sample.Seed();
            // A fresh GUID gives a key that matches no mode or table.
            string missing = Guid.NewGuid().ToString();
            // The constructor and the factory word the not-found error with different brackets,
            // and each message is asserted exactly.
            Assert.Equal("没有找到评分方式【" + missing + "】!", Assert.Throws<Exception>(() => new ScoreMode(missing)).Message);
            Assert.Equal("没有找到评分方式[" + missing + "]!", Assert.Throws<Exception>(() => ScoreModeFactory.GetScoreModeByMode(missing)).Message);
            // NumRank rejects non-numeric text; LevelRank rejects a level name the mode does not
            // define (中).
            Assert.Equal("abc不是有效数值!", Assert.Throws<Exception>(() => new NumRank(Sample.NumMode, "abc")).Message);
            Assert.Equal("评分方式中没有找到对应的等级", Assert.Throws<Exception>(() => new LevelRank(Sample.LevelMode, "中")).Message);
            // The top index has no grade mode of its own, so lookup by index fails.
            Assert.EndsWith("的评分方式不存在!", Assert.Throws<Exception>(() => ScoreModeFactory.GetScoreMode(Sample.Table, "1", Sample.Top, "E01")).Message);
            // Clearing the grade mode on every plan makes the table-level rank lookup fail with a
            // message naming the plan.
            Db.Exec("update hr_pf_Plan set rGradeMode=null");
            Assert.Equal("计划[2026年度考核]没有设置评分方式!", Assert.Throws<Exception>(() => ScoreRankFactory.GetScoreRank(Sample.Table, "60")).Message);
            // An unknown table fails earlier, when its plan is looked up.
            Assert.Equal("没有找到量表所属的计划!", Assert.Throws<Exception>(() => ScoreModeFactory.GetScoreMode(missing)).Message);
        }

        [Fact]
        public void GradeModesFramework()
        {
            Sample.Seed();
            // Framework-layer counterparts: the manager wraps a mode whose concrete type,
            // PFNumMode or PFCharMode, follows the stored mode.
            PFGradeMode num = new PFGradeModeManger().GetPFGradeMode(Sample.NumMode);
            Assert.Equal(100f, ((PFNumMode)num.Mode).nMaxValue);
            PFCharMode chars = (PFCharMode)new PFGradeModeManger().GetPFGradeMode(Sample.LevelMode).Mode;
            Assert.Equal(3, chars.Rank.Count);
            // The character range starts at 0. A raw 65 falls in 良, 优 maps to 90 and 良 to 70
            // percent, and 65 percent also lands in 良.
            Assert.Equal(0f, chars.nMinValue);
            Assert.Equal("良", PFCharModeManger.vGradeValue(chars, 65));
            Assert.Equal(90f, PFCharModeManger.nGradeValue(chars, "优"));
            Assert.Equal(70f, PFCharModeManger.percentValue(chars, "良"));
            Assert.Equal("良", PFCharModeManger.vPercent2GradeValue(chars, 65));
        }

        [Fact]
        public void GradeConversionBounds()
        {
            // Bounds are set by hand without the database: range 50 to 150, width 100.
            PFNumMode num = new PFNumMode();
            num.nMinValue = 50;
            num.nMaxValue = 150;
            // percentValue maps 100 to (100 − 50) / 100 = 50 percent and clamps inputs outside the
            // range: 10 gives 0, 200 gives 100.
            Assert.Equal(50f, PFNumModeManger.percentValue(num, 100));
            Assert.Equal(0f, PFNumModeManger.percentValue(num, 10));
            Assert.Equal(100f, PFNumModeManger.percentValue(num, 200));
            // The inverse maps 50 percent to 50 + 0.5 × 100 = 100, clamping 120 percent to the
            // maximum 150 and −10 percent to the minimum 50.
            Assert.Equal(100f, PFNumModeManger.nPercent2GradeValue(num, 50));
            Assert.Equal(150f, PFNumModeManger.nPercent2GradeValue(num, 120));
            Assert.Equal(50f, PFNumModeManger.nPercent2GradeValue(num, -10));
            // 75 percent gives 125, returned as a two-decimal string.
            Assert.Equal("125.00", PFNumModeManger.vPercent2GradeValue(num, 75));

            // Character modes clamp the same way on range 40 to 90: inputs of 30 and 95 pin to 0
            // and 100 percent, and 130 and −5 percent pin to 90 and 40.
            PFCharMode chars = new PFCharMode();
            chars.nMinValue = 40;
            chars.nMaxValue = 90;
            Assert.Equal(0f, PFCharModeManger.percentValue(chars, 30f));
            Assert.Equal(100f, PFCharModeManger.percentValue(chars, 95f));
            Assert.Equal(90f, PFCharModeManger.nPercent2GradeValue(chars, 130));
            Assert.Equal(40f, PFCharModeManger.nPercent2GradeValue(chars, -5));
        }

        [Fact]
        public void ResultDetails()
        {
            Evaluated();
            const string I3 = "33333333-0000-0000-0000-000000000003";
            // Marks every table detail submitted and adds a third calculated index I3 (type "2",
            // zero standard power) with a text result, plus a work goal under I2 that M01
            // evaluated, so each detail section has data.
            Db.Exec("update hr_pf_TableDetail set bSubmitState=1",
                "insert into hr_pf_Indexes values ('" + I3 + "', '出勤', '', '" + Sample.Top + "', 2)",
                "insert into hr_pf_TableIndex (fk_PK_hr_pf_PfTable, rStandard, nStandardPower, nTopStardardPower, rIndexType, bBrowse) values ('" + Sample.Table + "', '" + I3 + "', 0, 1, '2', 1)",
                "insert into hr_pf_GradeResult (fk_PK_hr_pf_PfTable, fk_PK_hr_pf_Indexes, cPsn_Num, vGradeResult) values ('" + Sample.Table + "', '" + I3 + "', 'E01', '全勤')",
                "insert into hr_pf_WorkGoal (PK_hr_pf_WorkGoal, fk_PK_hr_pf_PfTable, fk_PK_hr_pf_TableIndex, vGoalName, nPower) values ('88888888-0000-0000-0000-000000000001', '" + Sample.Table + "', '" + Sample.I2 + "', '上线新系统', 1)",
                "insert into hr_pf_EvWorkGoal (fk_PK_hr_pf_PfTable, fk_PK_hr_pf_WorkGoal, rPersonChecked, rCheckPerson, vAimValue, bSubmitState) values ('" + Sample.Table + "', '88888888-0000-0000-0000-000000000001', 'E01', 'M01', '完成', 1)");

            // Three rows are expected once I3 is added.
            Assert.Equal(3, PFResultDetail.GetResultDetail(Sample.Table, "1", "E01").Rows.Count);
            // As seen by checker M01, the appraise set holds one row with weights shown as
            // percentages (60 and 70, where GetPower gave 0.6 and 0.7) and its submit state shown
            // as 是.
            PFResultDetail detail = new PFResultDetailManger().GetPFResultDetailSet(Sample.Table, "1", "E01", "M01");
            DataRow appraise = detail.AppraiseIndexSet.Rows[0];
            Assert.Equal(1, detail.AppraiseIndexSet.Rows.Count);
            Assert.Equal(60.0, Convert.ToDouble(appraise["nStandardPower"]), 3);
            Assert.Equal(70.0, Convert.ToDouble(appraise["nCheckRelationPower"]), 3);
            Assert.Equal("是", appraise["vSubmitState"]);
            // The goal set and the calculated set carry the work goal and the 全勤 text result added
            // above.
            Assert.Equal("上线新系统", detail.DivideGoalIndexSet.Rows[0]["vGoalName"]);
            Assert.Equal("全勤", detail.CalculateIndexSet.Rows[0]["vGradeResult"]);
            Assert.Equal("80", detail.Score);
            Assert.Equal("评语", detail.EvaluateText);
            Assert.True(detail.SubmitState);
        }

        [Fact]
        public void IndexInfo()
        {
            Evaluated();
            PFIndexInfo info = new PFIndexInfoManger().GetPFIndexInfo(Sample.Table, Sample.I1);
            Assert.Equal("工作质量", info.vStandardName);
            // The index type comes back as its display name, not as a code.
            Assert.Equal("考核指标", info.rIndexType);
            Assert.Equal("质量", info.vStandardDefine);
            Assert.False(info.bDetail);

            PFIndexResultDetailManger manager = new PFIndexResultDetailManger();
            DataTable set = manager.GetPFIndexResultSet(Sample.Table, "1", Sample.I1, "E01").UIGridSet;
            // The per-checker grid for I1 has two rows; the manager's row shows relation power 70.
            Assert.Equal(2, set.Rows.Count);
            Assert.Equal(70.0, Convert.ToDouble(set.Select("rCheckPersonName='王经理'")[0]["nCheckRelationPower"]), 3);
            Assert.Equal("张三", ((Person)manager.GetCheckee("1", "E01")).Name);

            // I2's attributes include its result column code cItem02 and a numeric grade mode.
            IndexAttribute attribute = new IndexAttributeManger().GetIndexAttribute(Sample.Table, Sample.I2);
            Assert.Equal("cItem02", attribute.ItemCode);
            Assert.Equal("工作目标", attribute.vStandardName);
            Assert.IsType<PFNumMode>(((PFGradeMode)attribute.GradeMode).Mode);
        }

        [Fact]
        public void ResultSql()
        {
            // Seed returns the session that GetEntity needs to build its query.
            UFIDA.U8.HR.Framework.UserSession us = Sample.Seed();
            // Adds a department gather row so that the type "2" entity query has a department to
            // return.
            Db.Exec("insert into hr_pf_GatherGrade (fk_PK_hr_pf_PfTable, cDepCode) values ('" + Sample.DeptTable + "', 'D1')");
            DataTable entity = SqlDb.GetDataTable(PFResultSQL.GetEntity(Sample.Table, "1", "'E01'", ",pinfo.cPsn_Num as psn", "", "", us));
            Assert.Equal("张三", entity.Rows[0]["cpsn_name"]);
            Assert.Equal("否", entity.Rows[0]["vAuditState"]);
            Assert.Equal("研发部", SqlDb.GetDataTable(PFResultSQL.GetEntity(Sample.DeptTable, "2", "'D1'", "", "", "", us)).Rows[0]["cdepname"]);

            // Index power comes back raw (0.6), unlike the percentage form in the detail views.
            Assert.Equal(0.6, SqlDb.GetDataTable(PFResultSQL.GetIndexPower(Sample.Table, Sample.I1)).Rows[0]["nStandardPower"]);
            // GetIndexSourceByIndex takes a quoted SQL list: the empty literal yields two rows,
            // and I1 alone yields cItem01.
            Assert.Equal(2, SqlDb.GetDataTable(PFResultSQL.GetIndexSourceByIndex("''")).Rows.Count);
            Assert.Equal("cItem01", SqlDb.GetDataTable(PFResultSQL.GetIndexSourceByIndex("'" + Sample.I1 + "'")).Rows[0]["citemcode"]);
            Assert.Equal(2, SqlDb.GetDataTable(PFResultSQL.GetIncludedIndex(Sample.Table)).Rows.Count);
            Assert.Equal(Sample.NumMode, SqlDb.GetScalar(PFResultSQL.GetPlanGradeModePK(Sample.Table)).ToString());

            // These builders return SQL text that is run directly. The value A' contains a quote,
            // and the reads below find it stored as A' (queried with the quote doubled), so the
            // builders escape input.
            SqlDb.Exec(PFResultSQL.AuditTotalResultXXXX(Sample.Table, "1", "E01", true));
            SqlDb.Exec(PFResultSQL.UpdateGradeResult(Sample.Table, "1", "E01", Sample.I1, "A'", 88));
            SqlDb.Exec(PFResultSQL.UpdateTotalResultXXXX(Sample.Table, "1", "E01", "hr_pf_TotalResult0001", "cItem01", "A'"));
            SqlDb.Exec(PFResultSQL.UpdateGatherToResultXXXX(Sample.Table, "1", "E01", "B"));
            SqlDb.Exec(PFResultSQL.UpdateGatherToGatherGrade(Sample.Table, "1", "E01", "B", 77));
            // After AuditTotalResultXXXX with true, the audit column reads 是.
            Assert.Equal("是", SqlDb.GetDataTable(PFResultSQL.GetEntity(Sample.Table, "1", "'E01'", "", "", "", us)).Rows[0]["vAuditState"]);
            Assert.Equal(88.0, Db.Scalar("select nGradeResult from hr_pf_GradeResult where vGradeResult='A'''"));
            Assert.Equal("A'", Db.Scalar("select cItem01 from hr_pf_TotalResult0001 where vGatherGrade='B'"));
            Assert.Equal(77.0, Db.Scalar("select nGatherGrade from hr_pf_GatherGrade where vGatherGrade='B'"));
            // No detail rows exist for E01 on I1 in this state.
            Assert.Equal(0, SqlDb.GetDataTable(PFResultSQL.GetIndexDetail(Sample.Table, "1", "E01", Sample.I1)).Rows.Count);
        }
    }
}
