namespace SelsaRo.U8.HR.Performance.Web.BL
{
    /// <summary>
    /// 指标相关的权重信息
    /// </summary>
    public struct IndexPowerInfo
    {
        /// <summary>
        /// 指标主键
        /// </summary>
        public string IndexPK;
        /// <summary>
        /// 指标权重
        /// </summary>
        public float IndexPower;

        /// <summary>
        /// 指标分值
        /// </summary>
        public float IndexScore;
    }
    /// <summary>
    /// 考评人权重分值信息
    /// </summary>
    public struct CheckPersonInfo
    {
        /// <summary>
        /// 考评人编号
        /// </summary>
        public string Checkee;

        /// <summary>
        /// 考评人权重
        /// </summary>
        public float CheckPersonPower;

        /// <summary>
        /// 考评人打出的分值
        /// </summary>
        public float CheckScore;
    }
}
