/*
 * Closes each order the front reports changed while it is New or Bill, has a positive total and is
 * covered by its prepayments. Run subscribes and pushes the subscription for its caller to
 * dispose. Initialize on this namespace's PluginContext must come first, since Run and TryClose
 * read its members. Stop only clears the flag, so later events are ignored rather than
 * unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api;
using Serilog;

namespace Plugin.AutoClosing
{
    /// <summary>Closes every open order that the front reports changed and its prepayments cover.</summary>
    public static class Main
    {
        private static bool running;

        public static void Run(Stack<IDisposable> subscriptions)
        {
            running = true;
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(args => TryClose(args.Entity)));
        }

        public static void Stop()
        {
            running = false;
            Log.Information("AutoClosing stopped");
        }

        private static void TryClose(IOrder order)
        {
            // For example, a total of 250 with 40 prepaid stays open, payments not marked prepay
            // count for nothing, and an order already Closed is skipped.
            if (!running || order.Status is not (OrderStatus.New or OrderStatus.Bill) || order.ResultSum <= 0
                || order.Payments.Where(payment => payment.IsPrepay).Sum(payment => payment.Sum) < order.ResultSum)
                return;
            try
            {
                PluginContext.Operations.PayOrder(PluginContext.Credentials, order);
                Log.Information("Order {Number} closed", order.Number);
            }
            catch (Exception e)
            {
                // The failure is swallowed here, so one refused order does not end the
                // subscription.
                Log.Error(e, "Order {Number} not closed", order.Number);
            }
        }
    }
}
