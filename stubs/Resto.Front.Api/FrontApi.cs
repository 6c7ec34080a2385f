// Stand-in for the POS program's plug-in API (the host hands the real one to the plugin): only what the
// plugin calls. The host itself is not rebuilt: its log writes to the console and its operations only keep
// the payment processors registered with it.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api
{
    /// <summary>A plugin the host loads and disposes.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void Error(string message, Exception exception);
    }

    /// <summary>An order line as the host hands it to a payment processor.</summary>
    public interface IOrderItem
    {
        string Name { get; }

        decimal Amount { get; }

        decimal Price { get; }
    }

    public interface IOrder
    {
        IReadOnlyList<IOrderItem> Items { get; }
    }

    /// <summary>
    /// A payment type of the host's. Pay returns the data the host keeps with the payment and hands back on a
    /// cancel or a refund; a failure is reported by throwing PaymentActionFailedException.
    /// </summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        string Pay(decimal sum, IOrder order);

        void CancelPayment(string? paymentData);

        void ReturnPayment(string paymentData);
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }

    public interface IOperationService
    {
        /// <summary>The payment type stays in the host until the returned object is disposed.</summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor processor);
    }

    public static class PluginContext
    {
        public static ILog Log { get; } = new ConsoleLog();

        public static IOperationService Operations { get; } = new Operations();
    }

    internal sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);

        public void Warn(string message) => Console.WriteLine("WARN  " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
    }

    internal sealed class Operations : IOperationService
    {
        private readonly List<IPaymentProcessor> _processors = new List<IPaymentProcessor>();

        public IDisposable RegisterPaymentSystem(IPaymentProcessor processor)
        {
            lock (_processors)
                _processors.Add(processor);
            return new Registration(() => { lock (_processors) _processors.Remove(processor); });
        }

        private sealed class Registration : IDisposable
        {
            private readonly Action _remove;

            public Registration(Action remove) => _remove = remove;

            public void Dispose() => _remove();
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>The host's licence module of the plugin: metadata only, it grants and checks nothing here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
