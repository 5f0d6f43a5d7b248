/*
 * Tests feedback, attachments, interviews, reading powers and reference lookups, each starting
 * from Sample.Seed. The feedback tests trace the order in which CanFeedBack rejects a user:
 * membership, audit, one feedback per person, then sealing. They also cover the rule that
 * submitted feedback cannot be deleted. The other tests round-trip stored records and check which
 * role's list shows them.
 */
using System;
using System.Data;
using SelsaRo.U8.HR.Common.DataType;
using Xunit;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    public class FeedbackAndRecordTests
    {
        /// <summary>
        /// Builds an unsaved personal feedback by E01 in department D1, with only the check opinion
        /// filled. Callers pass the primary key and change fields as needed.
        /// </summary>
        private static PFFeedBack NewFeedBack(string pk)
        {
            PFFeedBack feedBack = new PFFeedBack();
            feedBack.PK_hr_pf_FeedBack = pk;
            feedBack.fk_PK_hr_pf_PfTable = Sample.Table;
            feedBack.rFeedBackPsn = "E01";
            feedBack.cDepCode = "D1";
            feedBack.vCheckOpinion = "同意";
            // The chained assignment sets all five remaining opinions to an empty string rather
            // than null.
            feedBack.vOpinionForSup = feedBack.vWantTraining = feedBack.vWantHelp = feedBack.vNextWork = feedBack.vOtherOpinion = "";
            return feedBack;
        }

        [Fact]
        public void FeedBack()
        {
            Sample.Seed();
            Sample.AssignAndRelease();
            // Without an audit state of 1, CanFeedBack would throw the not-audited message.
            CheckObject.SetAuditState(Sample.Table, "1", "E01", 1);
            PFFeedBack.CanFeedBack(Sample.Table, "1", "E01");

            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            NewFeedBack(first).Insert();
            // Deleting before submit succeeds, so the first key could be reused. The reinsert at
            // 714 still fails because the second feedback now exists for the same department.
            PFFeedBack.Delete(first);
            NewFeedBack(second).Insert();
            Assert.Equal("该部门的考评反馈已存在，不能再进行反馈!", Assert.Throws<Exception>(() => NewFeedBack(first).Insert()).Message);

            PFFeedBack feedBack = new PFFeedBack(second);
            Assert.Equal("张三", feedBack.CheckeeInfo.Name);
            feedBack.vWantTraining = "管理培训";
            feedBack.Update();
            // After the submit, both the instance Del and the static Delete refuse to remove the
            // feedback.
            feedBack.Submit();
            Assert.Equal("管理培训", new PFFeedBack(second).vWantTraining);
            Assert.Single(PFFeedBack.GetMyFeedBackList(Sample.Table, "1", "E01").Rows);
            Assert.Single(PFFeedBack.GetOtherFeedBackList(Sample.Table, "1", "M01").Rows);
            Assert.Equal("反馈已提交，不能删除!", Assert.Throws<Exception>(() => feedBack.Del()).Message);
            Assert.Equal("反馈已提交，不能删除!", Assert.Throws<Exception>(() => PFFeedBack.Delete(second)).Message);
        }

        [Fact]
        public void FeedBackRules()
        {
            Sample.Seed();
            // Before AssignAndRelease, E01 is not a check object of the personal table. The
            // department table rejects E01 as a non-self-evaluator, and rejects M01 as a
            // self-evaluator whose department is not yet audited.
            Assert.Equal("您不属于该量表的考评对象，不能提交反馈!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.Table, "1", "E01")).Message);
            Assert.Equal("您不属于该量表中任何考评部门的自评人，不能提交反馈!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.DeptTable, "2", "E01")).Message);
            Assert.Equal("您部门的考评结果还没有审核,不能提交反馈意见!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.DeptTable, "2", "M01")).Message);
            Sample.AssignAndRelease();
            Assert.Equal("您的考评结果还没有审核,不能提交反馈意见!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.Table, "1", "E01")).Message);
            CheckObject.SetAuditState(Sample.Table, "1", "E01", 1);
            NewFeedBack(Guid.NewGuid().ToString()).Insert();
            Assert.Equal("每个人只允许填写一条反馈意见!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.Table, "1", "E01")).Message);
            Db.Exec("update hr_pf_Plan set bSeal=1");
            // The plan is sealed while the feedback already exists, yet the seal message is the
            // one reported, so the seal check runs before the one-per-person check.
            Assert.Equal("计划已经封存,不能提交反馈意见!", Assert.Throws<Exception>(() => PFFeedBack.CanFeedBack(Sample.Table, "1", "E01")).Message);

            PFFeedBack empty = NewFeedBack(Guid.NewGuid().ToString());
            empty.cDepCode = "D2";
            empty.vCheckOpinion = "";
            Assert.Equal("请至少填写一项反馈意见!", Assert.Throws<Exception>(() => empty.Insert()).Message);
            // With the same empty opinions, the department flag switches the error to a department
            // message.
            empty.bIsDepFeedBack = true;
            Assert.StartsWith("部门【", Assert.Throws<Exception>(() => empty.Insert()).Message);
        }

        [Fact]
        public void Attachments()
        {
            Sample.Seed();
            AttachedFile file = new AttachedFile();
            file.SubId = "PF";
            file.ModuleId = "PF06";
            file.RecordId = "R1";
            file.FileName = "总结.doc";
            file.Description = "年度总结";
            // The bytes include 0 and 255 so that the round trip proves binary content is stored
            // unchanged.
            file.Content = new byte[] { 1, 0, 2, 255 };
            Accessory.Add(file);
            // Adding the same object twice creates two rows, each with its own key.
            Accessory.Add(file);

            DataTable files = Accessory.GetAttachedFiles("PF", "PF06", "R1");
            Assert.Equal(2, files.Rows.Count);
            string key = files.Rows[0]["PK_hr_bd_affixman"].ToString();
            AttachedFile read = Accessory.GetAttachedFile(key);
            Assert.Equal(file.Content, read.Content);
            Assert.Equal("年度总结", read.Description);
            Accessory.Delete(key);
            Assert.Single(Accessory.GetAttachedFiles("PF", "PF06", "R1").Rows);
            // Deleting by sub-system, module and record removes every remaining file of that
            // record.
            Accessory.Delete("PF", "PF06", "R1");
            Assert.Empty(Accessory.GetAttachedFiles("PF", "PF06", "R1").Rows);
        }

        [Fact]
        public void Interviews()
        {
            Sample.Seed();
            PFInterview interview = new PFInterview();
            interview.fk_PK_hr_pf_PfTable = new GuidEX(Sample.Table);
            interview.TableTypeCode = new StringEX("1");
            interview.VisitedPerson = new Person("E01");
            interview.VisiterPerson = new Person("M01");
            interview.Date = new StringEX("2026-07-01 00:00:00");
            interview.Address = new StringEX("会议室");
            interview.Opinion = interview.Advantage = interview.Disadvantage = interview.Suggestion = interview.NeedingTutorContent = new StringEX("");
            PFInterviewManger manager = new PFInterviewManger();
            // Insert assigns PK_hr_pf_Interview on the object, which is read below.
            manager.Insert(interview);
            interview.Address = new StringEX("办公室");
            manager.Update(interview);
            manager.Submit(interview);
            string pk = interview.PK_hr_pf_Interview.Value;

            PFInterview saved = new PFInterview(new GuidEX(pk));
            Assert.Equal("王经理", saved.VisiterPerson.Name);
            Assert.Equal("张三", saved.VisitedPerson.Name);
            Assert.Equal("办公室", saved.Address.ToString());
            Assert.Equal(Sample.Table, saved.fk_PK_hr_pf_PfTable.Value);
            // SubmitState and Vilidate both report the string "True".
            Assert.Equal("True", saved.SubmitState.Value);
            Assert.Equal("True", saved.Vilidate().Value);
            // 载入后修改再保存：日期按当前区域的格式写回
            saved.Opinion = new StringEX("多沟通");
            manager.Update(saved);
            PFInterview edited = manager.GetPFInterview(pk);
            Assert.Equal("多沟通", edited.Opinion.ToString());
            // The date is parsed back with Convert.ToDateTime, so the check holds whatever culture
            // format was written.
            Assert.Equal(new DateTime(2026, 7, 1), Convert.ToDateTime(edited.Date.ToString()));
            Assert.Equal("王经理", PFInterviewManger.GetMyPFInterviewList(Sample.Table, "1", "M01").Rows[0]["cPsn_Name"]);
            // E01, the visited person, has no interviews in the "my" list but finds it in the
            // "other" list; M01 is the reverse.
            Assert.Empty(PFInterviewManger.GetMyPFInterviewList(Sample.Table, "1", "E01").Rows);
            Assert.Equal(pk, manager.GetOtherPFInterviewList(Sample.Table, "1", "E01").Rows[0]["PK_hr_pf_Interview"].ToString());
            Assert.Empty(manager.GetOtherPFInterviewList(Sample.Table, "1", "M01").Rows);
            manager.Delete(pk);
            // Loading a deleted key returns an object whose interviewer is null, not null itself.
            Assert.Null(manager.GetPFInterview(pk).VisiterPerson);

            // 部门面谈：部门负责人看到
            interview.PK_hr_pf_Interview = new GuidEX();
            // With a new key the same object inserts a second interview. This time it is on the
            // department table and targets department D1.
            interview.fk_PK_hr_pf_PfTable = new GuidEX(Sample.DeptTable);
            interview.TableTypeCode = new StringEX("2");
            interview.VisitedObject = new Department("D1");
            manager.Insert(interview);
            Assert.Equal("研发部", manager.GetOtherPFInterviewList(Sample.DeptTable, "2", "M01").Rows[0]["cDepName"]);
            Assert.Empty(manager.GetOtherPFInterviewList(Sample.DeptTable, "2", "E02").Rows);
        }

        [Fact]
        public void ReadingPowers()
        {
            UFIDA.U8.HR.Framework.UserSession us = Sample.Seed();
            // GetPower returns the power codes mapped to a relation in the given schema, in order.
            // A relation code with no mapping gives an empty list.
            PFPowerRead read = new PFPowerRead(Sample.ReadSchema, us);
            Assert.Equal("2", Assert.Single(read.GetPower(RelationType.Superior)));
            Assert.Equal("4", Assert.Single(read.GetPower(RelationType.Self)));
            Assert.Empty(read.GetPower("9"));
            PFPowerResult result = new PFPowerResult(Sample.ReadSchema, us);
            Assert.Equal(new string[] { "6", "7" }, new System.Collections.ArrayList(result.GetPower(RelationType.Superior)).ToArray());
            Assert.Equal("7", Assert.Single(result.GetPower(RelationType.IndirectSuperior)));
        }

        [Fact]
        public void ReferenceValues()
        {
            Sample.Seed();
            // These rows tie hr_hi_person.cDept_num to the department table, whose name column is
            // cDepName and code column is cDepCode.
            Db.Exec("insert into hr_sys_itemdict values ('hr_hi_person', 'cDept_num', 'department')",
                "insert into hr_sys_setdict values ('department', 'cDepName', 'cDepCode')");
            Reference reference = new Reference();
            Assert.Equal("研发部", reference.GetNameByCode("hr_hi_person", "cDept_num", "D1"));
            Assert.Equal("D1", reference.GetCodeByName("hr_hi_person", "cDept_num", "研发部"));
            // A field with no dictionary entry gives an empty string. A blank name also gives an
            // empty string.
            Assert.Equal("", reference.GetNameByCode("hr_hi_person", "cJobCode", "J1"));
            Assert.Equal("", reference.GetCodeByName("hr_hi_person", "cDept_num", " "));
        }
    }
}
