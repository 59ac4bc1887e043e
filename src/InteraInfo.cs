namespace QuaroNex
{
    /// <summary>
    /// 两个EXE交互
    /// </summary>
    public class InteraInfo
    {
        /// <summary>
        /// Serialized to JSON as the message one program writes and the other reads.
        /// </summary>
        public int Message { get; set; }
        public string TaskName { get; set; }
        public string ParamData { get; set; }
        /// <summary>
        /// Directory holding the exchange file; when empty, no message is sent.
        /// </summary>
        public string LogFilePath { get; set; }
        public string Content { get; set; }

    }
}
