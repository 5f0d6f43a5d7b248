-- 绩效考核 Web 业务层用到的表与视图（U8 账套库中的同名对象），在 SqlClient 替身所用的 SQLite 上运行。
-- uniqueidentifier 按文本存放并且不区分大小写比较，与 SQL Server 相同；datetime 值写作 'yyyy-MM-dd HH:mm:ss'，
-- 与 SqlClient 替身写入的格式相同，批量更新按原值比较时才对得上。

-- 人员、部门、岗位
create table hr_hi_person (cPsn_Num nvarchar(20) primary key, cPsn_Name nvarchar(40), cDept_num nvarchar(20), cJobCode nvarchar(20), rCheckInFlag nvarchar(2), rSex nvarchar(2), rPersonType nvarchar(10), dJoinworkDate datetime, dEnterDate datetime, bProbation bit, dRegularDate datetime, cPsnOPhone nvarchar(40), cPsnInPhone nvarchar(40), cPsnOSeat nvarchar(40), cPsnEmail nvarchar(100), cPsnMobilePhone nvarchar(40));
create table department (cDepCode nvarchar(20) primary key, cDepName nvarchar(60), iDepGrade int, bDepEnd bit, cDepPerson nvarchar(20), cDepProp nvarchar(20), vAuthorizeDoc nvarchar(60), vAuthorizeUnit nvarchar(60), dDepBeginDate datetime, cDepAddress nvarchar(100), cDepPhone nvarchar(40), cDepFax nvarchar(40), cDepPostCode nvarchar(20), cDepEmail nvarchar(100));
create table hr_om_job (cJobCode nvarchar(20) primary key, vJobName nvarchar(60), cDepCode nvarchar(20), vsuporior nvarchar(60), dbuilddate datetime, vJobAim nvarchar(200), rjobseries nvarchar(20), rjobrank nvarchar(20), vJobRequire nvarchar(200), vworksumm nvarchar(200), vJobPlace nvarchar(60), vJobCondition nvarchar(200));
create view hr_v_personInfo as select p.*, d.cDepName, d.cDepPerson, j.vJobName from hr_hi_person p left join department d on p.cDept_num = d.cDepCode left join hr_om_job j on p.cJobCode = j.cJobCode;

-- 代码表：考评关系、指标类型、流程状态
create table hr_ct406 (ccodeid nvarchar(10) primary key, vsimplename nvarchar(20), vdescription nvarchar(40));
insert into hr_ct406 values ('1', '间接上级', '间接上级');
insert into hr_ct406 values ('2', '直接上级', '直接上级');
insert into hr_ct406 values ('3', '平级', '平级');
insert into hr_ct406 values ('4', '本人', '本人');
insert into hr_ct406 values ('5', '下级', '下级');
create table hr_ct407 (ccodeid nvarchar(10) primary key, vdescription nvarchar(40));
insert into hr_ct407 values ('1', '考核指标');
insert into hr_ct407 values ('2', '计算指标');
create table hr_ct412 (cCodeId nvarchar(10) primary key, vdescription nvarchar(40));
insert into hr_ct412 values ('0', '未开始');
insert into hr_ct412 values ('1', '进行中');
insert into hr_ct412 values ('2', '已完成');

-- 评分方式
create table hr_pf_GradeMode (PK_hr_pf_grademode uniqueidentifier collate nocase primary key, vGradeModeCode nvarchar(20), vGradeModeName nvarchar(60), vRemark nvarchar(200), rGradeModeType nvarchar(2));
create table hr_pf_NumMode (PK_hr_pf_NumMode uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_grademode uniqueidentifier collate nocase, nMaxValue float, nMinValue float);
create table hr_pf_CharMode (PK_hr_pf_CharMode uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_grademode uniqueidentifier collate nocase, vRankCode nvarchar(20), vRankName nvarchar(40), vRankDesc nvarchar(200), nUpperGrade float, nLowerGrade float, nStandardGrade float);

