/*
 * Runs Plugin.EntryPoint against an InMemoryFront that serves as the API's log, operations and
 * notifications. Each test raises order changes by hand and checks statuses and the front's log
 * lines; xunit builds a new instance per test, so each one starts with a fresh front.
 */
using System;
using System.Linq;
using Resto.Front.Api;
using Sentry;
using Xunit;

// The plug-in's state is static, so its tests stay in one class, which xunit runs one at a time.
public class PluginTests
{
    private InMemoryFront front = new(new Terminal(Guid.NewGuid(), "Terminal 1"), null, null);

    /// <summary>
    /// Passing false leaves Notifications null, which makes the plug-in's start fail for the
    /// failing-start test.
    /// </summary>
    private Plugin.EntryPoint Start(bool notifications = true)
    {
        PluginContext.Log = front;
        PluginContext.Operations = front;
        PluginContext.Notifications = notifications ? front : null;
        return new Plugin.EntryPoint();
    }

    /// <summary>
    /// The change is delivered synchronously, so any closing has already happened when this
    /// returns.
    /// </summary>
    private Order Change(int number, decimal sum, decimal paid, bool prepay = true, OrderStatus status = OrderStatus.New)
    {
        var order = new Order(number, sum, [new Payment(paid, prepay)]) { Status = status };
        front.Change(order);
        return order;
    }

    [Fact]
    public void StartWarnsInFrontLogAndSentry()
    {
        using var plugin = Start();
        Assert.Contains("WARN Start version:\"0.4.11\", env:\"dev\"", front.Lines);
        Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
    }

    [Fact]
    public void ClosesOpenOrdersThatPrepaymentsCoverUntilStopped()
    {
        var plugin = Start();
        Order[] closed = [Change(1, 100, 100), Change(2, 100, 150, status: OrderStatus.Bill)];
        // Order 3 has 40 of 250 prepaid, order 4 has a zero total and order 5's payment is not a
        // prepayment, so all three stay New.
        Order[] open = [Change(3, 250, 40), Change(4, 0, 0), Change(5, 100, 100, prepay: false)];
        plugin.Dispose();
        Assert.All(closed, order => Assert.Equal(OrderStatus.Closed, order.Status));
        // Order 6 is raised after Dispose, so its staying New shows that closing has stopped.
        Assert.All([.. open, Change(6, 100, 100)], order => Assert.Equal(OrderStatus.New, order.Status));
        Assert.Contains("INFO Order 1 closed", front.Lines);
    }

    private class RefusingFront() : InMemoryFront(null, null, null)
    {
        public override void PayOrder(ICredentials credentials, IOrder order)
        {
            if (order.Number == 1) throw new InvalidOperationException("refused");
            base.PayOrder(credentials, order);
        }
    }

    [Fact]
    public void RefusedPaymentIsLoggedWithItsErrorAndClosingGoesOn()
    {
        // Order 1 throws from PayOrder, and order 2 closing afterwards shows that the handler
        // caught the failure.
        front = new RefusingFront();
        using var plugin = Start();
        Change(1, 100, 100);
        Assert.Equal(OrderStatus.Closed, Change(2, 100, 100).Status);
        Assert.Contains("ERROR Order 1 not closed (refused)", front.Lines);
    }

    [Fact]
    public void StopLogsPluginStoppedLast()
    {
        Start().Dispose();
        Assert.Equal(["INFO AutoClosing stopped", "INFO Plugin stopped."], front.Lines.TakeLast(2));
    }

    [Fact]
    public void FailingStartIsLoggedAndPluginStillDisposes()
    {
        var plugin = Start(notifications: false);
        Assert.StartsWith("ERROR ", front.Lines.Single());
        plugin.Dispose();
    }
}
