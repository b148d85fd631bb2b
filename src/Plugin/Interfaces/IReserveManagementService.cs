namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис резервирования платформ заказами
    /// </summary>
    public interface IReserveManagementService
    {
        /// <summary>
        /// Резервирует свободную платформу заказом или ставит заказ в очередь
        /// </summary>
        /// <param name="orderNumber">Номер заказа</param>
        /// <param name="text">Отображаемый текст</param>
        void SetReserve(string orderNumber, string text);

        /// <summary>
        /// Ставит следующий заказ из очереди на свободную платформу
        /// </summary>
        void RefreshReserves();

        /// <summary>
        /// Снимает резервы с выданных, активированных и просроченных платформ
        /// </summary>
        void ClearReserves();
    }
}
