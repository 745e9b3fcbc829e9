namespace AssistantSecurityValmeTec
{
    /// <summary>
    /// 任务向用户报告进度
    /// </summary>
    delegate void UserRequestMessage(string message);
}