-- 计划、量表、指标
create table hr_pf_Plan (PK_hr_pf_Plan uniqueidentifier collate nocase primary key, vPlanCode nvarchar(20), vPlanName nvarchar(60), dCheckBeginDate datetime, dCheckEndDate datetime, dCheckPeriodBegin datetime, dCheckPeriodEnd datetime, rGradeMode uniqueidentifier collate nocase, rPlanState nvarchar(2), bSeal bit, bStartup bit, bGoFlow bit);
create table hr_pf_PfTable (PK_hr_pf_PfTable uniqueidentifier collate nocase primary key, fk_PK_hr_pf_Plan uniqueidentifier collate nocase, vMeasureTableCode nvarchar(20), vMeasureTableName nvarchar(60), rCheckType nvarchar(2), rTableType nvarchar(2));
create table hr_pf_PfTableInfo (fk_PK_hr_pf_PfTable uniqueidentifier collate nocase primary key, vResultCardCode nvarchar(100), bTableDetailWebShow bit);
create table hr_pf_Indexes (PK_hr_pf_Indexes uniqueidentifier collate nocase primary key, vStandardName nvarchar(60), vStandardDef nvarchar(200), rTopStandard uniqueidentifier collate nocase, istandardlevel int);
create table hr_pf_TableIndex (PK_hr_pf_TableIndex uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, rStandard uniqueidentifier collate nocase, nStandardPower float, nTopStardardPower float, nIndirectSupPower float, nSuperiorPower float, nHomopolarityPower float, nSelfPower float, nJuniorPower float, rGradeMode uniqueidentifier collate nocase, rIndexType nvarchar(2), bDetail bit, bBrowse bit, vGradeStd nvarchar(200), vDependName nvarchar(60), vDependFormula nvarchar(200), vScoreFormula nvarchar(200));
create view hr_v_pf_TIndex2 as select ti.fk_PK_hr_pf_PfTable, ti.rStandard, i.vStandardName, i.vStandardDef, i.istandardlevel, ti.nStandardPower, i.rTopStandard, t.vStandardName as TopIndexName, t.vStandardDef as TopIndexDef, ti.nTopStardardPower, ti.rGradeMode, g.vGradeModeName, ti.vGradeStd, ti.rIndexType, c.vdescription as rIndexTypeName, ti.bDetail, ti.vDependName from hr_pf_TableIndex ti left join hr_pf_Indexes i on ti.rStandard = i.PK_hr_pf_Indexes left join hr_pf_Indexes t on i.rTopStandard = t.PK_hr_pf_Indexes left join hr_pf_GradeMode g on ti.rGradeMode = g.PK_hr_pf_grademode left join hr_ct407 c on ti.rIndexType = c.ccodeid;
create table hr_pf_IndexSource (fk_PK_hr_pf_Indexes uniqueidentifier collate nocase, cTableCode nvarchar(60), cItemCode nvarchar(60));

-- 考评对象、考评人、层级
create table hr_pf_CheckObject (PK_hr_pf_CheckObject uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, rPerson nvarchar(20), cDepCode nvarchar(20), rPrincipal nvarchar(20), rDptCheckPsn nvarchar(20), bReleaseState bit, bAuditState bit, nObjectState int, vWorkReport nvarchar(2000), bSubmitReport bit, nStatus2 float, vStatus1 nvarchar(20), iRecordID int, blastflag bit);
create table hr_pf_Principal (fk_PK_hr_pf_CheckObject uniqueidentifier collate nocase, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, cPsn_Num nvarchar(20), iLevel int, blastlevel bit, bCanAudit bit, bCanInterview bit);
create table hr_pf_TableDetail (PK_hr_pf_TableDetail uniqueidentifier collate nocase primary key, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_Indexes uniqueidentifier collate nocase, rPersonChecked nvarchar(20), cDepCode nvarchar(20), rCheckRelation nvarchar(2), rCheckPerson nvarchar(20), nCheckRelationPower float, nCheckPersonPower float, fk_PK_hr_pf_GradeMode uniqueidentifier collate nocase, vStandardValue nvarchar(40), nStandardValue float, bSubmitState bit);
create table hr_pf_EvaluatorAuth (cAcc_Id nvarchar(10), iYear nvarchar(4), cPsn_Num nvarchar(20), vRole nvarchar(20));

