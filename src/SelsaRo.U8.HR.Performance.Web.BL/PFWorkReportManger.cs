/*
 * Reads and writes the work report stored on one check object row in hr_pf_checkobject. That row
 * is found by the table id plus rPerson when the table type equals CheckType.PersonCheck, and by
 * cDepCode otherwise. The three values come from the three-argument constructor and every method
 * builds its SQL from them; the parameterless constructor leaves them null. Save overwrites
 * vWorkReport, and Submmit calls Save first and then sets bSubmitReport to 1. GetReportContent,
 * IsSubmit and GetPKRecord each read the first matching row, and every method opens its own
 * session from GetDbSession and closes it in finally.
 */
using System;
using System.Data.SqlClient;
using SelsaRo.U8.HR.Performance.BL;

using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.DbAccess;
using UFIDA.U8.HR.Framework.Biz;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 工作总结管理（提交，查看）
    /// </summary>
    [System.Serializable]
    public class PFWorkReportManger : BizBase
    {
        /// <summary>
        /// Matched against fk_PK_hr_pf_PfTable in every query of this class.
        /// </summary>
        private string _tableId;
        /// <summary>
        /// Compared with CheckType.PersonCheck to choose between filtering on rPerson and on
        /// cDepCode; any other value, including null, takes the department branch.
        /// </summary>
        private string _tableType;
        /// <summary>
        /// A person code or a department code, depending on _tableType; it is quoted and used as
        /// the filter value for that column.
        /// </summary>
        private string _checkee;

        /// <summary>
        /// 构造器
        /// </summary>
        public PFWorkReportManger()
        {
        }


        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="tableId">量表ID</param>
        /// <param name="tableType">量表类型</param>
        /// <param name="checkee">人员/部门</param>
        public PFWorkReportManger(string tableId,string tableType,string checkee):base()
        {
            this._tableId = tableId;
            this._tableType = tableType;
            this._checkee = checkee; 
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        private bool Validate()
        {
            return true;
        }

        /// <summary>
        /// 提交
        /// </summary>
        public void Submmit(string content)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                // Save runs first, through its own session, so the text is stored before the row
                // is flagged; if Save throws, the update below is not reached and bSubmitReport
                // keeps its old value.
                Save(content);
                string strSQL;
                if (_tableType == CheckType.PersonCheck)
                {
                    // The placeholders are reversed from the argument order: {1} receives the
                    // quoted checkee and {0} the quoted table id.
                    strSQL = string.Format("Update hr_pf_checkobject set bSubmitReport=1 where rPerson={1} and fk_PK_hr_pf_PfTable={0}",
                DataChecker.QuotedStr(_tableId),
                DataChecker.QuotedStr(_checkee),
                DataChecker.QuotedStr(content));

                }
                else
                {
                    strSQL = string.Format("Update hr_pf_checkobject set bSubmitReport=1 where cDepCode={1} and fk_PK_hr_pf_PfTable={0}",
                DataChecker.QuotedStr(_tableId),
                DataChecker.QuotedStr(_checkee),
                DataChecker.QuotedStr(content));
                }
                // When no check object matches the checkee and table, the update changes no rows.
                db.Exec(strSQL);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="content">内容</param>
        public void Save(string content)
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                string strSQL;
                if (_tableType == CheckType.PersonCheck)
                {
                    // {2} receives the quoted content, so the whole report replaces vWorkReport
                    // rather than being appended, and every row matching the checkee and table
                    // gets the same text.
                    strSQL = string.Format("Update hr_pf_checkobject set vWorkReport={2} where rPerson={1} and fk_PK_hr_pf_PfTable={0}",
                    DataChecker.QuotedStr(_tableId),
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(content));
                }
                else
                {
                    strSQL = string.Format("Update hr_pf_checkobject set vWorkReport={2} where cDepCode={1} and fk_PK_hr_pf_PfTable={0}",
                    DataChecker.QuotedStr(_tableId),
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(content));
                }
                db.Exec(strSQL);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }


        /// <summary>
        /// 获取报告内容
        /// </summary>
        /// <returns>报告内容</returns>
        public string GetReportContent()
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                string strSQL;
                if (_tableType == CheckType.PersonCheck)
                {
                    // Here {0} is the checkee and {1} the table id, the reverse of the order used
                    // in Save and Submmit.
                    strSQL = string.Format("select * from hr_pf_CheckObject where rperson={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }
                else
                {
                    strSQL = string.Format("select * from hr_pf_CheckObject where cDepCode={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }

                SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
                string strContent="";

                // Only the first matching row is read; any further rows for the same checkee and
                // table are ignored.
                if (objSqlReader.HasRows)
                {
                    objSqlReader.Read();
                    // DBNull.ToString gives an empty string, so a row with no report and a missing
                    // row both return "".
                    strContent = objSqlReader["vWorkReport"].ToString(); 
                }
                else
                {
                    strContent = "";
                }
                objSqlReader.Close();

                return strContent;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }

        /// <summary>
        /// 是否已经提交了
        /// </summary>
        /// <returns></returns>
        public bool IsSubmit()
        {
            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                string strSQL;
                if (_tableType == CheckType.PersonCheck)
                {
                    strSQL = string.Format("select * from hr_pf_CheckObject where rperson={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }
                else
                {
                    strSQL = string.Format("select * from hr_pf_CheckObject where cDepCode={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }

                SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
                bool bSubmitReport = false;

                if (objSqlReader.HasRows)
                {
                    objSqlReader.Read();
                    // A bit column comes back as a Boolean whose text is "True" or "False", so
                    // only a stored 1 counts as submitted; NULL, 0 or no row at all leaves the
                    // result false.
                    if (objSqlReader["bSubmitReport"] != System.DBNull.Value && objSqlReader["bSubmitReport"].ToString() == "True")
                    {
                        bSubmitReport = true;
                    }
                    
                }
                objSqlReader.Close();
                return bSubmitReport;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }

        }

        /// <summary>
        /// 取得主键
        /// </summary>
        /// <returns></returns>
        public string GetPKRecord()
        {

            IDbSession db = null;
            try
            {
                db = this.GetDbSession();
                db.Open();

                string strSQL;
                if (_tableType == CheckType.PersonCheck)
                {
                    strSQL = string.Format("select * from hr_pf_CheckObject where rperson={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }
                else
                {
                    strSQL = string.Format("select * from hr_pf_CheckObject where cDepCode={0} and fk_PK_hr_pf_PfTable={1}",
                    DataChecker.QuotedStr(_checkee),
                    DataChecker.QuotedStr(_tableId));
                }

                SqlDataReader objSqlReader = db.GetDataReader(strSQL) as SqlDataReader;
                string strPK = "";

                if (objSqlReader.HasRows)
                {
                    objSqlReader.Read();
                    // Returns the key of the first matching check object, or "" when none exists,
                    // so callers test for an empty string rather than null.
                    strPK = objSqlReader["pk_hr_pf_CheckObject"].ToString();

                }
                objSqlReader.Close();
                return strPK;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                db.Close();
            }
        }
    }
}
