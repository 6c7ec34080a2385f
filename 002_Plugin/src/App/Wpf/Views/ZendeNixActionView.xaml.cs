/*
 * Hosts an action button and a continue button bound to the view model's commands, and drives the
 * whole control's visibility from whether the action command is running. All bindings are tied to
 * activation and are disposed when the view deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views;

public partial class ZendeNixActionView : UserControl, IViewFor<ZendeNixActionViewModel>
{
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register(
            nameof(ViewModel),
            typeof(ZendeNixActionViewModel),
            typeof(ZendeNixActionView));

    public ZendeNixActionView()
    {
        InitializeComponent();

        this.WhenActivated(disposable =>
        {
            // WhenAnyObservable resubscribes if ViewModel is replaced, and each IsExecuting flag
            // is turned into the control's own Visibility through TrueToHiddenConverter.
            this.WhenAnyObservable(x => x.ViewModel!.ActionCommand.IsExecuting)
                .BindTo(this, x => x.Visibility, vmToViewConverterOverride: new TrueToHiddenConverter())
                .DisposeWith(disposable);

            this.BindCommand(ViewModel,
                    x => x.ActionCommand,
                    x => x.ActionButton)
                .DisposeWith(disposable);

            this.BindCommand(ViewModel,
                    x => x.ContinueCommand,
                    x => x.ContinueButton)
                .DisposeWith(disposable);
        });

        // The theme is applied once at construction, and only when a ResourceService is
        // registered.
        Locator.Current?
            .GetService<ResourceService>()?
            .SetTheme(Resources);
    }

    public ZendeNixActionViewModel? ViewModel
    {
        get => (ZendeNixActionViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (ZendeNixActionViewModel)value;
    }
}
