/*
 * Shows a QR code and the payment state from a GuestQrViewModel, switching a status label and two
 * background grids as the state changes. Bindings exist only while the view is activated and are
 * disposed together when it deactivates. When the control loads, it starts the view model's QR
 * generation command once, so ViewModel must already be assigned by then.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Enums;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views;

public partial class GuestQrView : UserControl, IViewFor<GuestQrViewModel>
{
    /// <summary>
    /// Backing dependency property for ViewModel; with no default value or change callback it
    /// starts out null.
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register(
            nameof(ViewModel),
            typeof(GuestQrViewModel),
            typeof(GuestQrView)
        );

    public GuestQrView()
    {
        InitializeComponent();

        this.WhenActivated(disposable =>
        {
            this.OneWayBind(
                    ViewModel!,
                    x => x.QrCodeSource,
                    x => x.QrCodeImage.Source
                )
                .DisposeWith(disposable);

            // Cancel and Paid each get their own text, and every other State value falls through
            // to the waiting label.
            this.OneWayBind(
                    ViewModel!,
                    x => x.State,
                    x => x.StateTextBlock.Text,
                    x => x switch
                    {
                        GuestQrViewState.Cancel => "Отмена",
                        GuestQrViewState.Paid => "Оплачено",
                        _ => "Ожидание оплаты"
                    })
                .DisposeWith(disposable);

            // Each grid is shown for exactly one state, so at most one of the two is visible; for
            // any other state both stay collapsed.
            this.OneWayBind(
                    ViewModel!,
                    x => x.State,
                    x => x.PaidBackgroundGrid.Visibility,
                    x => x != GuestQrViewState.Paid
                        ? Visibility.Collapsed
                        : Visibility.Visible)
                .DisposeWith(disposable);

            this.OneWayBind(
                    ViewModel!,
                    x => x.State,
                    x => x.CancelBackgroundGrid.Visibility,
                    x => x != GuestQrViewState.Cancel
                        ? Visibility.Collapsed
                        : Visibility.Visible)
                .DisposeWith(disposable);
        });

        // The theme is applied only if a locator and a ResourceService exist; otherwise this step
        // is skipped silently.
        Locator.Current?
            .GetService<ResourceService>()?
            .SetTheme(Resources);
    }

    public GuestQrViewModel? ViewModel
    {
        get => (GuestQrViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (GuestQrViewModel)value;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // The task is started without being awaited and with no cancellation. The handler returns
        // at once and nothing here observes the result. It throws if ViewModel is still null when
        // the control loads.
        ViewModel!.GenerateQrCodeCommand.Execute().RunAsync(CancellationToken.None);
    }
}
