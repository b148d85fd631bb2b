/*
 * Runs a timed job that clears the reserve service's reserves and then refreshes them, with a
 * four-second interval passed to the base worker.
 */
using System;
using System.Threading;
using Awesome.Worker.Base;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Serilog;

namespace Plugin.App.Workers
{
    [Precreation]
    public class RefreshPlatformsWorker : BaseWorker
    {
        private readonly IReserveManagementService _reserveManagementService;

        public RefreshPlatformsWorker(ILogger logger, IReserveManagementService reserveManagementService) :
            base("RefreshPlatformsWorker", TimeSpan.FromSeconds(4), false, logger)
        {
            _reserveManagementService = reserveManagementService;
            // Starts only after the service field is set, because Elapsed uses it.
            Start();
        }

        public override void Elapsed()
        {
            _reserveManagementService.ClearReserves();
            // Blocks this thread for 400 ms between clearing and refreshing.
            Thread.Sleep(400);
            _reserveManagementService.RefreshReserves();
        }
    }
}
