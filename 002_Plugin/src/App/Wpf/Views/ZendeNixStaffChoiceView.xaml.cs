/*
 * Presents a staff list and an extra radio option taken from the view model, with close and
 * continue buttons bound to its commands. All bindings are tied to activation and are disposed on
 * deactivation. Loading the control starts the view model's LoadCommand, and the list shown is
 * whatever Staff holds at each change.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views;

public partial class ZendeNixStaffChoiceView : IViewFor<ZendeNixStaffChoiceViewModel>
{
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register(
            nameof(ViewModel),
            typeof(ZendeNixStaffChoiceViewModel),
            typeof(ZendeNixStaffChoiceView)
        );

    public ZendeNixStaffChoiceView()
    {
        InitializeComponent();

        this.WhenActivated(disposable =>
        {
            // The radio button's Content receives the WithoutTipsModel object itself, so how it
            // appears depends on the templates or ToString in play.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.WithoutTipsModel,
                    v => v.BezChaevihRadioButton.Content)
                .DisposeWith(disposable);

            this.BindCommand(
                    ViewModel,
                    x => x.CloseCommand,
                    x => x.CloseButton)
                .DisposeWith(disposable);

            this.BindCommand(
                    ViewModel,
                    x => x.ContinueCommand,
                    x => x.ContinueButton)
                .DisposeWith(disposable);

            // ItemsSource is replaced as a whole each time the Staff property changes.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.Staff,
                    v => v.ItemsControl.ItemsSource)
                .DisposeWith(disposable);
        });

        Locator.Current?
            .GetService<ResourceService>()?
            .SetTheme(Resources);
    }

    public ZendeNixStaffChoiceViewModel? ViewModel
    {
        get => (ZendeNixStaffChoiceViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (ZendeNixStaffChoiceViewModel)value;
    }
    
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // ViewModel is used without a null check, so it must be set before Loaded fires. The
        // command's task is started and not awaited.
        ViewModel.LoadCommand.Execute().RunAsync(CancellationToken.None);
    }
}
