/*
 * Loads report "cards" for the performance module and the data shown on them, using the report
 * table hr_bd_rpt and its related tables. Each public method opens its own session from
 * BizBase.GetDbSession, builds SQL text and runs it. It closes the session in a finally block, so
 * methods can be called in any order and share no state. A typical flow starts from an assessment
 * table id and reads its result card codes with GetResultCardByTableId or GetTableCardCodes. For a
 * card code it then gets the drive table and its key column, and passes those to one of the
 * GetResultCardData methods.
 */
using System;
using System.Data.SqlClient;
using UFIDA.U8.HR.Framework;
using UFIDA.U8.HR.Framework.Biz;
using UFIDA.U8.HR.Framework.DbAccess;
using System.Data;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    [Serializable]
    public class PFCardManager : BizBase
    {
        public PFCardManager()
        {
        }

        /// <summary>
        /// 根据角色ID获得角色权限表中的卡片
        /// </summary>
        /// <param name="authID">角色ID</param>
        /// <returns></returns>
        public DataTable GetCardByAuthId( string authID)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();  
                
                // Joins cards to the role permission table on the card code, keeping only rows of
                // report type 2 that are granted to the given role id.
                string strSql = string.Format(
                                @"select * from hr_bd_rpt as a ,hr_bd_rpt_auth as b where a.irptcode=b.irptcode and b.vAuthID={0} and  a.iRptType=2",
                                    DataChecker.QuotedStr(authID));
                DataTable dt= objSession.GetDataTable(strSql);
                // An empty result is reported as an exception rather than an empty table, so a
                // successful return always has at least one row.
                if (dt.Rows.Count==0)
                {
                    throw new Exception("没有相应的卡片！");
                   
                }

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every path, including the exception for no rows, so the session opened
                // above is released before the exception reaches the caller.
                objSession.Close();
            }
        }


        /// <summary>
        /// 根据考核表的PK获得知循环表的对应的结果卡片代码和名称
        /// </summary>
        /// <returns></returns>
        public DataTable GetResultCardByTableId( string tableId)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string tableCodes = "";
                DataTable dt = new DataTable();
                // Each assessment table stores its result cards as a single vResultCardCode text
                // value in hr_pf_pftableinfo.
                string strSql = string.Format("select vResultCardCode from hr_pf_pftableinfo where fk_pk_hr_pf_pftable = {0}",
                                                DataChecker.QuotedStr(tableId));

                SqlDataReader dr = (SqlDataReader)objSession.GetDataReader(strSql);
                // Only the first matching row is read; any further rows for the same table id are
                // ignored.
                if (dr.Read())
                {
                    tableCodes = dr[0] == System.DBNull.Value ? "" : dr[0].ToString().Trim();
                    // The reader is closed before the second query on the same session. The method
                    // returns early when the stored value is NULL or blank, so that case gives an
                    // empty DataTable with no columns.
                    dr.Close();
                    if (tableCodes == "")
                    {
                        //不存在对应的卡片，返回空表
                        return dt;
                    }

                    // The stored code list is placed unquoted inside IN (...), so it must already
                    // be valid SQL list text. For example, a stored value of 3,7 gives iRptCode in
                    // (3,7) and returns code and name for each of those cards that exists.
                    strSql = string.Format("select iRptCode,vRptName from hr_bd_rpt where iRptCode in ({0})",
                                                tableCodes);
                    dt = objSession.GetDataTable(strSql);
                    return dt;
                }

                // Reached only when the table id has no hr_pf_pftableinfo row. Unlike
                // GetTableCardCodes, that case throws instead of returning an empty result.
                throw new Exception("没有对应的卡片");

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }


        /// <summary>
        /// 根据卡片代码获得对应的知循环表
        /// </summary>
        /// <param name="cardCode">卡片代码</param>
        /// <returns></returns>
        public string GetDriveTableByCardCode( string cardCode)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string tableName = "";

                // The card's vTableCode names the table that drives the card's rows; the caller
                // later uses it as the FROM table in GetResultCardData.
                string strSql = string.Format("select vTableCode from hr_bd_rpt where iRptCode={0}",
                                                DataChecker.QuotedStr(cardCode));

                SqlDataReader dr = (SqlDataReader)objSession.GetDataReader(strSql);
                if (dr.Read())
                {
                    tableName = dr[0].ToString();
                }
                dr.Close();

                // Returns an empty string when no card has this code. A NULL vTableCode also
                // becomes an empty string through ToString.
                return tableName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }


        /// <summary>
        /// 根据卡片代码获得对应的知循环表的主键
        /// </summary>
        /// <param name="cardCode">卡片代码</param>
        /// <returns></returns>
        public string GetDriveTableKeyByCardCode(string cardCode)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string tableKeyName = "";

                // Looks up the drive table in the dictionary table hr_sys_setdict_base by matching
                // cTableCode to the card's vTableCode. It returns that table's vMainKey column
                // name, or an empty string when either lookup finds nothing.
                string strSql = string.Format("select vMainKey from hr_bd_rpt as a ,hr_sys_setdict_base as b where a.vTableCode=b.cTableCode and a.iRptCode={0}",
                                                DataChecker.QuotedStr(cardCode));

                SqlDataReader dr = (SqlDataReader)objSession.GetDataReader(strSql);
                if (dr.Read())
                {
                    tableKeyName = dr[0].ToString();
                }
                dr.Close();

                return tableKeyName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }

        /// <summary>
        /// 根据卡片的知循环表，主键，考核表的PK和当前登录用户的编码取得结果卡片的数据
        /// </summary>
        /// <param name="driveTable">知循环表</param>
        /// <param name="key">知循环表的关键字</param>
        /// <param name="tableId">考核表的PK</param>
        /// <param name="user">当前登录用户的编码</param>
        /// <returns>数据表</returns>
        public DataTable GetResultCardData(string driveTable ,string key ,string tableId,string tableType,string user)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string strSql="";
                
                // tableType selects person or department assessment. key and driveTable are
                // spliced in as bare column and table names, so they must be exact identifiers
                // such as those from GetDriveTableKeyByCardCode and GetDriveTableByCardCode.
                if (tableType==CheckType.PersonCheck)
                {
                    // Person assessment returns only the drive table rows of the user's own person
                    // number, with the person's name; tableId is not used in this branch.
                    strSql=string.Format("select a.{0} ,b.cPsn_name from {1} as a,hr_hi_person as b where a.cPsn_num=b.cPsn_num and a.cPsn_num = {2}",
                                            key,driveTable,DataChecker.QuotedStr(user));
                }
                else
                {
                    // Department assessment returns the drive table rows for this assessment table
                    // whose department has the user as rDptCheckPsn in hr_pf_checkobject, with the
                    // department name.
                    strSql=string.Format("select a.{0},c.cDepName from {1} as a,hr_pf_checkobject as b,department as c where a.fk_pk_hr_pf_pftable=b.fk_pk_hr_pf_pftable and a.cDepCode=b.cDepCode and a.fk_pk_hr_pf_pftable={2} and a.cDepCode = c.cDepCode and b.rDptCheckPsn={3}",
                                            key,driveTable,DataChecker.QuotedStr(tableId),DataChecker.QuotedStr(user));

                }
                
                DataTable dt=objSession.GetDataTable(strSql);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }


        /// <summary>
        /// 根据结果卡片列表和考核考核 考核考核表Pk和卡片驱动表，驱动表关键字，
        ///           获得结果卡片的数据，该方法只用于测试结果查询
        /// </summary>
        /// <param name="driveTable"></param>
        /// <param name="key"></param>
        /// <param name="tableId"></param>
        /// <param name="tableType"></param>
        /// <param name="cardDataList"></param>
        /// <returns></returns>
        public DataTable GetResultCardDataByCheckeeInfo(string driveTable ,string key ,string tableId,string tableType,DataList  cardDataList)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string strSql="";
                
                // Same shape as GetResultCardData, but the rows are chosen from an explicit list
                // of checkees instead of from the current user.
                if (tableType==CheckType.PersonCheck)
                {
                    // ToStringForSql supplies the IN list of person numbers for the person branch.
                    strSql=string.Format("select a.{0} ,b.cPsn_name from {1} as a,hr_hi_person as b where a.cPsn_num=b.cPsn_num and a.cPsn_num in ({2})",
                                            key,driveTable,cardDataList.ToStringForSql());
                }
                else
                {
                    // The department branch has no join to hr_pf_checkobject, so rows are limited
                    // only by the table id and the listed department codes, not by who assesses
                    // them.
                    strSql=string.Format("select a.{0},c.cDepName from {1} as a,department as c where a.cDepCode=c.cDepCode and a.fk_pk_hr_pf_pftable={2} and a.cDepCode in ({3})",
                                            key,driveTable,DataChecker.QuotedStr(tableId),cardDataList.ToStringForSql());

                }
                
                DataTable dt=objSession.GetDataTable(strSql);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }




        /// <summary>
        /// Overload that takes the IN list as ready-made SQL text. The caller must format and quote
        /// it as ToStringForSql would; it goes into the query unchanged.
        /// </summary>
        public DataTable GetResultCardDataByCheckeeInfo(string driveTable, string key, string tableId, string tableType, string cardDataListSQLString)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                string strSql = "";

                if (tableType == CheckType.PersonCheck)
                {
                    strSql = string.Format("select a.{0} ,b.cPsn_name from {1} as a,hr_hi_person as b where a.cPsn_num=b.cPsn_num and a.cPsn_num in ({2})",
                                            key, driveTable, cardDataListSQLString);
                }
                else
                {
                    strSql = string.Format("select a.{0},c.cDepName from {1} as a,department as c where a.cDepCode=c.cDepCode and a.fk_pk_hr_pf_pftable={2} and a.cDepCode in ({3})",
                                            key, driveTable, DataChecker.QuotedStr(tableId), cardDataListSQLString);

                }

                DataTable dt = objSession.GetDataTable(strSql);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }

        /// <summary>
        /// 考核表的Pk,得到结果卡片的代码列表
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        public DataList GetTableCardCodes(string tableId)
        {
            IDbSession objSession = null;
            try
            {
                objSession = this.GetDbSession();
                objSession.Open();
                DataList returnList = new DataList();
                string cardCodes = "";
                // Reads the same stored card list as GetResultCardByTableId, but returns only the
                // codes.
                string strSql = string.Format("select vResultCardCode from hr_pf_pftableinfo where fk_PK_hr_pf_PfTable = {0}", DataChecker.QuotedStr(tableId));

                SqlDataReader dr = (SqlDataReader)objSession.GetDataReader(strSql);
                if (dr.Read())
                {
                    cardCodes = dr[0] == System.DBNull.Value ? "" : dr[0].ToString().Trim();
                }
                dr.Close();
                
                // A missing row, a NULL value and a blank value all lead here and give an empty
                // list; none of them throws.
                if (cardCodes == "")
                {
                    //不存在对应的卡片，返回空表
                    return returnList;
                }

                // Querying hr_bd_rpt instead of splitting the stored text keeps only codes that
                // still exist as cards.
                strSql = string.Format("select iRptCode from hr_bd_rpt where iRptCode in ({0})",
                                            cardCodes);

                dr = (SqlDataReader)objSession.GetDataReader(strSql);
                while (dr.Read())
                {
                    // AddUnique with trimmed text keeps each code once, even if the stored list
                    // repeats it.
                    returnList.AddUnique(Convert.ToString(dr[0]).Trim());
                }
                return returnList;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objSession.Close();
            }
        }

    }
}
