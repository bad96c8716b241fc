// Stand-in for the front's plug-in API, Resto.Front.Api, which no registry serves: only the members
// the plug-in calls, and a small in-memory front that answers them for the example and the tests.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }
    public interface ICredentials { }
    public enum OrderStatus { New, Bill, Closed }
    public record Payment(decimal Sum, bool IsPrepay);
    public record Terminal(Guid Id, string Name);
    public record TerminalsGroup(Guid Id, string Name);
    public record Restaurant(string Name, string DepartmentCode, string CompanyName, Guid DepartmentId);
    public record EntityChangedEventArgs<T>(T Entity);

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception);
    }

    public interface IOrder
    {
        int Number { get; }
        OrderStatus Status { get; }
        decimal ResultSum { get; }
        IReadOnlyList<Payment> Payments { get; }
    }

    public record Order(int Number, decimal ResultSum, IReadOnlyList<Payment> Payments) : IOrder
    {
        public OrderStatus Status { get; set; }
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        TerminalsGroup GetHostTerminalsGroup();
        Restaurant GetHostRestaurant();
        ICredentials GetCredentials();
        void PayOrder(ICredentials credentials, IOrder order);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
    }

    /// <summary>The in-memory front: keeps and prints its log; PayOrder closes the order and reports it.</summary>
    public class InMemoryFront(Terminal terminal, TerminalsGroup group, Restaurant restaurant)
        : ILog, IOperationService, INotificationService, ICredentials
    {
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new();
        public List<string> Lines { get; } = new();
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;
        public void Info(string message) => Write("INFO " + message);
        public void Warn(string message) => Write("WARN " + message);
        public void Error(string message, Exception exception) => Write($"ERROR {message} ({exception?.Message})");
        public Terminal GetHostTerminal() => terminal;
        public TerminalsGroup GetHostTerminalsGroup() => group;
        public Restaurant GetHostRestaurant() => restaurant;
        public ICredentials GetCredentials() => this;
        public void Change(IOrder order) => orderChanged.OnNext(new(order));

        public virtual void PayOrder(ICredentials credentials, IOrder order)
        {
            ((Order)order).Status = OrderStatus.Closed;
            Change(order);
        }

        private void Write(string line)
        {
            Lines.Add(line);
            Console.WriteLine(line);
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute(int moduleId) : Attribute
    {
        public int ModuleId => moduleId;
    }
}
