/*
 * Removes every queued item with a given order number and keeps the rest in their order. It does
 * this by rotating the queue once.
 */
using System;
using System.Collections.Generic;
using Plugin.App.Models;

namespace Plugin.App.Extensions
{
    public static class QueueExtension
    {
        public static void RemoveByOrderNumber(this Queue<PlatformContent> originalQueue, string orderNumber)
        {
            // The count is fixed first because re-enqueued items would otherwise keep the loop
            // running.
            var count = originalQueue.Count;
            for (var i=0; i < count; i++)
            {
                var platformContent = originalQueue.Dequeue();
                if (!platformContent.OrderNumber.Equals(orderNumber))
                {
                    originalQueue.Enqueue(platformContent);
                }
            }
        }
    }
}
