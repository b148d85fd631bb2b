namespace Plugin.Sdk.Wpf.Enums
{
    /// <summary>
    /// Как окно диалога привязывается к процессу кассы
    /// </summary>
    public enum ProcessAttachingType
    {
        /// <summary>
        /// Собственный STA-поток со своим окном
        /// </summary>
        NewProcess
    }
}