-- 评价
create table hr_pf_EVGrade (PK_hr_pf_EVGrade uniqueidentifier collate nocase primary key, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_Indexes uniqueidentifier collate nocase, rPersonChecked nvarchar(20), cDepCode nvarchar(20), rCheckRelation nvarchar(2), rCheckPerson nvarchar(20), vStandardValue nvarchar(40), nStandardValue float, bSubmitState bit);
create view hr_v_pf_EvGrade as select g.*, g.cDepCode as rDptChecked from hr_pf_EVGrade g;
create table hr_pf_WordScore (PK_hr_pf_WordScore uniqueidentifier collate nocase primary key, fk_PK_hr_pf_Plan uniqueidentifier collate nocase, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, cPsn_Num nvarchar(20), cDepCode nvarchar(20), rCheckPerson nvarchar(20), nCalScore float, vEvaluate nvarchar(2000), bSubmitState bit);
create view hr_v_pf_psnwordscore as select distinct w.PK_hr_pf_WordScore as pk_hr_v_pf_psnwordscore, w.fk_PK_hr_pf_PfTable, w.cPsn_Num, p.cDept_num, p.cJobCode, td.rCheckRelation, w.rCheckPerson, w.bSubmitState from hr_pf_WordScore w inner join hr_hi_person p on w.cPsn_Num = p.cPsn_Num left join hr_pf_TableDetail td on td.fk_PK_hr_pf_PfTable = w.fk_PK_hr_pf_PfTable and td.rPersonChecked = w.cPsn_Num and td.rCheckPerson = w.rCheckPerson;
create view hr_v_pf_dptwordscore as select distinct w.PK_hr_pf_WordScore as pk_hr_v_pf_dptwordscore, w.fk_PK_hr_pf_PfTable, w.cDepCode, co.rDptCheckPsn, td.rCheckRelation, w.rCheckPerson, w.bSubmitState from hr_pf_WordScore w inner join hr_pf_CheckObject co on co.fk_PK_hr_pf_PfTable = w.fk_PK_hr_pf_PfTable and co.cDepCode = w.cDepCode left join hr_pf_TableDetail td on td.fk_PK_hr_pf_PfTable = w.fk_PK_hr_pf_PfTable and td.cDepCode = w.cDepCode and td.rCheckPerson = w.rCheckPerson;
create table hr_pf_ReadPower (fk_PK_hr_pf_Plan uniqueidentifier collate nocase, fk_PK_hr_pf_ReadSchema uniqueidentifier collate nocase, iIndirectSuperiorPwoer int, iSuperiorPower int, iHomopolarityPower int, iSelfPower int, iJuniorPower int);
create table hr_pf_RstPower (fk_PK_hr_pf_ReadSchema uniqueidentifier collate nocase, iGatherGradePower int, iDetailPower int, iInterViewPower int);

-- 工作目标、进展报告
create table hr_pf_WorkGoal (PK_hr_pf_WorkGoal uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_TableIndex uniqueidentifier collate nocase, fk_PK_hr_pf_CheckObject uniqueidentifier collate nocase, vGoalCode nvarchar(20), vGoalName nvarchar(200), vPolicy nvarchar(200), vStandard nvarchar(200), nPower float, vManHour nvarchar(20), dPlanBeginDate datetime, dPlanEndDate datetime, vResource nvarchar(200), vRemark nvarchar(200), bAudit bit, blastflag bit);
create table hr_pf_EvWorkGoal (PK_hr_pf_EvWorkGoal uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_WorkGoal uniqueidentifier collate nocase, rPersonChecked nvarchar(20), cDepCode nvarchar(20), rCheckPerson nvarchar(20), vAimValue nvarchar(40), bSubmitState bit);
create table hr_pf_ProgressReport (PK_hr_pf_ProgressReport uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_WorkGoal uniqueidentifier collate nocase, dRealBeginDate datetime, dRealEndDate datetime, nDegree float, bSubmitState bit, bAudit bit, blastflag bit);

