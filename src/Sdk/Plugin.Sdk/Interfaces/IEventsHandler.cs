using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Обработчик событий кассы; Dispose снимает его подписки
    /// </summary>
    public interface IEventsHandler : IDisposable
    {
    }
}
