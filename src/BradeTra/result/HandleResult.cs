namespace BradeTra.result
{
    /// <summary>
    /// 定义统一处理结果对的象返回
    /// </summary>
    public class HandleResult
    {
        /// <summary>
        /// 处理是否成功
        /// </summary>
        public  bool IsSuccess { set; get; }

        /// <summary>
        ///如果处理失败，返回此失败信息
        /// </summary>
        public string Message { set; get; }
    }

    /// <summary>
    /// Adds the payload. Data can be filled on failure too, so check IsSuccess first.
    /// </summary>
    public class HandleResult<T>: HandleResult
    {
        /// <summary>
        /// 处理后返回的数据
        /// </summary>
        public T Data { set; get; } 
    }
}
