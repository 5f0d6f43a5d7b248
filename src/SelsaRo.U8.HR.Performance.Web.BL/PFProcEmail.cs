/*
 * Builds the subject, body and recipient list for performance-management notification mail by
 * overriding three PFBizMail members. GetPersons switches on param1 to one of three private
 * lookups and passes param2 on as a step name. Each lookup opens its own database session. When
 * the step is "tabledetail" and the table detail is not shown on the web, a lookup returns an
 * empty list early; otherwise it turns the person ids it finds into Person objects.
 * GetDirectPricipal also calls GetUpperPrincipal, which opens a further session, when a top-level
 * principal lacks the right that the step needs.
 */
using System;
using System.Collections;
using System.Data;
using UFIDA.U8.HR.Framework;

namespace SelsaRo.U8.HR.Performance.Web.BL {
    public class PFProcEmail: PFBizMail {
        public override String GetMailTitle(string tableId, string tableType, string param1) {
            PfTable table = new PfTable(tableId, this.UserSession);
            // The title is one fixed notice string, and tableId, tableType and param1 do not
            // change it.
            String strMailTitle = "绩效管理系统通知";
            return strMailTitle;
        }
        public override String GetMailContent(string tableId, string tableType, string param1, string param2) {
            PfTable table = new PfTable(tableId, this.UserSession);
            string strContent;
            // The body gives the plan name, the measure table name, the check begin and end dates
            // and the check period bounds, one per line, and ends with a fixed separator line. The
            // dates are appended through their default string conversion.
            strContent = "计划名称：" + table.Plan.vPlanName + "\n量表名称："
                + table.vMeasureTableName + "\n起止日期：" + table.Plan.dCheckBeginDate
                + "～" + table.Plan.dCheckEndDate + "\n考评期间：" + table.Plan.dCheckPeriodBegin
                + "～" + table.Plan.dCheckPeriodEnd + "\n" +
                "======================================";
            return strContent;
        }
        public override ArrayList GetPersons(String tableId, String tableType, DataList checkees, string param1, string param2) {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                // param1 picks the recipient group: "CheckObject" gives the checkees themselves,
                // "IndirectPrincipal" goes to GetDirectPricipal, and "AllPrincipal" gives every
                // principal at any level. Any other value, null included, falls back to the
                // checkees, and the match is case-sensitive.
                switch (param1) {
                    case "CheckObject":
                        return this.GetCheckObject(tableId, tableType, checkees, param2);
                    case "IndirectPrincipal":
                        return this.GetDirectPricipal(tableId, tableType, checkees, param2);
                    case "AllPrincipal":
                        return this.GetAllPricipal(tableId, tableType, checkees, param2);
                    default:
                        return this.GetCheckObject(tableId, tableType, checkees, param2);
                }
            }
            catch(System.Exception ex) {
                throw ex;
            }
            finally {
                // The finally block runs after the return inside the switch, so this session is
                // closed once the chosen lookup has finished.
                db.Close();
            }
        }

        ///<summary>
        ///获取考核对象列表
        ///</summary>
        private ArrayList GetCheckObject(string tableId, string tableType, DataList checkees, string step) {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                ArrayList arr = new ArrayList();
                string strSql;
                // step must not be null, because ToLower is called on it; the test ignores case
                // and surrounding spaces. For "tabledetail", a table whose TableDetailWebShow is
                // false yields an empty list before any query runs.
                if(step.ToLower().Trim() == "tabledetail") {
                    PfTable table = new PfTable();
                    table.UserSession = this.UserSession;
                    table.GetWebShow(tableId);
                    if(!table.TableDetailWebShow) {
                        return arr;
                    }
                }
                // The text from checkees.ToStringForSql() goes inside the IN clause. Person checks
                // read rPerson from each check object, and other table types read rDptCheckPsn.
                // The join to hr_hi_person drops ids with no person row, and distinct collapses
                // check objects that share one person.
                if(tableType == CheckType.PersonCheck)
                    strSql = string.Format("select distinct a.rPerson,b.cPsn_name from hr_pf_checkobject as a,hr_hi_person as b where a.pk_hr_pf_checkobject in ({0}) and a.rPerson=b.cPsn_num order by b.cPsn_name", checkees.ToStringForSql());
                else
                    strSql = string.Format("select distinct a.rDptCheckPsn,b.cPsn_name from hr_pf_checkobject as a,hr_hi_person as b where a.pk_hr_pf_checkobject in ({0}) and a.rDptCheckPsn=b.cPsn_num order by b.cPsn_name", checkees.ToStringForSql());
                DataTable dt = db.GetDataTable(strSql);
                string id;
                Person person;
                foreach(DataRow dr in dt.Rows) {
                    if(tableType == CheckType.PersonCheck) {
                        id = dr["rPerson"].ToString();
                    }
                    else {
                        id = dr["rDptCheckPsn"].ToString();
                    }
                    // Each id becomes a Person loaded with the current user session, in the name
                    // order of the query.
                    person = new Person(id, this.UserSession);
                    arr.Add(person);
                }
                return arr;
            }
            catch(System.Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }

