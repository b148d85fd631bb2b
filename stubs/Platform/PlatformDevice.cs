// Стенд устройства платформы выдачи: HttpListener на http://{адрес}:80/ с API из README.
// Отвечает из своего состояния; активацию, архив и сдвиг времён в прошлое делает тест.
using System;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace IssueArea.Device
{
    public sealed class PlatformDevice : IDisposable
    {
        public const int Idle = 0, Activated = 1, Archive = 2;

        private static readonly JsonSerializerOptions _json = new(JsonSerializerDefaults.Web);
        private readonly HttpListener _listener = new();
        private readonly object _lock = new();

        public PlatformDevice(string address)
        {
            _listener.Prefixes.Add($"http://{address}:80/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string OrderNumber { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public int Color { get; set; }
        public int Effect { get; set; }
        public int State { get; set; }
        public DateTime LastActivation { get; set; } = DateTime.UtcNow;
        public DateTime LastOrderNumberUpdate { get; set; } = DateTime.UtcNow;

        /// <summary>На платформу положили заказ</summary>
        public void Activate()
        {
            lock (_lock)
            {
                State = Activated;
                LastActivation = DateTime.UtcNow;
            }
        }

        /// <summary>Заказ платформы ушел в архив</summary>
        public void ToArchive() => State = Archive;

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using var response = context.Response;
                if (context.Request.Url?.AbsolutePath != "/api/platform")
                {
                    response.StatusCode = 404;
                    continue;
                }

                lock (_lock)
                {
                    if (context.Request.HttpMethod == "POST")
                    {
                        var param = JsonSerializer.Deserialize<Param>(context.Request.InputStream, _json);
                        if (param.OrderNumber != OrderNumber)
                        {
                            LastOrderNumberUpdate = DateTime.UtcNow;
                            State = Idle;
                        }

                        (OrderNumber, Text, Color, Effect) = (param.OrderNumber ?? string.Empty, param.Text, param.Color, param.Effect);
                        continue;
                    }

                    JsonSerializer.Serialize(response.OutputStream,
                        new { OrderNumber, Text, Color, Effect, State, LastActivation, LastOrderNumberUpdate }, _json);
                }
            }
        }

        public void Dispose() => _listener.Close();

        private sealed record Param(string OrderNumber, string Text, int Color, int Effect);
    }
}
