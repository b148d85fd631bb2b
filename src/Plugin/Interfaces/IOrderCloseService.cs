namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис закрытия заказов самовывоза
    /// </summary>
    public interface IOrderCloseService
    {
        /// <summary>
        /// Закрывает заказ самовывоза, если все его блюда готовы; true, если заказ закрыт
        /// </summary>
        /// <param name="orderNumberStr">Номер заказа</param>
        bool TryCloseOrder(string orderNumberStr);
    }
}
