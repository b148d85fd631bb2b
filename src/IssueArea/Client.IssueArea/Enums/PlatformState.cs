namespace Client.IssueArea.Enums
{
    /// <summary>
    /// Состояние платформы
    /// </summary>
    public enum PlatformState
    {
        /// <summary>
        /// Ожидает: не активирована и не в архиве
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Активирована: на платформу положили заказ
        /// </summary>
        Activated = 1,

        /// <summary>
        /// В архиве: заказ выдан
        /// </summary>
        Archive = 2
    }
}
