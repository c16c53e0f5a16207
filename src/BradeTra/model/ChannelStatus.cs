namespace BradeTra.model
{
    /// <summary>
    /// 通道状态类
    /// </summary>
    public  class ChannelStatus
    {
        /// <summary>
        /// 通道号
        /// </summary>
        public int ChannelNo { get; set; }
        /// <summary>
        /// 通道值状态
        /// </summary>
        public bool Status { get; set; }
    }
}
