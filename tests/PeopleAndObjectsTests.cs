/*
 * Checks the read side of the business layer over the seeded sample. It covers people, departments
 * and jobs, check objects and their release, audit and state flags, the checkees each user must
 * evaluate, evaluator and permission lists, principals, plans, tables, and index and relation
 * weights. Every test reseeds through Sample.Seed. The tests about evaluators and permissions also
 * call Sample.AssignAndRelease first, because the evaluator rows and release state they read are
 * written by that save and publish.
 */
using System;
using System.Collections;
using System.Data;
using SelsaRo.U8.HR.Performance.BL;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class PeopleAndObjectsTests
    {
        [Fact]
        public void People()
        {
            Sample.Seed();
            Person person = new Person("E01");
            Assert.Equal("研发部", person.DepName);
            Assert.Equal("M01", person.ParentCode);
            Assert.Equal("工程师", person.JobName);
            // GetPerson searches by display name and returns null when nothing matches.
            Assert.Equal("E02", Person.GetPerson("李四").Code);
            Assert.Null(Person.GetPerson("无此人"));
            // An empty filter matches all three seeded people; a one-character name fragment
            // narrows the result to E01.
            Assert.Equal(3, Person.Query("").Rows.Count);
            Assert.Equal("E01", Person.Query("张").Rows[0]["cPsn_Num"]);

            // Page 2 with page size 2 over three people covers rows 3–4, so only one row is left,
            // and it is M01.
            DataTable page = Person.GetPage("", 2, 2);
            Assert.Equal(1, page.Rows.Count);
            Assert.Equal("M01", page.Rows[0]["cPsn_Num"]);
        }

        [Fact]
        public void Departments()
        {
            Sample.Seed();
            // The seeded value includes a midnight time, and BeginDate returns only the date part.
            Assert.Equal("2020-03-04", new Department("D1").BeginDate);
            Assert.Equal("研发部", new DepartmentInfoManger().GetDepartmentInfo("D1").cDepName);
            Db.Exec("insert into department (cDepCode, cDepName) values ('D2', '市场部')");
            // A department stored without a begin date reports an empty string, not null.
            Assert.Equal("", new DepartmentInfoManger().GetDepartmentInfo("D2").dDepBeginDate);
            Assert.Equal("D1", new JobInfoManger().GetJobInfo("J1").cDepCode);
            PersonInfo info = new PersonInfoManger().GetPersonInfo("E01");
            Assert.Equal("研发部", info.cDepName);
            Assert.Equal("e01@example.com", info.cPsnEmail);
        }

        [Fact]
        public void CheckObjects()
        {
            Sample.Seed();
            // The second argument is the table type: "1" for the person table and "2" for the
            // department table, matching the seeded PfTable rows.
            CheckObject co = new CheckObject(Sample.Table, "1", "E01");
            Assert.Equal("张三", co.ObjectName);
            Assert.Equal(Sample.CheckObject, co.PK_hr_pf_CheckObject);
            Assert.Equal("研发部", ((CheckObject)CheckObject.GetCheckObjectList(Sample.DeptTable, "2")[0]).ObjectName);
            // The seed makes M01 the principal of E01's check object, so only M01 gets a
            // table-detail checkee.
            Assert.Single(CheckObject.GetCheckeeListForTableDetail(Sample.Table, "1", "M01"));
            Assert.Empty(CheckObject.GetCheckeeListForTableDetail(Sample.Table, "1", "E02"));

            // SetReleaseState has two overloads: one takes the check-object key, the other takes
            // table, type and object code.
            CheckObject.SetReleaseState(Sample.CheckObject, 1);
            Assert.True(new CheckObject(Sample.Table, "1", "E01").bReleaseState);
            CheckObject.SetReleaseState(Sample.DeptTable, "2", "D1", 0);
            Assert.False(new CheckObject(Sample.DeptTable, "2", "D1").bReleaseState);
            CheckObject.SetAuditState(Sample.Table, "1", "E01", 1);
            Assert.Equal("是", new CheckObjectManger().GetAuditState(Sample.Table, "1", "E01"));
            CheckObject.SetState(Sample.Table, "1", "E01", 4);
            Assert.Equal(4, Db.Scalar("select nObjectState from hr_pf_CheckObject where rPerson='E01'"));

            // Creates one submitted grade row and one submitted word-score row so
            // ResetEvaluateState can be seen clearing the submit flag in both tables.
            Db.Exec("insert into hr_pf_EVGrade (PK_hr_pf_EVGrade, fk_PK_hr_pf_PfTable, rPersonChecked, rCheckPerson, bSubmitState) values ('" + Guid.NewGuid() + "', '" + Sample.Table + "', 'E01', 'M01', 1)",
                "insert into hr_pf_WordScore (PK_hr_pf_WordScore, fk_PK_hr_pf_PfTable, cPsn_Num, rCheckPerson, bSubmitState) values ('" + Guid.NewGuid() + "', '" + Sample.Table + "', 'E01', 'M01', 1)");
            co.ResetEvaluateState();
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_EVGrade where bSubmitState=1"));
            Assert.Equal(0, Db.Scalar("select count(*) from hr_pf_WordScore where bSubmitState=1"));
        }

        [Fact]
        public void CheckeesToEvaluate()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // After release, M01 evaluates E01 as superior; E01 has no checkee of its own, only
            // the self-evaluation.
            ArrayList forManager = CheckObject.GetCheckeeListForEva(Sample.Table, "1", "M01");
            Assert.Equal("E01", ((CheckObject)Assert.Single(forManager)).ObjectCode);
            Assert.Empty(CheckObject.GetCheckeeListForEva(Sample.Table, "1", "E01"));
            Assert.Single(CheckObject.GetSelfCheckeeListForEva(Sample.Table, "1", "E01"));
            Assert.Single(CheckObject.GetOtherCheckeeListForEva(Sample.Table, "1", "M01"));
            Assert.Empty(CheckObject.GetOtherCheckeeListForEva(Sample.Table, "1", "E01"));

            // Withdrawing the release empties both of M01's lists, so release gates which checkees
            // an evaluator sees.
            CheckObject.SetReleaseState(Sample.CheckObject, 0);
            Assert.Empty(CheckObject.GetCheckeeListForEva(Sample.Table, "1", "M01"));
            Assert.Empty(CheckObject.GetOtherCheckeeListForEva(Sample.Table, "1", "M01"));
        }

        [Fact]
        public void Evaluators()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // GetSelfDpt returns the departments whose department check person is M01; the seed
            // names M01 for D1.
            Assert.Equal("D1", ((CheckObject)Assert.Single(Checker.GetSelfDpt(Sample.DeptTable, "M01"))).ObjectCode);
            Assert.Equal("王经理", Checker.GetDptCheckPsn(Sample.DeptTable, "D1").Name);
            // E01 has two evaluators after assignment: M01 as superior and E01 as self-evaluator.
            Assert.Equal(2, Checker.GetCheckerList(Sample.Table, "1", "E01").Count);
            // 直接上级的阅读权限 35(=1+2+32) 不含本人关系(8)，看不到自评人；加上 8 后看到张三
            Assert.Empty(Checker.GetOtherCheckerList(Sample.Table, "1", "E01", "M01"));
            Db.Exec("update hr_pf_ReadPower set iSuperiorPower=43");
            Assert.Equal("张三", ((Person)Assert.Single(Checker.GetOtherCheckerList(Sample.Table, "1", "E01", "M01"))).Name);
        }

        [Fact]
        public void SignedInUser()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            Assert.True(User.IsACheckee(Sample.Table, "E01"));
            Assert.False(User.IsACheckee(Sample.Table, "M01"));
            Assert.True(User.IsDptCheckPsn(Sample.DeptTable, "M01"));
            Assert.False(User.IsDptCheckPsn(Sample.DeptTable, "E01"));
            User user = new User(Sample.Table, "1", "M01");
            Assert.Single(user.GetCheckeesManaged());
            Assert.Equal("王经理", user.UserInfo.Name);
        }

        [Fact]
        public void Permissions()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // The expected codes follow the seeded read-power and result-power rows; relation "4"
            // yields only itself.
            DataList superior = new PlanPermission(Sample.Table).GetPermission("2");
            Assert.Equal(new string[] { "1", "2", "0" }, new ArrayList(superior).ToArray());
            Assert.Equal("4", Assert.Single(new PlanPermission(Sample.Table).GetPermission("4")));

            Db.Exec("update hr_pf_ReadPower set iSuperiorPower=43");
            // With the self relation now readable, M01 sees E01 as an evaluator of E01 on I1 only,
            // because Assign adds the self row only for I1.
            CheckerIndexCollection cic = new UserPermission(Sample.Table, "1", "M01").GetCheckerIndexCollection("E01");
            Assert.Equal("E01", Assert.Single(cic.CheckerList));
            Assert.Equal(Sample.I1, Assert.Single(cic["E01"]));
            // M01 may see E01's total score; E02 has no evaluating role, so its list is empty.
            Assert.Equal("E01", Assert.Single(new UserPermission(Sample.Table, "1", "M01").GetTotalScoreCheckeeList()));
            Assert.Empty(new UserPermission(Sample.Table, "1", "E02").GetTotalScoreCheckeeList());

            Db.Exec("delete from hr_pf_EvaluatorAuth");
            // The insert produces two rows, the same count GetCheckerList gave for E01.
            Permission.AllocateAuth("002", "2027", Sample.Table, "1", "E01");
            Assert.Equal(2, Db.Scalar("select count(*) from hr_pf_EvaluatorAuth where cAcc_Id='002' and iYear='2027'"));
        }

        [Fact]
        public void Principals()
        {
            Sample.Seed();
            // E02 gets level 1 and M01 gets level 2; the flags asserted below line up with the
            // trailing values of each row.
            Db.Exec("insert into hr_pf_Principal values ('" + Sample.CheckObject + "', '" + Sample.Table + "', 'E02', 1, 0, 0, 1)",
                "insert into hr_pf_Principal values ('" + Sample.CheckObject + "', '" + Sample.Table + "', 'M01', 2, 1, 1, 0)");
            Principal direct = new Principal(Sample.Table, "1", "E01", "M01");
            Principal upper = new Principal(Sample.Table, "1", "E01", "E02");
            Assert.Equal(new object[] { 2, true, true, false, true }, new object[] { direct.Level, direct.IsDirect, direct.CanCheck, direct.CanInterView, direct.IsLeaf });
            Assert.Equal(new object[] { 1, false, false, true, false }, new object[] { upper.Level, upper.IsDirect, upper.CanCheck, upper.CanInterView, upper.IsLeaf });
            Assert.Equal(2, Principal.GetPrincipalCount(Sample.Table, "1", "E01"));
            DataTable all = Principal.GetAllPrincipal(Sample.Table, "1", "E01");
            // The higher level comes first: M01 (level 2) before E02 (level 1).
            Assert.Equal(new object[] { "王经理", "李四" }, new object[] { all.Rows[0]["cPsn_Name"], all.Rows[1]["cPsn_Name"] });
        }

        [Fact]
        public void PlansAndTables()
        {
            UFIDA.U8.HR.Framework.UserSession us = Sample.Seed();
            // The seeded plan has state "2", which reads as the assignment phase and counts as
            // started.
            PfPlan plan = new PfPlan(Sample.Plan, us);
            Assert.Equal("分配", plan.Phase);
            Assert.True(plan.bStartup);
            Assert.Single(PfPlan.GetPlanList(0));
            Assert.Empty(PfPlan.GetPlanList(1));

            // With every object released, ToNextState leaves state "1" unchanged; from state "2"
            // it moves the plan into the evaluation phase.
            Db.Exec("update hr_pf_CheckObject set bReleaseState=1", "update hr_pf_Plan set rPlanState='1'");
            plan.ToNextState(PlanStatus.Diversification);
            Assert.Equal("1", new PfPlan(Sample.Plan).rPlanState);
            Db.Exec("update hr_pf_Plan set rPlanState='2'");
            plan.ToNextState(PlanStatus.Diversification);
            Assert.Equal("评价", new PfPlan(Sample.Plan).Phase);

            PfTable table = new PfTable(Sample.DeptTable, us);
            Assert.Equal("部门考核表", table.vMeasureTableName);
            Assert.Equal("2", table.TableType);
            Assert.Equal(2, PfTable.GetTableList(Sample.Plan).Count);
            Assert.False(PfTable.IsPlanSealed(Sample.Table));
            // The plan is now in state 3 after the transition above, and the flow check reports it
            // as running.
            Assert.Equal(3, PfTable.GetPlanState(Sample.Table));
            Assert.True(PfTable.IsPlanGoFlow(Sample.Table));

            // With no table-info row, detail web display reads false; inserting a row with the
            // flag set makes it true.
            table.GetWebShow(Sample.Table);
            Assert.False(table.TableDetailWebShow);
            Db.Exec("insert into hr_pf_PfTableInfo (fk_PK_hr_pf_PfTable, bTableDetailWebShow) values ('" + Sample.Table + "', 1)");
            table.GetWebShow(Sample.Table);
            Assert.True(table.TableDetailWebShow);
        }

        [Fact]
        public void IndexesAndRelations()
        {
            Sample.Seed();
            Index index = new Index(Sample.Table, Sample.I1);
            Assert.Equal("工作质量", index.Name);
            Assert.Equal("业绩", index.TopIndexName);
            Assert.Equal("百分制", index.GradeModeName);
            Assert.Equal(2, Index.GetIndexList(Sample.Table).Count);
            Assert.Equal("本人", new Relation("4").Name);

            // I1 is weighted for relations "2" and "4" through the seeded superior (0.7) and self
            // (0.3) columns, so GetPower for "4" returns 0.3.
            ArrayList relations = Relation.GetRelationsUsered(Sample.Table, Sample.I1);
            Assert.Equal(new string[] { "2", "4" }, new string[] { ((Relation)relations[0]).Code, ((Relation)relations[1]).Code });
            Assert.Equal(0.3f, Relation.GetPower(Sample.Table, Sample.I1, "4"));
        }

        [Fact]
        public void RelationPowerErrors()
        {
            Sample.Seed();
            // Relation "3" exists but has no weight on I1, relation "9" does not exist, and the
            // top index is absent from the table's index rows; each case raises a different
            // message.
            Assert.Equal("考评关系【3】没有权重", Assert.Throws<Exception>(() => Relation.GetPower(Sample.Table, Sample.I1, "3")).Message);
            Assert.Equal("考评关系【9】不存在", Assert.Throws<Exception>(() => Relation.GetPower(Sample.Table, Sample.I1, "9")).Message);
            Assert.StartsWith("量表【", Assert.Throws<Exception>(() => Relation.GetPower(Sample.Table, Sample.Top, "2")).Message);
        }
    }
}
