// Does the front's part: loads the plug-in, hands it one new order per argument SUM:PREPAID, unloads it.
using System;
using System.Linq;
using Resto.Front.Api;

var front = new InMemoryFront(new Terminal(Guid.NewGuid(), "Terminal 1"), new TerminalsGroup(Guid.NewGuid(), "Group 1"),
    new Restaurant("Restaurant 1", "001", "Company", Guid.NewGuid()));
PluginContext.Log = front;
PluginContext.Operations = front;
PluginContext.Notifications = front;
var plugin = new Plugin.EntryPoint();
for (var i = 0; i < args.Length; i++)
{
    var sums = args[i].Split(':').Select(decimal.Parse).ToArray();
    var order = new Order(i + 1, sums[0], [new Payment(sums[1], true)]);
    front.Change(order);
    Console.WriteLine($"Order {order.Number}: {order.Status}");
}
plugin.Dispose();
