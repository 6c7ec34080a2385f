/*
 * Payment type for the host register. Pay can first ask the cashier to pick staff for tips. It
 * then shows the guest's QR view and the cashier's action view together in one modal window and
 * blocks until that window closes. The guest view model's state then decides whether Pay returns a
 * sale token or throws. CancelPayment and ReturnPayment call the payment client directly and throw
 * on any response whose code is not Ok. Each view is resolved from the container for its view
 * model and shown on the WPF application's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Plugin.App.Enums;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.ViewModels.Configs;
using ReactiveUI;
using Resto.Front.Api;

namespace Plugin.App.PaymentProcessors;

/// <summary>
/// Тип оплаты по QR-коду: выбор сотрудника для чаевых, экран гостя с действиями кассира, отмена и возврат
/// </summary>
public class ZendeNixPaymentProcessor : IPaymentProcessor
{
    private readonly GeneralConstantsService _constants;
    private readonly ZendeNixConfig _config;
    private readonly IPaymentClient _paymentClient;
    private readonly ILifetimeScope _scope;
    private readonly Func<ZendeNixStaffChoiceViewModel> _staffChoice;
    private readonly Func<decimal, List<OrderItem>, List<Staff>?, GuestQrViewModel> _guestQr;
    private readonly Func<GuestQrViewModel, ZendeNixActionViewModel> _actions;

    public ZendeNixPaymentProcessor(GeneralConstantsService constants, ZendeNixConfig config, IPaymentClient paymentClient,
        ILifetimeScope scope, Func<ZendeNixStaffChoiceViewModel> staffChoice,
        Func<decimal, List<OrderItem>, List<Staff>?, GuestQrViewModel> guestQr, Func<GuestQrViewModel, ZendeNixActionViewModel> actions)
    {
        _constants = constants;
        _config = config;
        _paymentClient = paymentClient;
        _scope = scope;
        _staffChoice = staffChoice;
        _guestQr = guestQr;
        _actions = actions;
    }

    public string PaymentSystemKey => _constants.PaymentSystemKey;

    public string PaymentSystemName => _constants.PaymentSystemName;

    /// <summary>
    /// Returns the operation's sale token, which the host keeps for a refund.
    /// </summary>
    public string Pay(decimal sum, IOrder order)
    {
        List<Staff>? staff = null;
        // Only an explicit true turns on the staff step; otherwise staff stays null and no tips
        // are sent.
        if (_config.TipsActivated == true)
        {
            var choice = _staffChoice();
            // Only ContinueCommand sets this. Closing the window any other way, including through
            // CloseCommand, cancels before any operation is created. ContinueCommand can still
            // hand back null, meaning no tips.
            var chosen = false;
            ShowDialog(window =>
            {
                // The subscriptions are made inside the content callback, before ShowDialog starts
                // blocking, so the buttons work while the window is open.
                choice.ContinueCommand.Subscribe(result => { staff = result; chosen = true; window.Close(); });
                choice.CloseCommand.Subscribe(_ => window.Close());
                return View(choice);
            });
            if (!chosen)
                throw new PaymentActionFailedException("Оплата отменена");
        }

        // The order's lines are copied into the client's model; the sum passed alongside comes
        // from the host and is not computed from these lines.
        var items = order.Items.Select(item => new OrderItem { Title = item.Name, Amount = item.Amount, Price = item.Price }).ToList();
        var guest = _guestQr(sum, items, staff);
        var actions = _actions(guest);
        ShowDialog(window =>
        {
            // Any state other than Waiting closes the window after one second, so the guest sees
            // the result. Delay fires off the UI thread, so the close is sent through the window's
            // dispatcher.
            guest.WhenAnyValue(x => x.State)
                .Where(state => state != GuestQrViewState.Waiting)
                .Delay(TimeSpan.FromSeconds(1))
                .Subscribe(_ => window.Dispatcher.InvokeAsync(window.Close));
            return new StackPanel { Children = { View(guest), View(actions) } };
        });

        // Closed by the cashier while the guest had not paid: the operation is cancelled.
        if (guest.State == GuestQrViewState.Waiting)
            actions.ActionCommand.Execute().Subscribe();
        // Waiting also counts as a failure. Error holds text only when the operation could not be
        // created; every other case falls back to the fixed message.
        if (guest.State != GuestQrViewState.Paid)
            throw new PaymentActionFailedException(guest.Error ?? "Оплата не прошла");
        return guest.SaleToken!;
    }

    public void CancelPayment(string? paymentData)
    {
        // paymentData is not passed on, because the client's Cancel takes no arguments.
        var response = _paymentClient.Cancel();
        // The message falls back from the service's error, to the transport error, to a fixed
        // text.
        if (response.Data?.Code != ResponseCode.Ok)
            throw new PaymentActionFailedException(response.Data?.Error ?? response.ErrorMessage ?? "Отмена не прошла");
    }

    public void ReturnPayment(string paymentData)
    {
        var response = _paymentClient.Return(paymentData);
        if (response.Data?.Code != ResponseCode.Ok)
            throw new PaymentActionFailedException(response.Data?.Error ?? response.ErrorMessage ?? "Возврат не прошёл");
    }

    private UIElement View<TViewModel>(TViewModel viewModel) where TViewModel : class
    {
        // The view type comes from the IViewFor registration. Autofac throws if no view is
        // registered for this view model.
        var view = _scope.Resolve<IViewFor<TViewModel>>();
        view.ViewModel = viewModel;
        return (UIElement)view;
    }

    /// <summary>
    /// Shows the content in a modal window on the host's UI thread until the window closes.
    /// </summary>
    private static void ShowDialog(Func<Window, UIElement> content)
    {
        // Invoke waits until the callback finishes, and ShowDialog returns only when the window
        // closes, so the caller blocks for the whole dialog. Application.Current must already
        // exist.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            // The content is built before ShowDialog, so the callback's subscriptions exist when
            // the window opens.
            window.Content = content(window);
            window.ShowDialog();
        });
    }
}
