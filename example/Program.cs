/*
 * Runs the performance workflow end to end on a throwaway SQLite file. It rebuilds the database
 * from schema.sql and sample.sql, then gives every indicator row of table TableId two checkers
 * weighted 0.6 and 0.4. That setup is saved and submitted for code E01, and each checker returned
 * by GetCheckerList then scores and submits. Finally it sums the result and prints the score of
 * each index and the total. PrintPhase reads the phase of plan PlanId after each step.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using SelsaRo.U8.HR.Performance.Web.BL;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL.Example
{
    // 示例：在新建的库上分配考评人、评价、汇总结果，每步后打印计划所处阶段
    class Program
    {
        const string PlanId = "11111111-0000-0000-0000-000000000001";
        const string TableId = "22222222-0000-0000-0000-000000000001";

        static void Main()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(Path.GetTempPath(), "pf-example.db");
            // File.Delete does nothing when the file is absent, so the first run works as well,
            // and every run starts from an empty file before schema.sql creates the tables.
            File.Delete(file);
            SqlDb.ConnectionString = "Data Source=" + file;
            // Both scripts are read from the program's output folder: schema.sql from its db
            // subfolder and sample.sql from the folder itself.
            SqlDb.Exec(File.ReadAllText(Path.Combine(dir, "db", "schema.sql")));
            SqlDb.Exec(File.ReadAllText(Path.Combine(dir, "sample.sql")));
            new UserSession(SqlDb.ConnectionString);
            PrintPhase("开始");

            // 分配考评人：各指标由王经理(直接上级 0.6)与李四(平级 0.4)考评
            PFTableDetail detail = EntityBuilder.GetPFTableDetail(TableId, "1", "E01");
            // Select() returns a DataRow array snapshot, so adding peer rows inside the loop is
            // allowed. Enumerating IndexSet.Rows directly while adding to it would throw
            // InvalidOperationException.
            foreach (DataRow row in detail.IndexSet.Select())
            {
                row["cPsn_Name"] = "王经理";
                row["nCheckRelationPower"] = 0.6;
                DataRow peer = detail.IndexSet.NewRow();
                peer.ItemArray = row.ItemArray;
                // ItemArray also copied the original primary key, so the peer row needs a new GUID
                // to avoid a duplicate key.
                peer["PK_hr_pf_TableDetail"] = Guid.NewGuid();
                peer["rCheckRelation"] = "3";
                peer["cPsn_Name"] = "李四";
                peer["nCheckRelationPower"] = 0.4;
                detail.IndexSet.Rows.Add(peer);
            }
            TableDtlManager tdm = new TableDtlManager();
            tdm.Save(detail);
            PrintPhase("保存考评设置");
            tdm.Submit(detail, new ArrayList(new string[] { "E01" }), "001", "2026");
            PrintPhase("发布考评设置");

            // 每位考评人打分并提交
            EvaluateManager em = new EvaluateManager();
            foreach (Person checker in Checker.GetCheckerList(TableId, "1", "E01"))
            {
                PFEvaluate evaluate = EntityBuilder.GetPFEvaluate(TableId, "1", "E01", checker.Code, checker.Code, 0);
                // Only values are changed here and no rows are added, so enumerating Rows directly
                // is fine.
                foreach (DataRow row in evaluate.IndexSet.Rows)
                {
                    row["nStandardValue"] = checker.Code == "M01" ? 88 : 72;
                }
                em.Save(evaluate);
                em.Submit(evaluate);
                PrintPhase(checker.Name + "提交评价");
            }

            // 汇总结果
            PFResult result = EntityBuilder.GetPFResult(TableId, "1", "M01");
            new ResultManager().Sum(result, "E01");
            foreach (Index index in Index.GetIndexList(TableId))
            {
                Console.WriteLine("{0}：{1}", index.Name, Score.GetIndexScore(TableId, "1", index.Code, "E01"));
            }
            Console.WriteLine("总评：{0}", PFResultSum.GetSore(TableId, "1", "E01"));
        }

        static void PrintPhase(string step)
        {
            // A new PfPlan is built on each call, so the printed phase reflects the state after
            // the step just run.
            Console.WriteLine("{0}：计划处于【{1}】阶段", step, new PfPlan(PlanId).Phase);
        }
    }
}