-- 结果
create table hr_pf_GradeResult (PK_hr_pf_GradeResult uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, fk_PK_hr_pf_Indexes uniqueidentifier collate nocase, cPsn_Num nvarchar(20), cDepCode nvarchar(20), nGradeResult float, vGradeResult nvarchar(40), nDependence float);
create view hr_v_pf_PsnResult as select g.*, p.cPsn_Name from hr_pf_GradeResult g inner join hr_hi_person p on g.cPsn_Num = p.cPsn_Num;
create view hr_v_pf_DptResult as select g.*, d.cDepName, d.dDepBeginDate from hr_pf_GradeResult g inner join department d on g.cDepCode = d.cDepCode;
create table hr_pf_GatherGrade (PK_hr_pf_GatherGrade uniqueidentifier collate nocase primary key default (newid()), fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, cPsn_Num nvarchar(20), cDepCode nvarchar(20), nGatherGrade float, vGatherGrade nvarchar(40), bAuditState bit);
create table hr_pf_TotalResult0001 (fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, cPsn_Num nvarchar(20), cDepCode nvarchar(20), vGatherGrade nvarchar(40), cItem01 nvarchar(40), cItem02 nvarchar(40), cItem03 nvarchar(40));

-- 反馈、面谈、附件
create table hr_pf_FeedBack (PK_hr_pf_FeedBack uniqueidentifier collate nocase primary key, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, rFeedBackPsn nvarchar(20), cDepCode nvarchar(20), bIsDepFeedBack bit, vCheckOpinion nvarchar(500), vOpinionForSup nvarchar(500), vWantTraining nvarchar(500), vWantHelp nvarchar(500), vNextWork nvarchar(500), vOtherOpinion nvarchar(500), bSubmitState bit, vRemark nvarchar(200));
create table hr_pf_Interview (PK_hr_pf_Interview uniqueidentifier collate nocase primary key, fk_PK_hr_pf_PfTable uniqueidentifier collate nocase, rTableType nvarchar(2), cPsn_Num nvarchar(20), cDepCode nvarchar(20), rVisitor nvarchar(20), dDate datetime, vAddress nvarchar(100), vOpinion nvarchar(500), vAdvantage nvarchar(500), vDisadvantage nvarchar(500), vSuggestion nvarchar(500), vMainContent nvarchar(500), bSubmitState bit);
create table hr_bd_affixman (PK_hr_bd_affixman uniqueidentifier collate nocase primary key, vsub_id nvarchar(10), vaffixfiletype nvarchar(20), vaffixfilerescode nvarchar(60), vaffixfilename nvarchar(200), maffixfilecontentqpb nvarchar(20), vaffixfileDescrib nvarchar(200), maffixfilecontent image);