        ///<summary>
        ///获取考核对象直接主管
        ///</summary>
        private ArrayList GetDirectPricipal(string tableId, string tableType, DataList checkees, string step) {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession db = null;
            try {
                db = this.GetDbSession();
                db.Open();
                ArrayList arr = new ArrayList();
                string strSql;
                bool bLastLevel, bCanAudit, bCanInterview;
                DataList principals = new DataList();
                if(step.ToLower().Trim() == "tabledetail") {
                    PfTable table = new PfTable();
                    table.UserSession = this.UserSession;
                    table.GetWebShow(tableId);
                    if(!table.TableDetailWebShow) {
                        return arr;
                    }
                }
                // Checkees are handled one at a time here, because each needs its own
                // top-principal query and possibly a second lookup.
                System.Collections.Specialized.StringEnumerator enumCheckees = checkees.GetEnumerator();
                string checkee, principal, upperPrincipal;
                while(enumCheckees.MoveNext()) {
                    checkee = enumCheckees.Current;
                    // top 1 with iLevel descending selects the principal with the highest level
                    // for this check object. isnull turns missing flags into 0, so
                    // Convert.ToBoolean gives false for them.
                    strSql = string.Format("select top 1 cPsn_num,isnull(blastlevel,0) as blastlevel,isnull(bCanAudit,0) as bCanAudit,isnull(bCanInterview,0) as bCanInterview from hr_pf_principal where fk_pk_hr_pf_checkobject = {0} order by iLevel desc",
                        DataChecker.QuotedStr(checkee));
                    DataTable dt = db.GetDataTable(strSql);
                    foreach(DataRow dr in dt.Rows) {
                        principal = dr["cPsn_num"].ToString();
                        bLastLevel = Convert.ToBoolean(dr["blastlevel"]);
                        bCanAudit = Convert.ToBoolean(dr["bCanAudit"]);
                        bCanInterview = Convert.ToBoolean(dr["bCanInterview"]);
                        // For "result" and "interview", a highest principal marked as last level
                        // that lacks the matching right (bCanAudit or bCanInterview) is replaced
                        // by the GetUpperPrincipal result. Otherwise, and for any other step, the
                        // highest principal itself is added. Example: A at iLevel 3 (last level,
                        // bCanAudit 0, bCanInterview 1) and B at iLevel 2 give B for "result" and
                        // A for "interview".
                        switch(step.ToLower().Trim()) {
                            case "result":
                                if(bLastLevel) {
                                    if(bCanAudit) {
                                        principals.AddUnique(principal);
                                    }
                                    else {
                                        // If the check object has a single principal row,
                                        // GetUpperPrincipal returns an empty string, and that
                                        // empty id is what gets added.
                                        upperPrincipal = this.GetUpperPrincipal(tableId, tableType, checkee);
                                        principals.AddUnique(upperPrincipal);
                                    }
                                }
                                else {
                                    principals.AddUnique(principal);
                                }
                                break;
                            case "interview":
                                if(bLastLevel) {
                                    if(bCanInterview) {
                                        principals.AddUnique(principal);
                                    }
                                    else {
                                        upperPrincipal = this.GetUpperPrincipal(tableId, tableType, checkee);
                                        principals.AddUnique(upperPrincipal);
                                    }
                                }
                                else {
                                    principals.AddUnique(principal);
                                }
                                break;
                            default:
                                principals.AddUnique(principal);
                                break;
                        }
                    }
                }
                // Ids are turned into Person objects in the order they were added.
                foreach(string id in principals) {
                    Person person = new Person(id, this.UserSession);
                    arr.Add(person);
                }
                return arr;
            }
            catch(System.Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }

        ///<summary>
        ///获取考核对象的上一级直接主管
        ///</summary>
        private string GetUpperPrincipal(string tableId, string tableType, string checkee) {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession db = null;
            string strSql;
            int i = 0;
            string id = "";
            try {
                db = this.GetDbSession();
                db.Open();
                ArrayList arr = new ArrayList();
                // Reads the two principal rows with the highest iLevel and keeps the cPsn_num of
                // the second; the counter i only skips the first row. With fewer than two rows,
                // the empty string set above is returned, and tableId and tableType do not narrow
                // the query.
                strSql = string.Format("select top 2 cPsn_num,isnull(blastlevel,0) as blastlevel,isnull(bCanAudit,0) as bCanAudit,isnull(bCanInterview,0) as bCanInterview from hr_pf_principal where fk_pk_hr_pf_checkobject = {0} order by iLevel desc",
                    DataChecker.QuotedStr(checkee));
                DataTable dt = db.GetDataTable(strSql);
                foreach(DataRow dr in dt.Rows) {
                    if(i == 0) {
                        i++;
                    }
                    else {
                        id = dr["cPsn_num"].ToString();
                    }
                }
                return id;
            }
            catch(System.Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }

        ///<summary>
        ///获取考核对象所有直接主管
        ///</summary>
        private ArrayList GetAllPricipal(string tableId, string tableType, DataList checkees, string step) {
            UFIDA.U8.HR.Framework.DbAccess.IDbSession db = null;
            string strSql;
            try {
                db = this.GetDbSession();
                db.Open();
                ArrayList arr = new ArrayList();
                if(step.ToLower().Trim() == "tabledetail") {
                    PfTable table = new PfTable();
                    table.UserSession = this.UserSession;
                    table.GetWebShow(tableId);
                    if(!table.TableDetailWebShow) {
                        return arr;
                    }
                }
                // Unlike GetDirectPricipal, this takes every principal row of every level for all
                // checkees in one query, as distinct id and name pairs sorted by name. step
                // matters only for the "tabledetail" test above.
                strSql = string.Format("select distinct a.cPsn_num,b.cPsn_name from hr_pf_principal as a,hr_hi_person as b where fk_pk_hr_pf_checkobject in ({0}) and a.cPsn_Num=b.cPsn_num order by b.cPsn_Name", checkees.ToStringForSql());
                DataTable dt = db.GetDataTable(strSql);
                string id;
                Person person;
                foreach(DataRow dr in dt.Rows) {
                    id = dr["cPsn_num"].ToString();
                    person = new Person(id, this.UserSession);
                    arr.Add(person);
                }
                return arr;
            }
            catch(System.Exception ex) {
                throw ex;
            }
            finally {
                db.Close();
            }
        }
    }
}
