// Замена недоступной библиотеки Awesome.Worker.Base: периодический воркер.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// После Start вызывает Elapsed каждые interval, по одному запуску за раз; исключения логирует; Dispose останавливает
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _interval;
        private readonly bool _runOnStart;
        private readonly ILogger _logger;
        private readonly Timer _timer;
        private bool _disposed;

        /// <param name="runOnStart">Первый запуск сразу после Start, а не через interval</param>
        protected BaseWorker(string name, TimeSpan interval, bool runOnStart, ILogger logger)
        {
            _name = name;
            _interval = interval;
            _runOnStart = runOnStart;
            _logger = logger;
            _timer = new Timer(_ => Run());
        }

        public abstract void Elapsed();

        public void Start() => _timer.Change(_runOnStart ? TimeSpan.Zero : _interval, Timeout.InfiniteTimeSpan);

        private void Run()
        {
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                try
                {
                    Elapsed();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Воркер {WorkerName} завершился с ошибкой: {ErrorMessage}", _name, ex.Message);
                }

                _timer.Change(_interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (_timer)
            {
                _disposed = true;
                _timer.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