-- 流程视图：各环节状态取自考评对象及其目标、报告、评价、反馈、面谈（hr_ct412：0 未开始，1 进行中，2 已完成）
create view hr_v_pf_procstate as select co.PK_hr_pf_CheckObject, co.fk_PK_hr_pf_PfTable, co.rPerson, co.cDepCode, co.rDptCheckPsn,
  case when exists (select 1 from hr_pf_WorkGoal wg where wg.fk_PK_hr_pf_CheckObject = co.PK_hr_pf_CheckObject and ifnull(wg.bAudit, 0) = 0) then '1' when exists (select 1 from hr_pf_WorkGoal wg where wg.fk_PK_hr_pf_CheckObject = co.PK_hr_pf_CheckObject) then '2' else '0' end as rWorkGoalState,
  case when exists (select 1 from hr_pf_ProgressReport pr inner join hr_pf_WorkGoal wg on pr.fk_PK_hr_pf_WorkGoal = wg.PK_hr_pf_WorkGoal where wg.fk_PK_hr_pf_CheckObject = co.PK_hr_pf_CheckObject and pr.bSubmitState = 1) then '2' else '0' end as rProgressReportState,
  case when co.bReleaseState = 1 then '2' else '0' end as rTableDetailState,
  case when co.bSubmitReport = 1 then '2' else '0' end as rWorkReportState,
  case co.nObjectState when 4 then '2' when 3 then '1' else '0' end as rEvaluateState,
  case when co.bAuditState = 1 then '2' else '0' end as rResultState,
  case when exists (select 1 from hr_pf_FeedBack f where f.fk_PK_hr_pf_PfTable = co.fk_PK_hr_pf_PfTable and f.bSubmitState = 1 and ((co.rPerson is not null and f.rFeedBackPsn = co.rPerson) or (co.rPerson is null and f.cDepCode = co.cDepCode))) then '2' else '0' end as rFeedBackState,
  case when exists (select 1 from hr_pf_Interview i where i.fk_PK_hr_pf_PfTable = co.fk_PK_hr_pf_PfTable and i.bSubmitState = 1 and ((co.rPerson is not null and i.cPsn_Num = co.rPerson) or (co.rPerson is null and i.cDepCode = co.cDepCode))) then '2' else '0' end as rInterviewState
  from hr_pf_CheckObject co;
create view hr_v_pf_PsnAllCaprocview as select s.PK_hr_pf_CheckObject as pk_hr_v_pf_PsnAllCaprocview, s.rPerson, p.cDept_num, p.cJobCode, s.rWorkReportState, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s inner join hr_hi_person p on s.rPerson = p.cPsn_Num;
create view hr_v_pf_DptAllCaprocview as select s.PK_hr_pf_CheckObject as pk_hr_v_pf_DptAllCaprocview, s.cDepCode, s.rDptCheckPsn, s.rWorkReportState, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s where s.rPerson is null;
create view hr_v_pf_psncomprocview as select s.PK_hr_pf_CheckObject as PK_hr_v_pf_psncomprocview, s.rPerson, p.cDept_num, p.cJobCode, s.rWorkGoalState, s.rProgressReportState, s.rTableDetailState, s.rWorkReportState, s.rEvaluateState, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s inner join hr_hi_person p on s.rPerson = p.cPsn_Num;
create view hr_v_pf_dptcomprocview as select s.PK_hr_pf_CheckObject as pk_hr_v_pf_dptcomprocview, s.cDepCode, s.rDptCheckPsn, s.rWorkGoalState, s.rProgressReportState, s.rTableDetailState, s.rWorkReportState, s.rEvaluateState, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s where s.rPerson is null;
create view hr_v_pf_psnsumprocview as select s.PK_hr_pf_CheckObject as pk_hr_v_pf_psnsumprocview, s.rPerson, p.cDept_num, p.cJobCode, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s inner join hr_hi_person p on s.rPerson = p.cPsn_Num;
create view hr_v_pf_dptsumprocview as select s.PK_hr_pf_CheckObject as pk_hr_v_pf_dptsumprocview, s.cDepCode, s.rDptCheckPsn, s.rResultState, s.rFeedBackState, s.rInterviewState from hr_v_pf_procstate s where s.rPerson is null;

-- 引用字典、结果卡片
create table hr_sys_itemdict (ctablecode nvarchar(60), citemcode nvarchar(60), vReferenceObj nvarchar(60));
create table hr_sys_setdict (ctablecode nvarchar(60) primary key, vdisplayitem nvarchar(60), vmainkey nvarchar(60));
create table hr_sys_setdict_base (cTableCode nvarchar(60) primary key, vMainKey nvarchar(60));
create table hr_bd_rpt (iRptCode int primary key, vRptName nvarchar(60), iRptType int, vTableCode nvarchar(60));
create table hr_bd_rpt_auth (iRptCode int, vAuthID nvarchar(20));
